/*
 * Checks the player's rules by what the game exposes: posted audio events, values read from the
 * player controller, UI sizes and alphas, camera transforms and loaded scenes. Each test starts
 * from Play.Game or Play.Section1, which reset the engine and seed Random. It then moves the
 * player with Place, Hold or raw Input calls and runs a fixed number of frames before asserting. A
 * button pressed with Input.Press stays down until Hold or Input.Release lets it go, so later
 * steps inherit earlier presses. GameTest's Dispose also fails any test during which the game's
 * scripts threw.
 */
using System.Linq;
using GarnoLia.ThoseWhoCrawl;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of climbing, knives, health, trigger volumes and screen effects.
    /// </summary>
    public class PlayerTests : GameTest
    {
        /// <summary>
        /// Both properties read through AppManager on every access, so they follow whichever player
        /// the current run holds.
        /// </summary>
        static Transform Camera { get { return AppManager.Instance.GetPlayer().GetController().playerCamera.transform; } }
        static Vector3 Body { get { return AppManager.Instance.GetPlayer().GetPlayerBody().position; } }

        [Fact]
        public void LookTurnsByTheLookSpeedOptionWithThePitchClamped()
        {
            Play.Game();
            Input.SetAxis("LookX", 1);
            Engine.Frames(10);
            Input.SetAxis("LookX", 0);
            // The expected yaw is 10 frames times Lerp(1, 5, 0.3) = 1 + 4 * 0.3 = 2.2, so 22
            // degrees.
            Assert.Equal(10 * Mathf.Lerp(1, 5, 0.3f), Camera.eulerAngles.y, 2);
            Input.SetAxis("LookY", -1);
            Engine.Frames(100);
            // A hundred frames of full downward look would pass 80 degrees, so reading exactly 80
            // shows the pitch is clamped there.
            Assert.Equal(80, Camera.eulerAngles.x, 2);

            Input.SetAxis("LookY", 0);
            Play.Place(Body, new Vector3(0, 0.2f, 1));
            Engine.Frame();
            // Placing the player resets the pitch from the look direction: atan(0.2 / 1) is about
            // 11.31 degrees upward, which eulerAngles reports as 360 - 11.31.
            Assert.Equal(360 - 11.31f, Camera.eulerAngles.x, 1);
        }

        [Fact]
        public void GrabsRefuseNoGrabLayersAndInteractablesAndWaitForTheCooldown()
        {
            Play.Game();
            Transform wall = Play.Get<BoxCollider>("Wall").transform;
            // Each no-grab layer gets a full grab attempt. The single check after the interactable
            // attempt covers all three refusals.
            foreach (string layer in new[] { "NoGrab", "NoGrabNoKnife" })
            {
                wall.gameObject.layer = LayerMask.NameToLayer(layer);
                Play.Hold("LHand", 10);
            }
            wall.gameObject.layer = 0;
            wall.tag = "Interactable";
            Play.Hold("LHand", 10);
            Assert.False(Play.Posted("GrabRock"));
            wall.tag = "Untagged";
            Input.Press("LHand");
            // The fresh press must not grab within 5 frames but must by 7, so the grab waits out a
            // delay after the earlier releases.
            Engine.Frames(5);
            Assert.False(Play.Posted("GrabRock"));
            Engine.Frames(2);
            Assert.True(Play.Posted("GrabRock", "LHand"));
        }

        [Fact]
        public void FlatGroundIsGrabbedAtOnceAndAHandUnderWaterSplashes()
        {
            Play.Game();
            Play.Place(new Vector3(-6, 0.3f, -2.2f), new Vector3(0, -0.8f, -1.8f));
            Engine.Frame();
            Play.Hold("LHand", 10);
            // The hand ends at height 0 on the first grab, with no reach or climb in between,
            // which is what "at once" means here.
            Assert.Equal(0, Play.Get<Hand>("LHand").transform.position.y, 3);
            Assert.True(Play.Posted("GrabRock", "LHand") && Play.Posted("Splash", "LHand"));
            Play.Hold("LHand", 10);
            // The second grab also splashes. The count takes every object, so exactly one splash
            // per grab.
            Assert.Equal(2, Play.Count("Splash"));
        }

        [Fact]
        public void LookingDownWithBothHandsYanksTheBodyAboveTheLedge()
        {
            Play.Game();
            Input.Press("LHand");
            Input.Press("RHand");
            Engine.Frames(50);
            // Hanging with both hands alone must keep the body below 1.2. Only the downward look
            // afterwards lifts it above 1.5.
            Assert.True(Body.y < 1.2f);
            Input.SetAxis("LookY", -1);
            Engine.Frames(25);
            Input.SetAxis("LookY", 0);
            Engine.Frames(50);
            Assert.True(Body.y > 1.5f, Body.ToString());
        }

        [Fact]
        public void OnlyAFreeFallOfMoreThanAFractionOfASecondHurtsOnLanding()
        {
            Play.Game();
            Play.Place(new Vector3(0, 2, -5), Vector3.forward);
            Engine.Frames(50);
            // A 2 unit drop over 50 frames, and the first 30 frames of a 10 unit drop, must both
            // land or fall without the fall damage event.
            Assert.False(Play.Posted("Damage_Fall"));
            Play.Place(new Vector3(0, 10, -5), Vector3.forward);
            Engine.Frames(30);
            Assert.False(Play.Posted("Damage_Fall"));
            Engine.Frames(200);
            Assert.True(Play.Posted("Damage_Fall", "Player"));
            Assert.True(Vector3.Distance(new Vector3(0, 1, 0), Body) < 0.8f);
        }

        [Fact]
        public void HardStabsWearTheKnifeAndEveryKnifeInUseStopsAStab()
        {
            PlayerManager player = Play.Game();
            PlayerController controller = player.GetController();
            Play.Place(new Vector3(3, 0.3f, 1), Vector3.forward);
            Transform wall = Play.Get<BoxCollider>("Wall").transform;
            wall.gameObject.layer = LayerMask.NameToLayer("NoGrabNoKnife");
            Input.Press("Knife");
            Play.Hold("RHand", 30);
            // Against a NoGrabNoKnife wall the stab is refused outright, so no sound is posted and
            // durability stays at 1.
            Assert.Equal((false, 1f), (Play.Posted("StabHard"), controller.GetKniveDurability()));
            wall.gameObject.layer = 0;
            Input.Press("RHand");
            Engine.Frames(30);
            Assert.True(Play.Posted("StabHard", "RHand"));
            // One hard stab costs 0.1 durability. The knife bar below scales its 750 width by the
            // same 0.9, giving 675.
            Assert.Equal(0.9f, controller.GetKniveDurability(), 4);
            Assert.Equal(0, controller.GetKnivesInUse());
            Assert.Equal(750 * 0.9f, ((RectTransform)Play.Get<Transform>("KnifeBar")).sizeDelta.x, 2);
            Input.Release("RHand");
            Engine.Frame();

            Play.Place(new Vector3(-3.6f, 0.3f, 1), Vector3.forward);
            Input.Press("RHand");
            Engine.Frames(30);
            // At this spot the stab leaves a knife in use. The left hand's stab is then refused
            // while it is held, and only the first sub bar shows.
            Assert.Equal(1, controller.GetKnivesInUse());
            Input.Press("LHand");
            Engine.Frames(60);
            Assert.False(Play.Posted("Knife", "LHand"));
            Assert.Equal(new[] { true, false, false }, new[] { "SubBar0", "SubBar1", "SubBar2" }.Select(b => Play.Get<Image>(b).gameObject.activeSelf));
        }

        [Fact]
        public void StabbingTheCreatureTwiceUsesUpAKnife()
        {
            PlayerManager player = Play.Section1();
            player.GetController().AddKnife();
            player.SetReticleOffset(1);
            // A creature that does not think stands still to be stabbed.
            Engine.Set(Play.Get<EnemyAI>(), "m_preformAI", false);
            Transform body = Play.Get<EnemyAI>().m_body;
            Input.Press("Knife");
            for (int i = 0; i < 2; i++)
            {
                // The stab point is recomputed each pass from the creature's current position, 1.5
                // behind and 0.3 above it, aiming 0.5 below its body.
                Vector3 at = body.position + new Vector3(0, 0.3f, -1.5f);
                Play.Place(at, body.position - at - new Vector3(0, 0.5f, 0));
                Play.Hold("LHand", 30);
            }
            Assert.Equal(2, Play.Count("Enemy_Knifed"));
            // After two stabs one knife is left, and it reads full durability, so the stabbed
            // knife was used up rather than worn.
            Assert.Equal((1, 1f), (player.GetController().GetKnivesAvailable(), player.GetController().GetKniveDurability()));
        }

        [Fact]
        public void HealthComesBackInFullOnlyFiveSecondsAfterTheLastHit()
        {
            PlayerManager player = Play.Game();
            Play.Place(new Vector3(3, 0.3f, -4), Vector3.forward);
            player.RemoveHP(0.6f, DamageType.GENERIC);
            Engine.Frames(200);
            // A zero-damage hit at frame 200 must restart the wait. Without it, the 300 frames
            // would be enough to refill health, and the second 0.6 hit would not bring the respawn
            // at (0, 1, 0).
            player.RemoveHP(0, DamageType.GENERIC);
            Engine.Frames(100);
            Assert.True(player.RemoveHP(0.6f, DamageType.GENERIC));
            Assert.Equal(new Vector3(0, 1, 0), Body);
        }

        [Fact]
        public void DrowningTicksOxygenThenHealthAndLeavingTheWaterRestoresBreath()
        {
            PlayerManager player = Play.Game();
            Play.Place(new Vector3(-6, 0.3f, -5), Vector3.forward);
            Engine.Frame();
            Assert.True(player.GetUnderWater());
            Assert.True(Play.Posted("EnterWater", "Player"));
            // The frame counts are written as 50 times a number. Drown damage must not come within
            // 42 of those units and must come within 44.
            Engine.Frames(50 * 42);
            Assert.False(Play.Posted("Damage_Drown"));
            Engine.Frames(50 * 2);
            Assert.True(Play.Posted("Damage_Drown", "Player"));
            Assert.True(Play.Get<Image>("Fade").color.a > 0.2f);
            Play.Place(new Vector3(-6, 0.3f, -1), Vector3.forward);
            Engine.Frame();
            // Moving the body a few units toward positive z takes it out of the water. The fade
            // then has 200 frames to drop back under 0.2.
            Assert.True(Play.Posted("ExitWater") && !player.GetUnderWater());
            Engine.Frames(50 * 4);
            Assert.True(Play.Get<Image>("Fade").color.a < 0.2f);
        }

        [Fact]
        public void AFallBelowTheKillPlaneDiesOnceAndRespawnsAtTheCheckpoint()
        {
            Play.Section1();
            // The count is taken after Section1 has loaded, so only the end music posted by this
            // fall's respawn is measured.
            int resets = Play.Count("MH_Mus_End");
            Play.Place(new Vector3(12, 1.5f, 8), Vector3.forward);
            Engine.Frames(400);
            // Exactly one fall damage over 400 frames shows the kill plane kills once, and the
            // body ends at checkpoint 1's point.
            Assert.Equal(1, Play.Count("Damage_Fall"));
            Assert.Equal(resets + 1, Play.Count("MH_Mus_End"));
            Assert.True(Vector3.Distance(new Vector3(0, 1.5f, 3.5f), Body) < 0.1f);
        }

        [Fact]
        public void ARunningShakeIsNotRestartedAndTheLampFollowsTheCamera()
        {
            PlayerManager player = Play.Game();
            player.ShakeCamera(1, 1);
            Engine.Frames(10);
            // The second, shorter shake is ignored while the first runs. If it replaced the first,
            // the camera would be back at rest before frame 30.
            player.ShakeCamera(1, 0.1f);
            Engine.Frames(20);
            Assert.NotEqual(new Vector3(0, 0.5f, 0), Camera.localPosition);
            Engine.Frames(25);
            Assert.Equal(new Vector3(0, 0.5f, 0), Camera.localPosition);
            Assert.Equal(Camera.position, Play.Get<Animator>("Lamp").transform.position);
            player.SetLampFlicker(true);
            // The lamp flicker flag is read with no frame run, so setting it reaches the Animator
            // at once.
            Assert.True(Play.Get<Animator>("Lamp").GetBool("Looking"));
        }

        [Fact]
        public void TutorialTextFadesInWhileInsideItsVolumeAndOutAfter()
        {
            Play.Game();
            TextMeshProUGUI text = Play.Get<TextMeshProUGUI>("Tutorial");
            Engine.Frames(100);
            Assert.Equal(("Hold LHand and RHand to grip the ledge", 1f), (text.text, text.alpha));
            Play.Place(new Vector3(0, 0.3f, -5), Vector3.forward);
            Engine.Frames(50);
            // Alpha 0.5 fifty frames after leaving the volume is a partial fade, so the text eases
            // out rather than vanishing.
            Assert.Equal(0.5f, text.alpha, 2);
        }

        [Fact]
        public void LoadVolumesSaveAndStreamOrLoadTheOutro()
        {
            Play.Game();
            Play.Place(new Vector3(5, 1.5f, 2.4f), Vector3.forward);
            Engine.Frames(2);
            // Entering this load volume both saves checkpoint 1 and leaves exactly scenes 3 and 5
            // loaded. The later volume replaces them with scene 1 alone.
            Assert.Equal(1, PlayerPrefs.GetInt("CHECKPOINT"));
            Assert.Equal(new[] { 3, 5 }, Engine.LoadedScenes);
            Play.Place(new Vector3(0, 2, 29), Vector3.forward);
            Engine.Frames(2);
            Assert.Equal(new[] { 1 }, Engine.LoadedScenes);
            Assert.True(AppManager.Instance.IsOutro());
        }

        [Fact]
        public void EndlessEffectsStayUntilRemovedAndRemovingADatEndsEachInstance()
        {
            PlayerManager player = Play.Game();
            ScreenEffectDat dat = ScriptableObject.CreateInstance<ScreenEffectDat>();
            dat.screenMaterial = new Material();
            dat.screenFX = eFxProfile.ENDING;
            dat.cameraShake = 1;
            player.AddScreenEffect(dat);
            // The same asset is added twice, so two separate instances appear under Effects.
            player.AddScreenEffect(dat);
            Engine.Frames(110);
            Transform effects = Play.Get<Transform>("Effects");
            Assert.Equal(2, effects.Cast<Transform>().Count());
            // After 110 frames the shake from cameraShake 1 has settled, while the endless effect
            // itself stays and keeps the Ending volume at full weight.
            Assert.Equal(new Vector3(0, 0.5f, 0), Camera.localPosition);
            Assert.Equal(1f, Play.Get<Volume>("Ending").weight);
            // A single removal by asset is expected to clear both instances within one frame.
            player.RemoveScreenEffect(dat);
            Engine.Frame();
            Assert.Empty(effects.Cast<Transform>());
        }
    }
}
