// The host's build scenes: plain objects carrying the game's components, with the fields that
// their scripts read set as the scenes' data would set them. Art is a blank placeholder.
using System;
using GarnoLia.ThoseWhoCrawl;
using RootMotion.FinalIK;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Scenes
    {
        /// <summary>
        /// These are layer indices. Masks shift 1 by them: FxMask is 1 &lt;&lt; 10 = 1024 and
        /// DoorMask is 1 &lt;&lt; 9 = 512. WorldMask is 1 | 16 = 17, and HandMask is 1 + 64 + 128 =
        /// 193; bit 7 has no named constant here.
        /// </summary>
        const int Default = 0, IgnoreRaycast = 2, Water = 4, NoGrab = 6, Player = 8, DoorLayer = 9, FX = 10;
        /// <summary>
        /// Hands grab Default, NoGrab and NoGrabNoKnife (the script refuses the last two); knives
        /// stab the same; pickups and cut webs are FX; doors are Door; the creature sees Default
        /// and Water.
        /// </summary>
        const int HandMask = 1 | 1 << 6 | 1 << 7, FxMask = 1 << FX, DoorMask = 1 << DoorLayer, WorldMask = 1 | 1 << Water;

        /// <summary>
        /// Registers the build list (0 menu, 1 intro and outro, 2 credits, 3 game, 4 and 5 the
        /// sections), sets the physics matrix, loads the menu and runs its first frame.
        /// </summary>
        public static void Start()
        {
            // A scene's position in this array is its build index, so SceneManager.LoadScene(0)
            // refers to Menu. Reordering the array renumbers every scene.
            Engine.Scenes.AddRange(new Action[] { Menu, Intro, Credits, Game, Section0, Section1 });
            // The player's body and hands never touch each other.
            Physics.IgnoreLayerCollision(Player, Player);
            SceneManager.LoadScene(0);
            // One frame runs here so that the menu's components have started before the first
            // command arrives.
            Engine.Frame();
        }

        /// <summary>
        /// The components are attached when the object is constructed. The parent is set before
        /// localPosition, so the position is relative to that parent, and it is the world position
        /// when the parent is null.
        /// </summary>
        static GameObject Obj(string name, Transform parent, Vector3 position, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            go.transform.SetParent(parent);
            go.transform.localPosition = position;
            return go;
        }

        /// <summary>
        /// RectTransform is put first in the type list, ahead of the caller's types. Ui("X", p,
        /// typeof(Slider)) therefore constructs the object with { RectTransform, Slider }.
        /// </summary>
        static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            Type[] all = new Type[components.Length + 1];
            all[0] = typeof(RectTransform);
            components.CopyTo(all, 1);
            return Obj(name, parent, Vector3.zero, all);
        }

        /// <summary>
        /// Adds a component and sets its fields from name and value pairs.
        /// </summary>
        static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            T c = go.AddComponent<T>();
            Set(c, fields);
            return c;
        }

        /// <summary>
        /// Fields come as alternating name and value, read two at a time and handed to Engine.Set.
        /// "weight", 1f sets the field weight to 1.
        /// </summary>
        static void Set(Component c, params object[] fields)
        {
            for (int i = 0; i < fields.Length; i += 2)
            {
                Engine.Set(c, (string)fields[i], fields[i + 1]);
            }
        }

        /// <summary>
        /// The collider's object sits at the given center, so the box keeps a zero local center and
        /// its bounds are center ± size/2. By default it is solid, on layer 0 and untagged.
        /// </summary>
        static BoxCollider Box(string name, Transform parent, Vector3 center, Vector3 size, int layer = Default, bool trigger = false, string tag = "Untagged")
        {
            GameObject go = Obj(name, parent, center);
            go.layer = layer;
            go.tag = tag;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        /// <summary>
        /// Each effect asset gets a blank sprite and material. By default there is no delay, no
        /// shake and no profile on entry or exit, so Dat(red, 0.5f) describes a plain half-second
        /// red screen.
        /// </summary>
        static ScreenEffectDat Dat(Color color, float length, float delay = 0, float shake = 0, eFxProfile fx = eFxProfile.NULL, eFxProfile exit = eFxProfile.NULL)
        {
            ScreenEffectDat d = ScriptableObject.CreateInstance<ScreenEffectDat>();
            d.screencolor = color;
            d.screenSprite = new Sprite();
            d.screenMaterial = new Material();
            d.length = length;
            d.delay = delay;
            d.cameraShake = shake;
            d.screenFX = fx;
            d.screenFXExit = exit;
            return d;
        }

        static Volume Volume(string name, Transform parent, float weight, VolumeProfile profile = null)
        {
            // A volume given no profile gets a fresh empty one, so every volume has a profile.
            return Add<Volume>(Obj(name, parent, Vector3.zero), "weight", weight, "sharedProfile", profile ?? ScriptableObject.CreateInstance<VolumeProfile>());
        }

        /// <summary>
        /// The frames are equal cells laid along one row. For count 4 every entry is 0.25 wide and
        /// 1 high, with x offsets 0, 0.25, 0.5 and 0.75.
        /// </summary>
        static Vector4[] Frames(int count)
        {
            Vector4[] frames = new Vector4[count];
            for (int i = 0; i < count; i++)
            {
                frames[i] = new Vector4(1f / count, 1, (float)i / count, 0);
            }
            return frames;
        }

        /// <summary>
        /// Each renderer gets its own new Material instead of sharing one.
        /// </summary>
        static Renderer Mesh(GameObject go)
        {
            MeshRenderer r = go.AddComponent<MeshRenderer>();
            r.material = new Material();
            return r;
        }

        static void Menu()
        {
            // Only the main volume starts at weight 1. Its profile carries fog, Panini projection
            // and lift/gamma/gain overrides. The four sub volumes and four effect volumes all
            // start at weight 0.
            GameObject app = Obj("AppManager", null, Vector3.zero);
            VolumeProfile profile = ScriptableObject.CreateInstance<VolumeProfile>();
            profile.Add<Fog>();
            profile.Add<PaniniProjection>();
            profile.Add<LiftGammaGain>();
            Add<AppManager>(app,
                "m_mainProfile", Volume("Main Volume", app.transform, 1, profile),
                "m_subProfile", new[] { Volume("Water", app.transform, 0), Volume("Web", app.transform, 0), Volume("CaveIn", app.transform, 0), Volume("Ending", app.transform, 0) },
                "m_effectProfile", new[] { Volume("Pixel", app.transform, 0), Volume("Analog", app.transform, 0), Volume("NightVision", app.transform, 0), Volume("Pixel2", app.transform, 0) });

            Transform canvas = Ui("Canvas", null).transform;
            GameObject menu = Ui("Menu", canvas, typeof(Animator));
            // The menu Animator gets an event on its "Play" clip at one second that names
            // StartGameDone.
            menu.GetComponent<Animator>().AddEvent("Play", 1f, "StartGameDone");
            GameObject root = Ui("Base", menu.transform);
            GameObject options = Ui("Options", menu.transform);
            GameObject ftue = Ui("FTUE", menu.transform);
            GameObject aspect = Ui("Aspect", ftue.transform, typeof(AspectRatioFitter));
            // The Continue button is a child of the Base panel, so hiding the base also hides it.
            MainMenu mainMenu = Add<MainMenu>(menu,
                "m_ftueBrightness", Ui("Brightness", ftue.transform, typeof(RawImage)).GetComponent<RawImage>(),
                "m_aspect", aspect.GetComponent<AspectRatioFitter>(),
                "m_bgElements", Ui("Background", menu.transform).transform,
                "m_mgElements", Ui("Midground", menu.transform).transform,
                "m_fgElements", Ui("Foreground", menu.transform).transform,
                "m_ftueAudioMin", 2f, "m_ftueAudioMax", 4f,
                "m_base", root, "m_options", options, "m_ftue", ftue,
                "m_continue", Ui("Continue", root.transform));
            // The menu passes full = true, so it gets every option control. It is wired back to
            // the menu through m_mainMenu.
            OptionsPanel(options.transform, "m_mainMenu", mainMenu, true);
            Add<VersionNum>(Ui("Version", canvas), "m_versionText", Ui("VersionText", canvas, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        }

        /// <summary>
        /// The options panel: the whole set in the menu, the reticle slider alone in the pause
        /// screen.
        /// </summary>
        static void OptionsPanel(Transform panel, string owner, MonoBehaviour menu, bool full)
        {
            // The owner field differs between the two uses: m_mainMenu for the menu and
            // m_pauseMenu for the pause screen. The reticle slider is added in both cases, before
            // the early return.
            Add<OptionsMenu>(panel.gameObject, owner, menu);
            Ui("Reticle", panel, typeof(Slider), typeof(ReticleSlider));
            if (!full)
            {
                return;
            }
            // Every label or dropdown that a control needs is created as a sibling in the same
            // panel and assigned to it.
            Add<AudioSlider>(Ui("Audio", panel, typeof(Slider)), "m_label", Ui("AudioLabel", panel, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Ui("Gamma", panel, typeof(Slider), typeof(GammaSlider));
            Ui("Look", panel, typeof(Slider), typeof(LookSlider));
            Add<EffectPanner>(Ui("Effect", panel), "m_dropDown", Ui("EffectDropdown", panel, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>());
            Add<ResPanner>(Ui("Resolution", panel), "m_dropDown", Ui("ResolutionDropdown", panel, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>());
            Add<WindowPanner>(Ui("Window", panel), "m_label", Ui("WindowLabel", panel, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        }

        static void Intro()
        {
            // The IntroManager's Animator calls ShakeCamera with 2 at three seconds and Done at
            // six seconds.
            GameObject intro = Obj("IntroManager", null, Vector3.zero, typeof(Animator));
            Animator clip = intro.GetComponent<Animator>();
            clip.AddEvent(null, 3f, "ShakeCamera", 2f);
            clip.AddEvent(null, 6f, "Done");
            GameObject elements = Obj("IntroElements", null, Vector3.zero, typeof(Animator));
            ParticleSystem drips = Obj("Drips", elements.transform, Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            // The same elements object carries the audio and particle helpers. Its events play
            // "Intro_Drip" at one second and particle system 0, the Drips child, at two seconds.
            Add<AudioAnimUtil>(elements, "m_obj", elements);
            Add<ParticleAnimUtil>(elements, "m_system", new[] { drips });
            elements.GetComponent<Animator>().AddEvent(null, 1f, "PlayAudio", "Intro_Drip");
            elements.GetComponent<Animator>().AddEvent(null, 2f, "PlayParticle", 0);
            // The camera sits one unit up inside the intro object, facing the Cave renderer five
            // units along z. The outro elements object has no components.
            Add<IntroManager>(intro,
                "m_introMat", new Material { name = "IntroMat" },
                "m_renderers", new[] { Mesh(Obj("Cave", null, new Vector3(0, 0, 5))) },
                "m_camera", Obj("Camera", intro.transform, new Vector3(0, 1, 0), typeof(Camera)).GetComponent<Camera>(),
                "m_introElements", new[] { elements },
                "m_outroElements", new[] { Obj("OutroElements", null, Vector3.zero) },
                "shakeTime", 1f);
        }

        static void Credits()
        {
            // The type is fully qualified because the Credits method of this class hides the name.
            // Its Animator calls End at five seconds.
            GameObject credits = Obj("Credits", null, Vector3.zero, typeof(Animator), typeof(GarnoLia.ThoseWhoCrawl.Credits));
            credits.GetComponent<Animator>().AddEvent(null, 5f, "End");
        }

        static void Game()
        {
            // The body is a 0.3-radius sphere on the Player layer with drag 4. Its camera is half
            // a unit above its center.
            GameObject body = Obj("Player", null, new Vector3(0, 1, 0), typeof(Rigidbody), typeof(SphereCollider));
            body.layer = Player;
            body.GetComponent<SphereCollider>().radius = 0.3f;
            body.GetComponent<Rigidbody>().drag = 4;
            GameObject cam = Obj("Camera", body.transform, new Vector3(0, 0.5f, 0), typeof(Camera), typeof(DepthCam));
            // Camera.main finds a camera by the MainCamera tag.
            cam.tag = "MainCamera";
            PlayerController controller = body.AddComponent<PlayerController>();
            // Both components are added bare and filled in later with Set, because PlayerManager
            // and PlayerController refer to each other through m_playerController and m_manager.
            PlayerManager manager = body.AddComponent<PlayerManager>();

            Transform ui = Ui("UI", null, typeof(Animator)).transform;
            // The ScreenEffect component is added to the object that Engine.Prefab returns, not to
            // the object passed to it.
            GameObject prefab = Engine.Prefab(Ui("ScreenEffect", null, typeof(Image)));
            Add<ScreenEffect>(prefab, "m_image", prefab.GetComponent<Image>());
            GameObject lamp = Obj("Lamp", null, Vector3.zero, typeof(Animator));
            GameObject bar = Ui("KnifeBar", ui);
            ((RectTransform)bar.transform).sizeDelta = new Vector2(750, 20);
            GameObject lastPipe = Obj("Pipe2", null, new Vector3(0, 1.2f, 28));
            // Of the three loading pipes only the last starts inactive.
            lastPipe.SetActive(false);
            // Two checkpoints are set: the start point (0,1,0) and (0,1.8,3.5), which lies above
            // the top of Section0's wall, whose top is at y 1.2 and which spans z 2 to 4.
            Set(manager,
                "EvntGrabGoo", "GrabGoo", "EvntGrabRock", "GrabRock",
                "loadingPipes", new[] { Obj("Pipe0", null, new Vector3(0, 0, 2)), Obj("Pipe1", null, new Vector3(0, 1.2f, 12)), lastPipe },
                "checkPoints", new[] { Obj("Checkpoint0", null, new Vector3(0, 1, 0)).transform, Obj("Checkpoint1", null, new Vector3(0, 1.8f, 3.5f)).transform },
                "m_hurtColor", new Color(1, 0, 0, 0.5f),
                "m_uiAnim", ui.GetComponent<Animator>(),
                "m_lightAnim", lamp.GetComponent<Animator>(), "m_light", lamp.transform,
                "m_hurtEffect", Dat(new Color(1, 0, 0, 0.4f), 0.5f),
                "m_playerController", controller,
                "m_bar", bar.transform,
                "m_subBars", new[] { Ui("SubBar0", ui, typeof(Image)).GetComponent<Image>(), Ui("SubBar1", ui, typeof(Image)).GetComponent<Image>(), Ui("SubBar2", ui, typeof(Image)).GetComponent<Image>() },
                "m_tutorialText", Ui("Tutorial", ui, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>(),
                "m_screenFade", Ui("Fade", ui, typeof(Image)).GetComponent<Image>(),
                "m_leftRet", Ui("LeftReticle", ui, typeof(Image)).GetComponent<Image>(),
                "m_rightRet", Ui("RightReticle", ui, typeof(Image)).GetComponent<Image>(),
                "m_cursorGrab", new Sprite { name = "Grab" }, "m_cursorNone", new Sprite { name = "None" }, "m_cursorAttack", new Sprite { name = "Attack" },
                "m_screenEffectPrefab", prefab,
                "m_screenEffectRoot", Ui("Effects", ui).transform);
            // The player starts with one knife. Hands and knives share HandMask. Gravity is -1 on
            // y while gripping or moving and -10 while falling.
            Set(controller,
                "playerBody", body.GetComponent<Rigidbody>(), "playerCamera", cam.GetComponent<Camera>(), "m_manager", manager,
                "m_knivesAvailable", 1,
                "m_handMask", HandMask, "m_knifeMask", HandMask, "m_fxMask", FxMask, "m_doorMask", DoorMask,
                "m_lHand", MakeHand("LHand", manager), "m_rHand", MakeHand("RHand", manager),
                "m_lookSpeedMin", 1f, "m_lookSpeedMax", 5f, "m_lookClamp", 80f,
                "m_gravityGrabbed", new Vector3(0, -1, 0), "m_gravity", new Vector3(0, -1, 0), "m_gravityFall", new Vector3(0, -10, 0),
                "m_yankHeight", 1f, "m_moveSpeed", 40f, "m_moveSpeedUnderwater", 20f, "m_handCooldown", 0.1f, "m_kniveCooldown", 0.5f);

            // The pause screen's options get the reticle slider only, because full is false below.
            GameObject pause = Ui("Pause", ui);
            GameObject pauseOptions = Ui("PauseOptions", pause.transform);
            PauseScreen screen = Add<PauseScreen>(pause, "m_baseOptions", Ui("PauseBase", pause.transform), "m_options", pauseOptions, "m_playerController", controller);
            OptionsPanel(pauseOptions.transform, "m_pauseMenu", screen, false);

            // A sound that rides on the camera, from where the camera starts.
            Add<EnviroSounder>(Obj("Whispers", null, new Vector3(0, 1.5f, 0)), "m_listener", cam.transform, "m_event", "Amb_Whisper", "m_dist", 0f, "m_minTime", 6f, "m_maxTime", 12f);

            // A debug tool left active removes itself and its child on load.
            Obj("DebugToolChild", Obj("DebugTool", null, Vector3.zero, typeof(GameTool)).transform, Vector3.zero);
            // This one is kept inactive, so that it stays for its context menu.
            GameObject tool = Obj("GameTool", null, Vector3.zero);
            // The object is deactivated before GameTool is added, so the component is added to an
            // inactive object and Unity does not call its Awake while it stays inactive.
            tool.SetActive(false);
            Add<GameTool>(tool, "m_areaToTeleport", 1);
        }

        /// <summary>
        /// Each hand is a kinematic 0.1-radius trigger on the Player layer, so the self-collision
        /// rule set in Start also covers hand against body. It starts at the body's height and is
        /// not parented to it.
        /// </summary>
        static Hand MakeHand(string name, PlayerManager manager)
        {
            GameObject hand = Obj(name, null, new Vector3(0, 1, 0), typeof(Animator), typeof(Rigidbody), typeof(SphereCollider));
            hand.layer = Player;
            hand.GetComponent<Rigidbody>().isKinematic = true;
            hand.GetComponent<SphereCollider>().radius = 0.1f;
            hand.GetComponent<SphereCollider>().isTrigger = true;
            return Add<Hand>(hand, "m_animator", hand.GetComponent<Animator>(), "manager", manager, "handModel", Obj("Model", hand.transform, Vector3.zero).transform);
        }

        /// <summary>
        /// The door object is a trigger on the Door layer tagged Interactable, found through
        /// DoorMask. Its child block is a solid 0.2-thick box on layer 0 that is the door's
        /// physical barrier.
        /// </summary>
        static Door MakeDoor(string name, Vector3 position, float width, bool open, bool locked)
        {
            GameObject door = Box(name, null, position, new Vector3(width, 2, 0.5f), DoorLayer, true, "Interactable").gameObject;
            Mesh(door);
            door.AddComponent<NavMeshObstacle>();
            return Add<Door>(door,
                "doorTransparent", new Material { name = "DoorTransparent" }, "doorOpaque", new Material { name = "DoorOpaque" },
                "m_closeDist", 3f, "m_closeStartDist", 1.5f, "m_locked", locked, "open", open, "m_speed", 0.1f, "m_frames", Frames(9),
                "m_blockCollider", Box(name + "Block", door.transform, Vector3.zero, new Vector3(width, 2, 0.2f)));
        }

        /// <summary>
        /// Section 0, the ground floor: a wall with a ledge to climb, and what the first steps
        /// meet.
        /// </summary>
        static void Section0()
        {
            // The floor's top is at y 0. The wall spans z 2 to 4 and rises to y 1.2, which is the
            // ledge the player climbs.
            Box("Floor", null, new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20));
            Box("Wall", null, new Vector3(0, 0.6f, 3), new Vector3(20, 1.2f, 2));
            // The Goo spans z 1.9 to 2.0, flush with the wall's near face, and is tagged Soft.
            Box("Goo", null, new Vector3(-4, 0.6f, 1.95f), new Vector3(2, 0.8f, 0.1f), tag: "Soft");
            // The trigger spans z -1.5 to 0.8 and y 0 to 2, so the player's start point (0,1,0)
            // lies inside it.
            Add<TutorialTrigger>(Box("Tutorial", null, new Vector3(0, 1, -0.35f), new Vector3(3, 2, 2.3f), IgnoreRaycast, true).gameObject, "text", "Hold LHand and RHand to grip the ledge");
            Add<EffectTrigger>(Box("CaveIn", null, new Vector3(6, 1, -5), new Vector3(3, 2, 3), IgnoreRaycast, true).gameObject,
                "effectEnter", new[] { Dat(new Color(0, 0, 0, 0.3f), 0, 0.5f, 0, eFxProfile.CAVEIN) },
                "effectExit", new[] { Dat(new Color(0, 0, 0, 0.1f), 1, 0, 0, eFxProfile.NULL, eFxProfile.CAVEIN) });
            // The pool is a trigger on the Water layer tagged Water, spanning y -0.1 to 1.1.
            Box("Pool", null, new Vector3(-6, 0.5f, -5), new Vector3(3, 1.2f, 3), Water, true, "Water");
            // The knife is an FX trigger, matched by FxMask but not HandMask, sitting just in
            // front of the wall. Its sheath point is 0.2 lower.
            GameObject knife = Box("Knife", null, new Vector3(-0.25f, 0.8f, 1.4f), new Vector3(0.4f, 0.4f, 0.4f), FX, true).gameObject;
            Mesh(knife);
            Add<KnifeSpawn>(knife, "m_reSpawnDistance", 2.5f, "m_knivesRequired", 1, "m_postSpawn", Obj("KnifeSheath", null, new Vector3(-0.25f, 0.6f, 1.4f)).transform);
            // The left door is closed and locked, and the right door is open and unlocked.
            MakeDoor("LockedDoor", new Vector3(-8, 1, -2), 2, false, true);
            MakeDoor("OpenDoor", new Vector3(8, 1, -2), 2, true, false);
            for (int i = 0; i < 2; i++)
            {
                // The two rocks land at x -3 and x 3.
                GameObject rock = Obj("Rock" + i, null, new Vector3(-3 + 6 * i, 0.2f, -3));
                Mesh(rock);
                Add<RockRandomizer>(rock, "m_frames", Frames(4));
            }
            GameObject bug = Obj("Bug", null, new Vector3(-2, 0.05f, -5));
            Mesh(bug);
            Add<BugAnimator>(bug, "m_speed", 0.1f, "m_frames", Frames(4));
            // The bug starts at z -5 and has two waypoints at z -7.
            Add<BugMover>(bug, "waypoints", new[] { new Vector3(-2, 0.05f, -7), new Vector3(-4, 0.05f, -7) }, "m_triggerDistance", 3f, "m_moveSpeed", 2f);
            // The drip sounds take their listener point from a separate DripCenter object rather
            // than the camera.
            Add<EnviroSounder>(Obj("Drips", null, Vector3.zero), "m_listener", Obj("DripCenter", null, new Vector3(0, 2, -4)).transform, "m_event", "Amb_Drip", "m_dist", 3f, "m_minTime", 4f, "m_maxTime", 8f);
            Fingers();
            // The load trigger spans z 1.6 to 3.2 and y 1.0 to 2.2, covering the wall's top near
            // edge where a climb ends.
            Add<LoadTrigger>(Box("ToSection1", null, new Vector3(0, 1.6f, 2.4f), new Vector3(20, 1.2f, 1.6f), IgnoreRaycast, true).gameObject, "subLevelIndex", 1);
        }

        /// <summary>
        /// Section 1, on top of the wall: the ending straight ahead, the creature behind a closed
        /// door, and the scares to the sides.
        /// </summary>
        static void Section1()
        {
            // The plateau spans y -1 to 1.2 and z 2 to 30. Its top matches Section0's wall top at
            // 1.2.
            Box("Plateau", null, new Vector3(0, 0.1f, 16), new Vector3(20, 2.2f, 28));
            Box("Pit", null, new Vector3(0, -0.5f, 0), new Vector3(20, 1, 4));
            // The ending faces the way the player comes, along -z.
            GameObject ending = Obj("Ending", null, new Vector3(0, 1.2f, 6), typeof(Animator));
            ending.transform.rotation = Quaternion.Euler(0, 180, 0);
            Box("EndingBody", ending.transform, new Vector3(0, 1, 0.5f), new Vector3(2, 2, 1));
            // FXEnding gets pitch limits of ±30 and yaw limits of ±40.
            Add<FXEnding>(ending, "m_OpenDistance", 3f, "m_fxDistance", 1.5f, "minimumX", -30f, "maximumX", 30f, "minimumY", -40f, "maximumY", 40f,
                "m_effect", Dat(new Color(1, 1, 1, 0.2f), 0, 0, 0, eFxProfile.ENDING), "m_eye", Obj("Eye", ending.transform, new Vector3(0, 1.5f, 1.1f)).transform);

            // The 20-wide door spans the whole plateau. Its trigger box runs from y 1.2 to 3.2,
            // starting on the plateau top at z 12.
            Door door = MakeDoor("CreatureDoor", new Vector3(0, 2.2f, 12), 20, false, false);
            GameObject scare = Obj("Scare", null, new Vector3(-6, 1.5f, 9), typeof(Animator));
            // The scare's Play clip shakes the camera with 0.3 at half a second and calls OpenDoor
            // with 0 at one second. Index 0 of DoorAnimUtil's door list is the creature door.
            scare.GetComponent<Animator>().AddEvent("Play", 0.5f, "ShakeCamera", 0.3f);
            scare.GetComponent<Animator>().AddEvent("Play", 1f, "OpenDoor", 0);
            Add<FXAnim>(scare, "m_deleteList", new[] { Obj("ScareProp", scare.transform, Vector3.zero) }, "m_distance", 2f, "m_effect", Dat(new Color(0, 0, 0, 0.5f), 1, 0, 1));
            Add<DoorAnimUtil>(scare, "m_doors", new[] { door });
            Add<FXEncounter>(Obj("Encounter", null, new Vector3(6, 1.5f, 9)), "m_root", Obj("EncounterFace", null, new Vector3(6, 2, 10)),
                "m_time", 2f, "m_distance", 2f, "m_event", "Encounter", "m_effect", Dat(Color.white, 1));

            GameObject web = Obj("Web", null, new Vector3(-4, 1.8f, 4));
            Mesh(web);
            Add<FXWeb>(web, "m_breakEffect", Dat(Color.white, 2, 0, 0, eFxProfile.WEB, eFxProfile.WEB), "m_breakEvent", "Web_Break", "m_breakDistance", 1f, "m_breakSpeed", 0.5f);
            // The cut web is a solid box on the FX layer, reached through FxMask. Its
            // NavMeshObstacle places it in the agent's path.
            GameObject cut = Box("WebCut", null, new Vector3(4, 2.2f, 4), new Vector3(2, 2, 0.2f), FX).gameObject;
            Mesh(cut);
            cut.AddComponent<NavMeshObstacle>();
            Add<FXWebCut>(cut, "m_breakEffect", Dat(Color.white, 1, 0, 0, eFxProfile.WEB, eFxProfile.WEB), "m_breakEvent", "Web_Cut", "m_breakSpeed", 0.5f);

            GameObject passage = Obj("Passage", null, new Vector3(-8, 1.2f, 6));
            Box("PassageWall", passage.transform, new Vector3(0, 1, 1), new Vector3(2, 2, 0.2f));
            // The gate's layers are given by name as strings, unlike the integer layer constants
            // used elsewhere.
            Add<FXOneWay>(Obj("PassageGate", passage.transform, Vector3.zero), "m_fromlayer", "Default", "m_tolayer", "NoGrab", "m_distance", 1.5f);
            Add<DeathCollider>(Obj("Spikes", null, new Vector3(8, 1.2f, 6)), "m_distance", 1f);
            // This pool spans y 1 to 2, sitting on the plateau top.
            Box("Pool", null, new Vector3(-6, 1.5f, 18), new Vector3(3, 1, 3), Water, true, "Water");

            Creature();
            // The outro trigger spans z 28.25 to 29.75, just short of the plateau's far end at z
            // 30.
            Add<LoadTrigger>(Box("ToOutro", null, new Vector3(0, 2.2f, 29), new Vector3(20, 2, 1.5f), IgnoreRaycast, true).gameObject, "outro", true);
        }

        /// <summary>
        /// Two fingers are built 0.3 apart in x. Stubs, fingers and targets are local to
        /// FingerRoot. The world targets are unparented, at x -7 and -6.7 and z 0.1.
        /// </summary>
        static void Fingers()
        {
            GameObject hand = Obj("Fingers", null, new Vector3(-7, 1.5f, -0.5f));
            Transform root = Obj("FingerRoot", hand.transform, Vector3.zero).transform;
            Transform[] stubs = new Transform[2], fingers = new Transform[2], targets = new Transform[2], world = new Transform[2];
            LimbIK[] iks = new LimbIK[2];
            for (int i = 0; i < 2; i++)
            {
                stubs[i] = Obj("Stub" + i, root, new Vector3(i * 0.3f, 0, 0)).transform;
                fingers[i] = Obj("Finger" + i, root, new Vector3(i * 0.3f, 0.3f, 0.2f)).transform;
                targets[i] = Obj("Target" + i, root, new Vector3(i * 0.3f, 0.5f, 0.4f)).transform;
                world[i] = Obj("WorldTarget" + i, null, new Vector3(-7 + i * 0.3f, 1.2f, 0.1f)).transform;
                iks[i] = Obj("FingerIK" + i, root, Vector3.zero, typeof(LimbIK)).GetComponent<LimbIK>();
            }
            Add<HandStepperManager>(hand, "m_root", root, "m_stubFingers", stubs, "m_fingers", fingers, "m_fingerTargets", targets, "m_fingerWorldTargets", world, "m_fingerIk", iks);
        }

        /// <summary>
        /// The creature: Root stays put, the agent walks and the body follows it 0.209 below, where
        /// EnemyAI keeps it; the legs start under the body with their home and caster anchors.
        /// </summary>
        static void Creature()
        {
            GameObject creature = Obj("Creature", null, new Vector3(5, 1.5f, 20));
            Transform root = Obj("Root", creature.transform, Vector3.zero).transform;
            GameObject body = Obj("Body", root, new Vector3(0, -0.209f, 0), typeof(Animator), typeof(BoxCollider));
            // The body is on the NoGrab layer, which is in HandMask.
            body.layer = NoGrab;
            body.GetComponent<BoxCollider>().size = new Vector3(0.8f, 0.5f, 0.8f);
            NavMeshAgent agent = Obj("Agent", root, Vector3.zero, typeof(NavMeshAgent)).GetComponent<NavMeshAgent>();
            // The arm rides on the body, behind its middle; its caster looks ahead and down to the
            // ground, so that a new hold lies a little beyond the step length and the caster nears
            // it as the body walks or turns (the body faces its way within a quarter second).
            GameObject arm = Obj("Arm", body.transform, new Vector3(0, 0.4f, -0.6f), typeof(LimbIK));
            GameObject caster = Obj("ArmCaster", arm.transform, new Vector3(0, -0.24f, 0.3f));
            // A positive x rotation tips the caster's forward vector downward. At the start
            // positions the caster is at y 1.451 and z -0.3 from the body. A 22.6° ray falls 0.251
            // to the plateau at 1.2 over about 0.251 / 0.416 ≈ 0.6, so it meets the ground about
            // 0.3 ahead of the body.
            caster.transform.localRotation = Quaternion.Euler(22.6f, 0, 0);
            Add<IKArm>(arm, "m_limbIk", arm.GetComponent<LimbIK>(), "m_castMask", 1, "m_body", body.transform, "m_caster", caster.transform,
                "m_StepLengthOffset", 0.5f, "m_Speed", 2f, "m_HandOffset", 0.05f);
            for (int i = 0; i < 4; i++)
            {
                // The index picks the corner: even i gives x -0.5, i < 2 gives z 0.5. So i = 3
                // gives (0.5, 0, -0.5).
                Vector3 corner = new Vector3(i % 2 == 0 ? -0.5f : 0.5f, 0, i < 2 ? 0.5f : -0.5f);
                // Each leg and its home start 0.1 below the body at its corner, and its caster
                // starts 0.5 above. Only leg 0 is set to make sound.
                Add<LegStepper_Full>(Obj("Leg" + i, body.transform, corner + new Vector3(0, -0.1f, 0)),
                    "makeSound", i == 0, "homeTransform", Obj("Home" + i, body.transform, corner + new Vector3(0, -0.1f, 0)).transform,
                    "casterTransform", Obj("Caster" + i, body.transform, corner + new Vector3(0, 0.5f, 0)).transform,
                    "m_agent", agent, "armLength", 1.5f, "stepHeight", 0.3f, "wantStepAtDistance", 0.5f, "moveDuration", 1f, "groundRaycastMask", 1);
            }
            // The four flee points are the corners x ±5 by z 16 and 26 around the start. The
            // creature's world mask is 17, covering layer 0 and Water.
            Add<EnemyAI>(creature, "m_root", root, "m_body", body.transform, "m_agent", agent, "m_animator", body.GetComponent<Animator>(),
                "m_chaseDat", Dat(new Color(1, 0, 0, 0.2f), 3, 0, 0.3f), "m_worldMask", WorldMask,
                "m_fleePos", new[] { new Vector3(5, 1.5f, 26), new Vector3(-5, 1.5f, 26), new Vector3(5, 1.5f, 16), new Vector3(-5, 1.5f, 16) },
                "m_superAgroDist", 3f, "m_agroSpeed", 1.5f, "m_agroSuperSpeed", 3f, "m_attackDist", 1f, "m_hitDist", 10f, "m_rotSpeed", 720f);
        }
    }
}
