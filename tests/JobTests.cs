using System.Linq;
using GarnoLia.ThoseWhoCrawl;
using RootMotion.FinalIK;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One test for each job of JOBS.md, through the host's scenes.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Job01_AppManagerKeepsOneInstanceAndLoadsTheGame()
        {
            Play.Menu();
            AppManager first = AppManager.Instance;
            first.LoadMenu();
            Engine.Frames(2);
            Assert.Same(first, AppManager.Instance);
            Assert.Single(Object.FindObjectsOfType<AppManager>());

            first.LoadGame();
            Engine.Frames(2);
            Assert.Equal(new[] { 3, 4 }, Engine.LoadedScenes);
            Assert.True(Play.Posted("Start", "AppManager"));
            Assert.Equal(0.25f, first.GetPlayer().GetReticleOffset());
            Engine.Frames(30);
            Assert.Equal(Mathf.Lerp(0.1f, 0.5f, 0.78f), first.GetPlayer().GetReticleOffset(), 4);
        }

        [Fact]
        public void Job02_SubVolumesFadeAndEffectsSwitch()
        {
            Play.Menu();
            AppManager app = AppManager.Instance;
            app.ActivateSubProfile(eFxProfile.WEB);
            Engine.Frames(50);
            Assert.Equal(0.5f, Play.Get<Volume>("Web").weight, 2);
            Assert.Equal(0, Play.Get<Volume>("Water").weight);

            app.SetEffect(eEffectProfile.Analog);
            Assert.Equal(new[] { 0f, 1f, 0f, 0f }, new[] { "Pixel", "Analog", "NightVision", "Pixel2" }.Select(n => Play.Get<Volume>(n).weight));
            app.SetZoom(0.4f);
            Play.Get<Volume>("Main Volume").sharedProfile.TryGet(out PaniniProjection panini);
            Assert.Equal(0.4f, panini.distance.value);
            Play.Get<Volume>("Main Volume").sharedProfile.TryGet(out Fog fog);
            Assert.True(fog.enabled.value);
        }

        [Fact]
        public void Job03_VolumeOptionReachesWwise()
        {
            Play.Menu();
            Assert.Contains("Default", AkBankManager.Banks);
            AudioManager audio = AppManager.Instance.GetAudio();
            audio.SetVolumeFromOption(0, eVolumeChannel.MAIN);
            Assert.Equal("Muted", AkSoundEngine.States["Mute"]);
            audio.SetVolumeFromOption(0.6f, eVolumeChannel.MUSIC);
            Assert.Equal(0.6f, AkSoundEngine.RTPCs["Vol_Music"]);
        }

        [Fact]
        public void Job04_OptionsStartFromDefaultsAndSaveOnApply()
        {
            Play.Menu();
            OptionsManager options = AppManager.Instance.GetOptions();
            Assert.Equal((0f, 0.75f, 0.3f, 0.78f), (options.GetVolume(), options.GetGama(), options.GetLookSpeed(), options.GetReticle()));
            Assert.Equal((FullScreenMode.FullScreenWindow, 1920, 1080, eEffectProfile.None), (options.GetScreenMode(), options.GetResolutionX(), options.GetResolutionY(), options.GetScreenEffect()));
            Play.Get<Volume>("Main Volume").sharedProfile.TryGet(out LiftGammaGain gamma);
            Assert.Equal(0.625f, gamma.gamma.value.w, 4);

            options.SetGama(2);
            options.ApplyOptions();
            Assert.Equal(1f, PlayerPrefs.GetFloat("GAMMALEVEL"));
            Assert.Equal(0.78f, PlayerPrefs.GetFloat("RETICLE"));
        }

        [Fact]
        public void Job05_OptionWidgetsSetTheOptions()
        {
            Play.Menu();
            Play.Get<MainMenu>().OpenOptions();
            Engine.Frame();
            Play.Get<AudioSlider>().OnSliderUpdated(0.5f);
            Assert.Equal("Audio Level", Play.Get<TextMeshProUGUI>("AudioLabel").text);
            Assert.Equal(0.5f, AkSoundEngine.RTPCs["Vol_Master"]);

            Play.Get<EffectPanner>().OnValueChanged(2);
            Assert.Equal(eEffectProfile.NightVision, AppManager.Instance.GetOptions().GetScreenEffect());
            Assert.Equal(1, Play.Get<Volume>("NightVision").weight);

            Play.Get<ResPanner>().OnValueChanged(2);
            Assert.Equal((1280, 720), (Screen.width, Screen.height));

            Play.Get<WindowPanner>().RightInput();
            Assert.Equal("Windowed", Play.Get<TextMeshProUGUI>("WindowLabel").text);
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);

            Play.Get<OptionsMenu>().ExitOptions();
            Assert.False(Play.Get<MainMenu>().transform.Cast<Transform>().First(t => t.name == "Options").gameObject.activeSelf);
            Assert.Equal(1280, PlayerPrefs.GetInt("SCREENX"));
        }

        [Fact]
        public void Job06_NewGamePlaysTheMenuAnimationIntoTheIntro()
        {
            Play.Menu();
            Engine.Frame();
            Assert.True(Play.Posted("Knife", "AppManager"));
            Play.Get<MainMenu>().ExitFTUE();
            Assert.Equal(1, PlayerPrefs.GetInt("FTUE"));
            Play.Get<MainMenu>().StartNewGame();
            Engine.Frames(45);
            Assert.Equal(new[] { 0 }, Engine.LoadedScenes);
            Engine.Frames(10);
            Assert.Equal(new[] { 1 }, Engine.LoadedScenes);
            Assert.False(AppManager.Instance.IsOutro());
            Assert.True(Play.Posted("Song1LoopEnd"));
        }

        [Fact]
        public void Job07_IntroSkipsOnKnifeIntoTheGame()
        {
            Play.Menu();
            AppManager.Instance.LoadIntro();
            Engine.Frames(2);
            Assert.True(Play.Posted("Intro"));
            Assert.Equal("IntroMat", Play.Get<MeshRenderer>("Cave").material.name);
            Assert.True(Play.Get<AudioAnimUtil>().gameObject.activeSelf);
            Play.Hold("Knife", 2);
            Engine.Frame();
            Assert.Equal(new[] { 1 }, Engine.LoadedScenes);
            Engine.Frames(30);
            Play.Hold("Knife", 2);
            Engine.Frame();
            Assert.Equal(new[] { 3, 4 }, Engine.LoadedScenes);
        }

        [Fact]
        public void Job08_CreditsEndBackAtTheMenu()
        {
            Play.Menu();
            AppManager.Instance.LoadCredits();
            Engine.Frames(250);
            Assert.Equal(new[] { 2 }, Engine.LoadedScenes);
            Engine.Frames(5);
            Assert.Equal(new[] { 0 }, Engine.LoadedScenes);
        }

        [Fact]
        public void Job09_CancelPausesAndUnPauseResumes()
        {
            Play.Game();
            Play.Hold("Cancel", 1);
            Assert.Equal(0, Time.timeScale);
            Assert.True(Play.Get<Transform>("PauseBase").gameObject.activeSelf);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Play.Get<PauseScreen>().UnPause();
            Assert.Equal(1, Time.timeScale);
            Assert.False(Play.Get<Transform>("PauseBase").gameObject.activeSelf);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        }

        [Fact]
        public void Job10_BothHandsGrabTheLedgeAndPullTheBodyUp()
        {
            Play.Game();
            Input.Press("LHand");
            Input.Press("RHand");
            Engine.Frames(40);
            Assert.True(Play.Posted("GrabRock", "LHand") && Play.Posted("GrabRock", "RHand"));
            Assert.Equal(1.2f, Play.Get<Hand>("LHand").transform.position.y, 3);
            Vector3 body = AppManager.Instance.GetPlayer().GetPlayerBody().position;
            Assert.True(body.y > 0.8f && body.z > 1.5f, body.ToString());
            Input.Release("LHand");
            Input.Release("RHand");
            Engine.Frames(60);
            Assert.True(AppManager.Instance.GetPlayer().GetPlayerBody().position.y < 0.35f);
        }

        [Fact]
        public void Job11_KnifeSticksInSoftGoo()
        {
            PlayerManager player = Play.Game();
            Play.Place(new Vector3(-3.6f, 0.3f, 1), Vector3.forward);
            Input.Press("Knife");
            Input.Press("RHand");
            Engine.Frames(30);
            Assert.True(Play.Posted("Knife", "RHand"));
            Assert.Equal(0.9f, player.GetController().GetKniveDurability(), 4);
            Assert.Equal(1, player.GetController().GetKnivesInUse());
            Vector3 before = player.GetPlayerBody().position;
            Engine.Frames(20);
            Assert.True(player.GetPlayerBody().position.y > before.y);
        }
    }
}
