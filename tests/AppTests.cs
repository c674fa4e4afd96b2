using System.Linq;
using GarnoLia.ThoseWhoCrawl;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of scene flow, volumes, audio, options, their widgets, the menu, the intro and
    /// the pause screen.
    /// </summary>
    public class AppTests : GameTest
    {
        [Fact]
        public void LoadSubSceneRefusesBadIndicesAndKeepsThisAndTheNextPipe()
        {
            Play.Game();
            AppManager app = AppManager.Instance;
            // Reads the active flags of the three pipes in order. Before any sub-scene load, the
            // first two are on and the third is off.
            bool[] Pipes() => new[] { "Pipe0", "Pipe1", "Pipe2" }.Select(p => Play.Get<Transform>(p).gameObject.activeSelf).ToArray();
            Assert.Equal(new[] { true, true, false }, Pipes());
            // Index 0, index 2 and a negative index are each refused with false, while index 1 is
            // accepted. The load only shows after the next Engine.Frame.
            Assert.False(app.LoadSubScene(0));
            Assert.False(app.LoadSubScene(2));
            Assert.False(app.LoadSubScene(-5));
            Assert.True(app.LoadSubScene(1));
            Engine.Frame();
            // After sub-scene 1 loads, scenes 3 and 5 are loaded and the active pipes shift by
            // one: Pipe0 goes off, while Pipe1 and Pipe2 are on.
            Assert.Equal(new[] { 3, 5 }, Engine.LoadedScenes);
            Assert.Equal(new[] { false, true, true }, Pipes());
        }

        [Fact]
        public void PausingStopsTheFadesAndLosingFocusOrPausingSilencesAudio()
        {
            Play.Menu();
            AppManager app = AppManager.Instance;
            app.ActivateSubProfile(eFxProfile.WATER);
            // Ten frames let the Water volume's weight move partway, so the weight read next is
            // taken mid-fade.
            Engine.Frames(10);
            float weight = Play.Get<Volume>("Water").weight;
            app.SetPaused(true);
            Assert.Equal(0, Time.timeScale);
            // With timeScale at 0, ten more frames must leave that weight exactly as it was.
            // Unpausing must restore timeScale to 1.
            Engine.Frames(10);
            Assert.Equal(weight, Play.Get<Volume>("Water").weight);
            app.SetPaused(false);
            Assert.Equal(1, Time.timeScale);

            // Of the three posts, only the one made while the app is focused and not paused may
            // reach the event log, so losing focus or an application pause drops the event.
            Engine.SetApplicationFocus(false);
            app.GetAudio().PostEvent("Unheard");
            Engine.SetApplicationFocus(true);
            app.GetAudio().PostEvent("Heard");
            Engine.SetApplicationPause(true);
            app.GetAudio().PostEvent("Paused");
            Assert.Equal((false, true, false), (Play.Posted("Unheard"), Play.Posted("Heard"), Play.Posted("Paused")));
        }

        [Fact]
        public void IntroAndOutroResetTheCheckpointAndSetIsOutro()
        {
            Play.Menu();
            // LoadOutro and LoadIntro must each reset a saved checkpoint of 1 to 0. LoadOutro also
            // sets IsOutro and, after a frame, leaves only scene 1 loaded, while LoadIntro clears
            // IsOutro again.
            PlayerPrefs.SetInt("CHECKPOINT", 1);
            AppManager.Instance.LoadOutro();
            Engine.Frame();
            Assert.Equal((0, true), (PlayerPrefs.GetInt("CHECKPOINT"), AppManager.Instance.IsOutro()));
            Assert.Equal(new[] { 1 }, Engine.LoadedScenes);
            PlayerPrefs.SetInt("CHECKPOINT", 1);
            AppManager.Instance.LoadIntro();
            Assert.Equal((0, false), (PlayerPrefs.GetInt("CHECKPOINT"), AppManager.Instance.IsOutro()));
        }

        [Fact]
        public void PostEventSkipsEmptyNamesAndVolumeChannelsMapToTheirParameters()
        {
            Play.Menu();
            AudioManager audio = AppManager.Instance.GetAudio();
            // Empty and null event names must post nothing, so the event count stays where it was.
            int posted = AkSoundEngine.Events.Count;
            audio.PostEvent("");
            audio.PostEvent(null);
            Assert.Equal(posted, AkSoundEngine.Events.Count);
            audio.PostEvent("Drop");
            // Without an object, the event is posted on AppManager's own object. With one, it is
            // posted on the object given, here Canvas.
            audio.PostEvent("Drip", Play.Get<Transform>("Canvas").gameObject);
            Assert.True(Play.Posted("Drop", "AppManager") && Play.Posted("Drip", "Canvas"));

            // Each channel writes its own RTPC (MAIN to Vol_Master, AMBIENT to Vol_Ambient, UI to
            // Vol_UI), and these nonzero levels leave the Mute state at UnMuted.
            audio.SetVolumeFromOption(0.5f, eVolumeChannel.MAIN);
            audio.SetVolumeFromOption(0.2f, eVolumeChannel.AMBIENT);
            audio.SetVolumeFromOption(0.3f, eVolumeChannel.UI);
            Assert.Equal("UnMuted", AkSoundEngine.States["Mute"]);
            Assert.Equal((0.5f, 0.2f, 0.3f), (AkSoundEngine.RTPCs["Vol_Master"], AkSoundEngine.RTPCs["Vol_Ambient"], AkSoundEngine.RTPCs["Vol_UI"]));
            int count = AkSoundEngine.RTPCs.Count;
            // COUNT is not a channel, so setting it must add no RTPC.
            audio.SetVolumeFromOption(0.9f, eVolumeChannel.COUNT);
            Assert.Equal(count, AkSoundEngine.RTPCs.Count);
        }

        [Fact]
        public void EnviroSounderPostsFromTheSphereAroundItsListenerOrRidesOnIt()
        {
            Play.Game();
            EnviroSounder sounder = Play.Get<EnviroSounder>("Drips");
            // No drip is posted in the first 360 frames, exactly one by frame 410, and two or
            // three by frame 810, so the sounder waits between posts.
            Engine.Frames(360);
            Assert.Equal(0, Play.Count("Amb_Drip"));
            Engine.Frames(50);
            Assert.Equal(1, Play.Count("Amb_Drip"));
            // After its post, the sounder sits 3 units from (0, 2, -4), to three decimals, which
            // is a point on a sphere of radius 3 around its listener.
            Assert.Equal(3, Vector3.Distance(new Vector3(0, 2, -4), sounder.transform.position), 3);
            Engine.Frames(400);
            Assert.InRange(Play.Count("Amb_Drip"), 2, 3);

            // Whispers instead rides on the camera: it is parented to the camera, sits at the
            // camera's own position, and posts Amb_Whisper from there.
            Transform rider = Play.Get<EnviroSounder>("Whispers").transform;
            Assert.Same(Play.Get<Camera>().transform, rider.parent);
            Assert.Equal(Play.Get<Camera>().transform.position, rider.position);
            Assert.True(Play.Posted("Amb_Whisper", "Whispers"));
        }

        [Fact]
        public void AnimationEventsPlayAudioAndParticles()
        {
            Play.Menu();
            // The intro's animator fires its clip events by elapsed time. After 55 frames,
            // Intro_Drip has been posted from IntroElements but the particle system has not
            // started; 50 frames later it has.
            AppManager.Instance.LoadIntro();
            Engine.Frames(55);
            Assert.True(Play.Posted("Intro_Drip", "IntroElements"));
            Assert.False(Play.Get<ParticleSystem>().isPlaying);
            Engine.Frames(50);
            Assert.True(Play.Get<ParticleSystem>().isPlaying);
        }

        [Fact]
        public void OptionsClampTheirValuesAndReadSavedOnesOnTheNextRun()
        {
            Play.Menu();
            OptionsManager options = AppManager.Instance.GetOptions();
            // Out-of-range inputs are clamped, so a volume of -1 reads as 0 and a reticle of 5
            // reads as 1, while a look speed of 0.4 is kept as set.
            options.SetVolume(-1);
            options.SetReticle(5);
            options.SetLookSpeed(0.4f);
            Assert.Equal((0f, 1f), (options.GetVolume(), options.GetReticle()));
            options.SetVolume(0.4f);
            options.SetScreenMode(FullScreenMode.Windowed);
            options.SetResolution(1600, 900);
            options.ApplyOptions();
            // SCREENEFFECT is saved as 9, which lies past the last of the five effect rows.
            PlayerPrefs.SetInt("SCREENEFFECT", 9);
            PlayerPrefs.SetInt("FTUE", 1);

            // On the next run, the saved volume and look speed come back, the volume already
            // reaches Vol_Master, and the windowed 1600 x 900 screen is applied. The out-of-range
            // effect 9 reads as Pixel2, the last profile.
            Play.Menu(keepSaved: true);
            options = AppManager.Instance.GetOptions();
            Assert.Equal((0.4f, 0.4f, eEffectProfile.Pixel2), (options.GetVolume(), options.GetLookSpeed(), options.GetScreenEffect()));
            Assert.Equal(0.4f, AkSoundEngine.RTPCs["Vol_Master"]);
            Assert.Equal((FullScreenMode.Windowed, 1600, 900), (Screen.fullScreenMode, Screen.width, Screen.height));
            // A negative saved effect such as -3 reads as None, the first profile.
            PlayerPrefs.SetInt("SCREENEFFECT", -3);
            Play.Menu(keepSaved: true);
            Assert.Equal(eEffectProfile.None, AppManager.Instance.GetOptions().GetScreenEffect());
        }

        [Fact]
        public void EffectPannerRowsMapBackToTheirProfiles()
        {
            Play.Menu();
            // Pixel2, saved before the restart, shows as row 4, the last of the five rows.
            PlayerPrefs.SetInt("SCREENEFFECT", (int)eEffectProfile.Pixel2);
            Play.Menu(keepSaved: true);
            Play.Get<MainMenu>().OpenOptions();
            Engine.Frame();
            TMP_Dropdown dropdown = Play.Get<TMP_Dropdown>("EffectDropdown");
            Assert.Equal(new[] { "No Effect", "Analog", "NightVision", "Pixel 1", "Pixel 2" }, dropdown.options.Select(o => o.text));
            Assert.Equal(4, dropdown.value);
            // Choosing row 3 maps back to Pixel: the Pixel volume goes to full weight, Pixel2's
            // goes to zero, and the dropdown moves to row 3.
            Play.Get<EffectPanner>().OnValueChanged(3);
            Assert.Equal(eEffectProfile.Pixel, AppManager.Instance.GetOptions().GetScreenEffect());
            Assert.Equal((1f, 0f), (Play.Get<Volume>("Pixel").weight, Play.Get<Volume>("Pixel2").weight));
            Assert.Equal(3, dropdown.value);
        }

        [Fact]
        public void ResPannerListsEachSizeOnceReversedWithTheSavedOneSelected()
        {
            Play.Menu();
            Play.Get<MainMenu>().OpenOptions();
            Engine.Frame();
            TMP_Dropdown dropdown = Play.Get<TMP_Dropdown>("ResolutionDropdown");
            // The stub screen lists each of its three sizes at both 60 and 144 Hz, six entries in
            // all. The dropdown must show each size once, largest first, with row 0 selected for
            // the current 1920 x 1080.
            Assert.Equal(new[] { "1920 x 1080", "1600 x 900", "1280 x 720" }, dropdown.options.Select(o => o.text));
            Assert.Equal(0, dropdown.value);
            // Row 1 selects 1600 x 900 both in the options and in the dropdown.
            Play.Get<ResPanner>().OnValueChanged(1);
            Assert.Equal((1600, 900), (AppManager.Instance.GetOptions().GetResolutionX(), AppManager.Instance.GetOptions().GetResolutionY()));
            Assert.Equal(1, dropdown.value);
            // A size that is not in the list, here 800 x 600, makes UpdateOptions fall back to row
            // 0.
            AppManager.Instance.GetOptions().SetResolution(800, 600);
            Play.Get<ResPanner>().UpdateOptions();
            Assert.Equal(0, dropdown.value);
        }

        [Fact]
        public void WindowPannerTurnsBothRingsOfModes()
        {
            Play.Menu();
            Play.Get<MainMenu>().OpenOptions();
            Engine.Frame();
            WindowPanner panner = Play.Get<WindowPanner>();
            TextMeshProUGUI label = Play.Get<TextMeshProUGUI>("WindowLabel");
            // The stub screen starts in FullScreenWindow, whose label carries both words on two
            // lines.
            Assert.Equal("Windowed\nFullscreen", label.text);
            string right = "";
            // Three steps to the right show Windowed, then FullScreen for ExclusiveFullScreen,
            // then the two-line FullScreenWindow label again, so the ring has three modes.
            for (int i = 0; i < 3; i++)
            {
                panner.RightInput();
                right += label.text + "|";
            }
            Assert.Equal("Windowed|FullScreen|Windowed\nFullscreen|", right);
            // One step left from FullScreenWindow gives ExclusiveFullScreen, and two more steps
            // left come round through Windowed back to FullScreenWindow.
            panner.LeftInput();
            Assert.Equal((FullScreenMode.ExclusiveFullScreen, "FullScreen"), (Screen.fullScreenMode, label.text));
            panner.LeftInput();
            panner.LeftInput();
            Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
            // MaximizedWindow, which is not on the label ring, steps right to Windowed and left to
            // FullScreenWindow.
            AppManager.Instance.GetOptions().SetScreenMode(FullScreenMode.MaximizedWindow);
            panner.RightInput();
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            AppManager.Instance.GetOptions().SetScreenMode(FullScreenMode.MaximizedWindow);
            panner.LeftInput();
            Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
        }

        [Fact]
        public void SlidersShowTheStoredOptionsAndTheReticleReachesThePlayerAtOnce()
        {
            Play.Menu();
            Play.Get<MainMenu>().OpenOptions();
            Engine.Frame();
            // Audio starts muted, so the label carries Muted, and the gamma and look sliders show
            // the stored 0.75 and 0.3.
            Assert.Equal("Audio Level (Muted)", Play.Get<TextMeshProUGUI>("AudioLabel").text);
            Assert.Equal((0.75f, 0.3f), (Play.Get<Slider>("Gamma").value, Play.Get<Slider>("Look").value));
            // An audio level of 0 keeps the Muted label and sets the Wwise Mute state to Muted.
            Play.Get<AudioSlider>().OnSliderUpdated(0);
            Assert.Equal(("Audio Level (Muted)", "Muted"), (Play.Get<TextMeshProUGUI>("AudioLabel").text, AkSoundEngine.States["Mute"]));
            // A gamma slider value of 0 writes -0.5 into the w part of the gamma setting in the
            // main volume profile's LiftGammaGain.
            Play.Get<GammaSlider>().OnSliderUpdated(0);
            Play.Get<Volume>("Main Volume").sharedProfile.TryGet(out LiftGammaGain gamma);
            Assert.Equal(-0.5f, gamma.gamma.value.w);
            Play.Get<LookSlider>().OnSliderUpdated(0.9f);
            Assert.Equal(0.9f, AppManager.Instance.GetOptions().GetLookSpeed());

            // In game, Cancel opens the pause screen. A reticle slider value of 0 shows at once as
            // a player reticle offset of 0.1, and leaving the options returns to the pause base
            // panel.
            PlayerManager player = Play.Game();
            Play.Hold("Cancel", 1);
            Play.Get<PauseScreen>().Options();
            Engine.Frame();
            Play.Get<ReticleSlider>().OnSliderUpdated(0);
            Assert.Equal(0.1f, player.GetReticleOffset());
            Play.Get<OptionsMenu>().ExitOptions();
            Assert.True(Play.Get<Transform>("PauseBase").gameObject.activeSelf);
            Assert.False(Play.Get<Transform>("PauseOptions").gameObject.activeSelf);
        }

        [Fact]
        public void FirstRunCheckSetsABaseAndRepeatsItsHint()
        {
            Play.Menu();
            // StartFTUE replaces a gamma of 0.2 with 0.75 and shows the FTUE panel. Over 500
            // frames, the Knife hint is posted three to six times.
            AppManager.Instance.GetOptions().SetGama(0.2f);
            Play.Get<MainMenu>().StartFTUE();
            Assert.Equal(0.75f, AppManager.Instance.GetOptions().GetGama());
            Assert.True(Play.Get<Transform>("FTUE").gameObject.activeSelf);
            Engine.Frames(500);
            Assert.InRange(Play.Count("Knife"), 3, 6);
            // ExitFTUE saves the gamma, and on the next run the panel stays hidden.
            Play.Get<MainMenu>().ExitFTUE();
            Assert.Equal(0.75f, PlayerPrefs.GetFloat("GAMMALEVEL"));
            Play.Menu(keepSaved: true);
            Engine.Frame();
            Assert.False(Play.Get<Transform>("FTUE").gameObject.activeSelf);
        }

        [Fact]
        public void ContinueShowsOnlyForACheckpointPastZeroAndResumesThere()
        {
            Play.Menu();
            Engine.Frame();
            // Continue stays hidden with no checkpoint saved and with checkpoint 0, and shows only
            // once the checkpoint is 1.
            Assert.False(Play.Get<Transform>("Continue").gameObject.activeSelf);
            PlayerPrefs.SetInt("CHECKPOINT", 0);
            Play.Menu(keepSaved: true);
            Engine.Frame();
            Assert.False(Play.Get<Transform>("Continue").gameObject.activeSelf);
            PlayerPrefs.SetInt("CHECKPOINT", 1);
            Play.Menu(keepSaved: true);
            Engine.Frame();
            Assert.True(Play.Get<Transform>("Continue").gameObject.activeSelf);
            // Continuing loads scenes 3 and 5 within 55 frames and keeps the checkpoint at 1.
            Play.Get<MainMenu>().ContinueGame();
            Engine.Frames(55);
            Assert.Equal(new[] { 3, 5 }, Engine.LoadedScenes);
            Assert.Equal(1, PlayerPrefs.GetInt("CHECKPOINT"));
        }

        [Fact]
        public void MenuLayersFollowTheMouseRWipesSavesAndExitQuits()
        {
            Play.Menu();
            Engine.Frame();
            // The mouse at 960, 540, the middle of the stub's 1920 x 1080 screen, puts the
            // Foreground layer at (0.25, 0.25, 0).
            Input.SetMouse(960, 540);
            Engine.Frame();
            Assert.Equal(new Vector3(0.25f, 0.25f, 0), Play.Get<Transform>("Foreground").position);
            // Opening the options hides the Base panel, and closing them shows it again.
            Play.Get<MainMenu>().OpenOptions();
            Assert.False(Play.Get<Transform>("Base").gameObject.activeSelf);
            Play.Get<MainMenu>().CloseOptions();
            Assert.True(Play.Get<Transform>("Base").gameObject.activeSelf);

            Play.Get<MainMenu>().ExitFTUE();
            PlayerPrefs.SetInt("CHECKPOINT", 1);
            // The Input stub turns KeyCode.R into the button name R, so holding R triggers the
            // wipe: CHECKPOINT is deleted and the FTUE panel shows again.
            Play.Hold("R", 1);
            Engine.Frame();
            Assert.False(PlayerPrefs.HasKey("CHECKPOINT"));
            Assert.True(Play.Get<Transform>("FTUE").gameObject.activeSelf);
            Play.Get<MainMenu>().ExitGame();
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void OutroIsNotSkippedShakesItsCameraAndEndsInTheCredits()
        {
            Play.Menu();
            AppManager.Instance.LoadOutro();
            // Two frames after LoadOutro, the Outro event has been posted, OutroElements has
            // replaced IntroElements, and the Cave's material is no longer IntroMat.
            Engine.Frames(2);
            Assert.True(Play.Posted("Outro"));
            Assert.Equal((false, true), (Play.Get<Transform>("IntroElements").gameObject.activeSelf, Play.Get<Transform>("OutroElements").gameObject.activeSelf));
            Assert.NotEqual("IntroMat", Play.Get<MeshRenderer>("Cave").material.name);
            Engine.Frames(30);
            // Holding Knife does not skip the outro: scene 1 is still loaded 120 frames later and
            // the camera is off its rest position of (0, 1, 0). After 150 more frames, only scene
            // 2, the credits, is loaded.
            Play.Hold("Knife", 2);
            Engine.Frames(120);
            Assert.Equal(new[] { 1 }, Engine.LoadedScenes);
            Assert.NotEqual(new Vector3(0, 1, 0), Play.Get<Camera>().transform.localPosition);
            Engine.Frames(150);
            Assert.Equal(new[] { 2 }, Engine.LoadedScenes);

            AppManager.Instance.LoadIntro();
            Engine.Frames(2);
            // In the intro, one frame after ShakeCamera(5), the camera is still at its rest
            // position.
            Play.Get<IntroManager>().ShakeCamera(5);
            Engine.Frame();
            Assert.Equal(new Vector3(0, 1, 0), Play.Get<Camera>().transform.localPosition);
        }

        [Fact]
        public void PauseSwitchesPanelsNeverStacksAndQuits()
        {
            PlayerManager player = Play.Game();
            // While the controller has MenuShow set, Cancel does not pause, so timeScale stays 1.
            player.GetController().MenuShow = true;
            Play.Hold("Cancel", 1);
            Assert.Equal(1, Time.timeScale);
            player.GetController().MenuShow = false;
            Play.Hold("Cancel", 1);
            PauseScreen pause = Play.Get<PauseScreen>();
            pause.Options();
            Assert.Equal((false, true), (Play.Get<Transform>("PauseBase").gameObject.activeSelf, Play.Get<Transform>("PauseOptions").gameObject.activeSelf));
            // Cancel while the options are open must not bring the base panel back; only
            // CloseOptions does.
            Play.Hold("Cancel", 1);
            Assert.False(Play.Get<Transform>("PauseBase").gameObject.activeSelf);
            pause.CloseOptions();
            Assert.Equal((true, false), (Play.Get<Transform>("PauseBase").gameObject.activeSelf, Play.Get<Transform>("PauseOptions").gameObject.activeSelf));
            // ExitGame from the pause screen asks the host to quit.
            pause.ExitGame();
            Assert.True(Engine.QuitRequested);
        }
    }
}
