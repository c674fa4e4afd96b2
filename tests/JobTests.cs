/*
 * Drives each game feature through the scenes and checks its results. Every test first calls one
 * of the Play entry points (Menu, Game or Section1) to set up its scene. It then places the player
 * or holds inputs through Play and Input, and advances time with Engine.Frames. The results are
 * read from component state, loaded scene indices, PlayerPrefs, Wwise states and RTPCs, and the
 * events Play records as posted. Frame counts after an action are chosen to land just before or
 * just after the timed change being checked.
 */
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
    public class JobTests : GameTest
    {
        /// <summary>
        /// Checks the singleton and the scene switch. Loading the menu again must keep the same
        /// AppManager, with only one in the scene. Loading the game must leave exactly scenes 3 and
        /// 4 loaded.
        /// </summary>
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
            // The reticle offset reads 0.25 right after the load. After 30 frames it has taken the
            // default reticle option 0.78 mapped into 0.1..0.5, that is 0.1 + 0.4 × 0.78 = 0.412.
            Assert.Equal(0.25f, first.GetPlayer().GetReticleOffset());
            Engine.Frames(30);
            Assert.Equal(Mathf.Lerp(0.1f, 0.5f, 0.78f), first.GetPlayer().GetReticleOffset(), 4);

            // A second menu-and-game round trip must again leave only scenes 3 and 4, so nothing
            // from the first load may linger or be doubled.
            first.LoadMenu();
            Engine.Frames(2);
            first.LoadGame();
            Engine.Frames(2);
            Assert.Equal(new[] { 3, 4 }, Engine.LoadedScenes);
        }

        /// <summary>
        /// Sub profile weights move over time rather than at once: after 50 frames the Web volume
        /// is at 0.5, while the Water volume stays at 0.
        /// </summary>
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
            // Only the chosen effect volume is at full weight. The name array Pixel, Analog,
            // NightVision, Pixel2 lines up one for one with the expected weights 0, 1, 0, 0.
            Assert.Equal(new[] { 0f, 1f, 0f, 0f }, new[] { "Pixel", "Analog", "NightVision", "Pixel2" }.Select(n => Play.Get<Volume>(n).weight));
            // SetZoom writes into the main profile's Panini distance, and the value is read back
            // on the same frame without advancing.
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
            // The Default sound bank must already be loaded by the menu setup.
            Assert.Contains("Default", AkBankManager.Banks);
            AudioManager audio = AppManager.Instance.GetAudio();
            // A main volume of 0 is expressed as the Mute state set to Muted. The music channel
            // passes its option value straight onto an RTPC, here 0.6 onto Vol_Music.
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
            // Values read right after the menu setup: volume 0, gamma 0.75, look speed 0.3,
            // reticle 0.78, full screen window at 1920 by 1080, and no screen effect.
            Assert.Equal((0f, 0.75f, 0.3f, 0.78f), (options.GetVolume(), options.GetGama(), options.GetLookSpeed(), options.GetReticle()));
            Assert.Equal((FullScreenMode.FullScreenWindow, 1920, 1080, eEffectProfile.None), (options.GetScreenMode(), options.GetResolutionX(), options.GetResolutionY(), options.GetScreenEffect()));
            Play.Get<Volume>("Main Volume").sharedProfile.TryGet(out LiftGammaGain gamma);
            // The gamma option is already pushed into the main profile's LiftGammaGain at setup,
            // and its w component is pinned at 0.625 for the 0.75 default.
            Assert.Equal(0.625f, gamma.gamma.value.w, 4);

            // Setting 2 and applying stores 1 under GAMMALEVEL, so the saved value is not the raw
            // argument. The untouched reticle is saved alongside it at 0.78.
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
            // Each widget call is checked where its effect ends up: a label text, a Wwise RTPC,
            // the options value, a volume weight, or the Screen settings.
            Play.Get<AudioSlider>().OnSliderUpdated(0.5f);
            Assert.Equal("Audio Level", Play.Get<TextMeshProUGUI>("AudioLabel").text);
            Assert.Equal(0.5f, AkSoundEngine.RTPCs["Vol_Master"]);

            // Index 2 on the effect panner selects NightVision, whose volume reaches full weight
            // at once.
            Play.Get<EffectPanner>().OnValueChanged(2);
            Assert.Equal(eEffectProfile.NightVision, AppManager.Instance.GetOptions().GetScreenEffect());
            Assert.Equal(1, Play.Get<Volume>("NightVision").weight);

            // Index 2 on the resolution panner sets the screen to 1280 by 720.
            Play.Get<ResPanner>().OnValueChanged(2);
            Assert.Equal((1280, 720), (Screen.width, Screen.height));

            // One step right from the default full screen window mode gives Windowed, both on the
            // label and on Screen.
            Play.Get<WindowPanner>().RightInput();
            Assert.Equal("Windowed", Play.Get<TextMeshProUGUI>("WindowLabel").text);
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);

            // Leaving the options hides the Options child under the main menu and saves the chosen
            // width 1280 to SCREENX.
            Play.Get<OptionsMenu>().ExitOptions();
            Assert.False(Play.Get<MainMenu>().transform.Cast<Transform>().First(t => t.name == "Options").gameObject.activeSelf);
            Assert.Equal(1280, PlayerPrefs.GetInt("SCREENX"));
        }

        [Fact]
        public void Job06_NewGamePlaysTheMenuAnimationIntoTheIntro()
        {
            Play.Menu();
            Engine.Frame();
            // After one frame in the menu, a Knife event has been posted from AppManager.
            Assert.True(Play.Posted("Knife", "AppManager"));
            // Leaving the first-time tutorial stores FTUE as 1.
            Play.Get<MainMenu>().ExitFTUE();
            Assert.Equal(1, PlayerPrefs.GetInt("FTUE"));
            Play.Get<MainMenu>().StartNewGame();
            // After 45 frames the menu animation is still running with scene 0 loaded. Ten frames
            // later only scene 1 is loaded, it is not the outro, and Song1LoopEnd has been posted.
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
            // Loading the intro posts Intro, puts IntroMat on the Cave renderer and shows the
            // AudioAnimUtil object.
            AppManager.Instance.LoadIntro();
            Engine.Frames(2);
            Assert.True(Play.Posted("Intro"));
            Assert.Equal("IntroMat", Play.Get<MeshRenderer>("Cave").material.name);
            Assert.True(Play.Get<AudioAnimUtil>().gameObject.activeSelf);
            // The first two-frame Knife hold leaves only scene 1 loaded. After 30 more frames, a
            // second hold moves on to scenes 3 and 4.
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
            // Credits stay in scene 2 for at least 250 frames and are back at menu scene 0 within
            // 5 more.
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
            // One frame of Cancel sets the time scale to 0, shows PauseBase and frees the cursor.
            // UnPause restores all three.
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
            // Holding both hands for 40 frames makes each hand post GrabRock and leaves the left
            // hand at height 1.2. The body has moved up past 0.8 and forward past 1.5 in z.
            Input.Press("LHand");
            Input.Press("RHand");
            Engine.Frames(40);
            Assert.True(Play.Posted("GrabRock", "LHand") && Play.Posted("GrabRock", "RHand"));
            Assert.Equal(1.2f, Play.Get<Hand>("LHand").transform.position.y, 3);
            Vector3 body = AppManager.Instance.GetPlayer().GetPlayerBody().position;
            Assert.True(body.y > 0.8f && body.z > 1.5f, body.ToString());
            // Letting go drops the body below 0.35 within 60 frames.
            Input.Release("LHand");
            Input.Release("RHand");
            Engine.Frames(60);
            Assert.True(AppManager.Instance.GetPlayer().GetPlayerBody().position.y < 0.35f);
        }

        [Fact]
        public void Job11_KnifeSticksInSoftGoo()
        {
            PlayerManager player = Play.Game();
            // The player faces soft goo at x -3.6. Holding Knife with the right hand sticks the
            // knife: it posts Knife from RHand, leaves durability at 0.9 and counts one knife in
            // use.
            Play.Place(new Vector3(-3.6f, 0.3f, 1), Vector3.forward);
            Input.Press("Knife");
            Input.Press("RHand");
            Engine.Frames(30);
            Assert.True(Play.Posted("Knife", "RHand"));
            Assert.Equal(0.9f, player.GetController().GetKniveDurability(), 4);
            Assert.Equal(1, player.GetController().GetKnivesInUse());
            // While the knife stays stuck the body keeps rising, so its height 20 frames later is
            // above the earlier reading.
            Vector3 before = player.GetPlayerBody().position;
            Engine.Frames(20);
            Assert.True(player.GetPlayerBody().position.y > before.y);
        }

        [Fact]
        public void Job12_KnifePressTakesTheSpawnedKnifeAndReticlesFollow()
        {
            PlayerManager player = Play.Game();
            Image left = Play.Get<Image>("LeftReticle");
            Assert.Equal("Attack", left.sprite.name);
            Assert.Equal("Grab", Play.Get<Image>("RightReticle").sprite.name);
            // The left reticle's x is the mapped reticle option times the 1920 width: 0.412 × 1920
            // = 791.04.
            Assert.Equal(Mathf.Lerp(0.1f, 0.5f, 0.78f) * 1920, ((RectTransform)left.transform).anchoredPosition.x, 2);
            // A one-frame knife press takes the spawned pickup, leaving 2 knives available, and
            // the left reticle changes from Attack to Grab.
            Play.Hold("Knife", 1);
            Assert.Equal(2, player.GetController().GetKnivesAvailable());
            Assert.Equal("Grab", left.sprite.name);
            // Turning the player to face -z at the origin changes the left reticle to None on the
            // next frame.
            Play.Place(new Vector3(0, 0.3f, 0), -Vector3.forward);
            Engine.Frame();
            Assert.Equal("None", left.sprite.name);
        }

        [Fact]
        public void Job13_DeathRespawnsAtTheSavedCheckpoint()
        {
            PlayerManager player = Play.Game();
            Play.Place(new Vector3(3, 0.3f, -4), Vector3.forward);
            // RemoveHP returns true only for the hit that kills. A first 0.6 hit posts
            // Damage_Generic and leaves the player alive. After 255 frames, one more 0.6 hit is
            // survived and a second one kills, putting the body at (0, 1, 0).
            Assert.False(player.RemoveHP(0.6f, DamageType.GENERIC));
            Assert.True(Play.Posted("Damage_Generic", "Player"));
            Engine.Frames(255);
            Assert.False(player.RemoveHP(0.6f, DamageType.GENERIC));
            Assert.True(player.RemoveHP(0.6f, DamageType.GENERIC));
            Assert.Equal(new Vector3(0, 1, 0), player.GetPlayerBody().position);
        }

        [Fact]
        public void Job14_EffectVolumeAddsItsEffectsAndClearsThemOnLeaving()
        {
            Play.Game();
            Transform effects = Play.Get<Transform>("Effects");
            // Entering the effect volume at (6, 0.3, -5) adds one screen effect under Effects and
            // raises the CaveIn weight.
            Play.Place(new Vector3(6, 0.3f, -5), Vector3.forward);
            Engine.Frames(25);
            Assert.Single(effects.Cast<Transform>());
            Assert.True(Play.Get<Volume>("CaveIn").weight > 0);
            // After leaving there is still one effect, now with delay 0, and it is gone within 60
            // more frames.
            Play.Place(new Vector3(0, 0.3f, -4), Vector3.forward);
            Engine.Frames(5);
            Assert.Single(effects.Cast<Transform>());
            Assert.Equal(0, effects.Cast<Transform>().Single().GetComponent<ScreenEffect>().GetDat().delay);
            Engine.Frames(60);
            Assert.Empty(effects.Cast<Transform>());
        }

        [Fact]
        public void Job15_ScreenEffectShowsAfterItsDelayAndGoesAfterItsLength()
        {
            PlayerManager player = Play.Game();
            // A hand-built effect with delay 0.5 and length 1 is checked at fixed frames: hidden
            // at 20, shown at 30, destroyed by 55. The Web volume then falls on the next frame.
            ScreenEffectDat dat = ScriptableObject.CreateInstance<ScreenEffectDat>();
            dat.screencolor = Color.red;
            dat.screenMaterial = new Material();
            dat.length = 1;
            dat.delay = 0.5f;
            dat.screenFX = eFxProfile.WEB;
            dat.screenFXExit = eFxProfile.WEB;
            player.AddScreenEffect(dat);
            Image image = Play.Get<ScreenEffect>().GetComponent<Image>();
            Assert.Equal(Color.red, image.color);
            // The effect image is created under the Effects transform.
            Assert.Equal("Effects", image.transform.parent.name);
            Engine.Frames(20);
            Assert.False(image.enabled);
            Engine.Frames(10);
            Assert.True(image.enabled);
            Assert.True(Play.Get<Volume>("Web").weight > 0);
            Engine.Frames(25);
            // Assert.False on a Unity object passes once it has been destroyed, through
            // UnityEngine.Object's bool conversion.
            Assert.False(image);
            float weight = Play.Get<Volume>("Web").weight;
            Engine.Frame();
            Assert.True(Play.Get<Volume>("Web").weight < weight);
        }

        [Fact]
        public void Job16_LockedDoorOpensBySpendingEveryKnife()
        {
            PlayerManager player = Play.Game();
            Door door = Play.Get<Door>("LockedDoor");
            Renderer renderer = door.GetComponent<Renderer>();
            // Play.Frame reads which of 9 frames a renderer shows. The locked door starts on 8 and
            // the open door on 7.
            Assert.Equal(8, Play.Frame(renderer, 9));
            Assert.Equal(7, Play.Frame(Play.Get<Door>("OpenDoor").GetComponent<Renderer>(), 9));
            // Opening the locked door spends all knives and disables LockedDoorBlock. Within 25
            // frames it shows frame 7 with the DoorTransparent material.
            door.Open();
            Assert.True(door.open);
            Assert.Equal(0, player.GetController().GetKnivesAvailable());
            Assert.False(Play.Get<BoxCollider>("LockedDoorBlock").enabled);
            Engine.Frames(25);
            Assert.Equal(7, Play.Frame(renderer, 9));
            Assert.Equal("DoorTransparent", renderer.material.name);
        }

        [Fact]
        public void Job17_CreatureWandersThenChasesAPlayerInClearSight()
        {
            PlayerManager player = Play.Section1();
            NavMeshAgent agent = Play.Get<NavMeshAgent>();
            // The wander destination is one of four fixed points at y 1.5.
            Assert.Contains(agent.destination, new[] { new Vector3(5, 1.5f, 26), new Vector3(-5, 1.5f, 26), new Vector3(5, 1.5f, 16), new Vector3(-5, 1.5f, 16) });
            float left = Vector3.Distance(agent.transform.position, agent.destination);
            Engine.Frames(25);
            // Within 25 frames the creature has closed in on that point, and no chase has started
            // before the door is opened.
            Assert.True(Vector3.Distance(agent.transform.position, agent.destination) < left);
            Assert.False(Play.Posted("Enemy_Chase"));

            // With the door opened, the player is placed 2 units in -z from the body, facing +z
            // toward it, and the chase runs at speed 3. Facing away halves the speed to 1.5.
            Play.Get<DoorAnimUtil>().OpenDoor(0);
            Transform body = Play.Get<EnemyAI>().m_body;
            Play.Place(body.position + new Vector3(0, 0.5f, -2), Vector3.forward);
            Engine.Frames(2);
            Assert.True(Play.Posted("Enemy_Chase", "Body"));
            Assert.Equal(3f, agent.speed);
            Play.Place(body.position + new Vector3(0, 0.5f, -2), -Vector3.forward);
            Engine.Frame();
            Assert.Equal(1.5f, agent.speed);
        }

        [Fact]
        public void Job18_KnifePickupAppearsNearAndSlidesAwayWhenTaken()
        {
            PlayerManager player = Play.Game();
            KnifeSpawn knife = Play.Get<KnifeSpawn>();
            // Taking the knife shows the sheath. The pickup stays visible while it slides in +z,
            // and after 15 frames it is hidden and back at its start.
            Assert.True(knife.IsSpawned());
            knife.TakeKnife();
            Assert.True(Play.Get<Transform>("KnifeSheath").gameObject.activeSelf);
            Assert.True(knife.GetComponent<MeshRenderer>().enabled);
            Vector3 start = knife.transform.position;
            Engine.Frames(5);
            Assert.True(knife.transform.position.z > start.z);
            Engine.Frames(10);
            Assert.False(knife.GetComponent<MeshRenderer>().enabled);
            Assert.Equal(start, knife.transform.position);
            // With every knife removed, leaving and coming back still does not respawn the taken
            // pickup.
            Play.Place(new Vector3(0, 0.3f, -6), Vector3.forward);
            Engine.Frames(2);
            player.GetController().RemoveAllKnives();
            Play.Place(new Vector3(0, 0.3f, 0), Vector3.forward);
            Engine.Frames(2);
            Assert.False(knife.IsSpawned());
        }

        [Fact]
        public void Job19_ScareHidesItsPropShakesAndOpensTheDoor()
        {
            PlayerManager player = Play.Section1();
            Transform prop = Play.Get<Transform>("ScareProp");
            // Stepping onto the scare at (-6, 1.5, 8) hides the prop and adds one screen effect.
            // Thirty frames later the camera is shaken off (0, 0.5, 0), and 25 more open
            // CreatureDoor, which posts Web.
            Play.Place(new Vector3(-6, 1.5f, 8), Vector3.forward);
            Engine.Frames(2);
            Assert.False(prop.gameObject.activeSelf);
            Assert.Single(Play.Get<Transform>("Effects").Cast<Transform>());
            Engine.Frames(30);
            Assert.NotEqual(new Vector3(0, 0.5f, 0), player.GetController().playerCamera.transform.localPosition);
            Engine.Frames(25);
            Assert.True(Play.Get<Door>("CreatureDoor").open);
            Assert.True(Play.Posted("Web", "CreatureDoor"));
        }

        [Fact]
        public void Job20_BugRunsItsWaypointsOnceThePlayerIsNearThenGoes()
        {
            Play.Game();
            BugMover bug = Play.Get<BugMover>();
            Renderer renderer = bug.GetComponent<Renderer>();
            // The bug cycles through 4 frames while idle at (-2, 0.05, -5). A player about 1.4
            // units away sets it moving, and it is destroyed within 115 frames.
            int frame = Play.Frame(renderer, 4);
            Engine.Frames(5);
            Assert.NotEqual(frame, Play.Frame(renderer, 4));
            Assert.Equal(new Vector3(-2, 0.05f, -5), bug.transform.position);
            Play.Place(new Vector3(-1, 0.3f, -4), Vector3.forward);
            Engine.Frames(5);
            Assert.NotEqual(new Vector3(-2, 0.05f, -5), bug.transform.position);
            Engine.Frames(110);
            Assert.False(bug);
        }

        [Fact]
        public void Job21_ArmTakesAHoldAtStartAndANewOneAsTheCreatureWalks()
        {
            Play.Section1();
            IKArm arm = Play.Get<IKArm>();
            // The IK target is parented to the arm. One GrabGoo is posted at start and 2 to 10
            // more within 50 frames. The hold sits at height 1.25, within 1 of ArmCaster.
            Transform target = arm.GetComponent<LimbIK>().solver.target;
            Assert.Same(arm.transform, target.parent);
            int grabs = Play.Count("GrabGoo", "Arm");
            Assert.Equal(1, grabs);
            Engine.Frames(50);
            Assert.InRange(Play.Count("GrabGoo", "Arm") - grabs, 2, 10);
            Assert.Equal(1.25f, target.position.y, 2);
            Assert.True(Vector3.Distance(Play.Get<Transform>("ArmCaster").position, target.position) < 1);
        }

        [Fact]
        public void Job22_VersionDepthAndTheDebugTeleport()
        {
            Play.Menu();
            Engine.Frame();
            // The menu version text equals Application.version. The game camera renders depth. The
            // debug teleport loads scenes 3 and 5, stores CHECKPOINT 1 and puts the body within
            // 0.1 of (0, 1.8, 3.5).
            Assert.Equal(Application.version, Play.Get<TextMeshProUGUI>("VersionText").text);
            PlayerManager player = Play.Game();
            Assert.Equal(DepthTextureMode.Depth, Play.Get<Camera>().depthTextureMode);
            Play.Get<GameTool>().TeleportPlayer();
            Engine.Frames(2);
            Assert.Equal(new[] { 3, 5 }, Engine.LoadedScenes);
            Assert.Equal(1, PlayerPrefs.GetInt("CHECKPOINT"));
            Assert.True(Vector3.Distance(new Vector3(0, 1.8f, 3.5f), player.GetPlayerBody().position) < 0.1f);
        }
    }
}
