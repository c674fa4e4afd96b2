/*
 * Checks edge cases of the level objects with the same Play and Engine helpers. Engine.Set writes
 * private fields such as m_oneUse, m_agroSpeed, m_damage and m_doRespawn to reach branches the
 * scenes do not hit on their own. Play.Count compares event totals taken before and after an
 * action. Some tests loop over variants, such as two reset timings or two look directions. Each
 * pass ends by returning the scene to a state the next pass can start from.
 */
using System.Linq;
using GarnoLia.ThoseWhoCrawl;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of doors, the creature, knife pickups, scares, webs, small creatures, arms and
    /// fingers.
    /// </summary>
    public class LevelTests : GameTest
    {
        [Fact]
        public void LockedDoorHoldsWithoutKnivesAndResetRestoresIt()
        {
            PlayerManager player = Play.Game();
            Door door = Play.Get<Door>("LockedDoor");
            player.GetController().RemoveAllKnives();
            // Without knives, Open leaves the door shut on frame 8. Each loop pass then uses
            // Open(true) and resets, and in both cases the door ends closed on frame 8 with its
            // block collider and NavMeshObstacle enabled.
            door.Open();
            Engine.Frame();
            Assert.False(door.open);
            Assert.Equal(8, Play.Frame(door.GetComponent<Renderer>(), 9));
            // Reset once the door is fully open, and once while it is still opening.
            foreach (int opening in new[] { 25, 2 })
            {
                door.Open(true);
                Engine.Frames(opening);
                door.Reset();
                Engine.Frames(25);
                Assert.False(door.open);
                Assert.Equal(8, Play.Frame(door.GetComponent<Renderer>(), 9));
                Assert.True(Play.Get<BoxCollider>("LockedDoorBlock").enabled && door.GetComponent<NavMeshObstacle>().enabled);
            }
        }

        [Fact]
        public void OpenDoorClosesBehindThePlayerUnlessItIsOneUse()
        {
            Play.Game();
            Door door = Play.Get<Door>("OpenDoor");
            Renderer renderer = door.GetComponent<Renderer>();
            // Walking up to (8, 0.3, -5) opens the door. Passing through from z -2.5 to 2 closes
            // it behind the player with the opaque material and its block on, settling on frame 4
            // of 9.
            Play.Place(new Vector3(8, 0.3f, -5), Vector3.forward);
            Engine.Frames(5);
            Assert.True(door.open);
            Play.Place(new Vector3(8, 0.3f, -2.5f), Vector3.forward);
            Engine.Frames(2);
            Play.Place(new Vector3(8, 0.3f, 2), Vector3.forward);
            Engine.Frames(2);
            Assert.False(door.open);
            Assert.Equal(("DoorOpaque", true), (renderer.material.name, Play.Get<BoxCollider>("OpenDoorBlock").enabled));
            Engine.Frames(20);
            Assert.Equal(4, Play.Frame(renderer, 9));

            // With m_oneUse set, the door's own BoxCollider is off once open. It stays open after
            // the same pass in reverse, and Close returns false.
            Engine.Set(door, "m_oneUse", true);
            door.Open();
            Engine.Frames(25);
            Assert.False(door.GetComponent<BoxCollider>().enabled);
            Play.Place(new Vector3(8, 0.3f, -2.5f), Vector3.forward);
            Engine.Frames(2);
            Play.Place(new Vector3(8, 0.3f, -6), Vector3.forward);
            Engine.Frames(2);
            Assert.True(door.open);
            Assert.False(door.Close());
        }

        [Fact]
        public void KnifePressClosesAnOpenDoorAndOpensItAgain()
        {
            Play.Game();
            Door door = Play.Get<Door>("OpenDoor");
            Play.Place(new Vector3(8, 0.3f, -4), Vector3.forward);
            Engine.Frame();
            // Near the open door, each one-frame knife press toggles it. The two toggles leave two
            // Web events posted from OpenDoor.
            Play.Hold("Knife", 1);
            Assert.False(door.open);
            Engine.Frames(20);
            Play.Hold("Knife", 1);
            Assert.True(door.open);
            Assert.Equal(2, Play.Count("Web", "OpenDoor"));
        }

        [Fact]
        public void ClosedDoorHoldsTheCreatureWhichThumpsGivesUpAndGoesThroughOnceItOpens()
        {
            Play.Section1();
            Door door = Play.Get<Door>("CreatureDoor");
            NavMeshAgent agent = Play.Get<NavMeshAgent>();
            Play.Get<DoorAnimUtil>().OpenDoor(0);
            Engine.Frames(25);
            // The creature is put at z 13 and the player at 10.5 with the door open, which starts
            // a chase. Close then returns true and the door holds the creature.
            agent.transform.position = new Vector3(0, 1.5f, 13);
            Play.Place(new Vector3(0, 1.5f, 10.5f), Vector3.forward);
            Engine.Frames(2);
            Assert.True(Play.Posted("Enemy_Chase"));
            Assert.True(door.Close());
            Engine.Frames(500);
            // Over 500 frames the creature thumps 4 or 5 times, then ends the chase. No thumps
            // follow in 200 more frames, and it stays past z 12.25 until the door opens. After
            // that it comes through below z 11.75.
            int thumps = Play.Count("Enemy_ThumpDoor");
            Assert.InRange(thumps, 4, 5);
            Assert.True(Play.Posted("Enemy_Chase_End", "Body"));
            Engine.Frames(200);
            Assert.Equal(thumps, Play.Count("Enemy_ThumpDoor"));
            Assert.True(agent.transform.position.z > 12.25f);
            door.Open();
            Engine.Frames(50);
            Assert.True(agent.transform.position.z < 11.75f);
        }

        [Fact]
        public void CreatureAggroesOnSightFleesWhenHitOrBlockedByWaterAndRespawnsIdle()
        {
            Play.Section1();
            EnemyAI enemy = Play.Get<EnemyAI>();
            NavMeshAgent agent = Play.Get<NavMeshAgent>();
            Engine.Frames(15);
            // The player is placed 4 units in front of the body, facing it. No chase has started
            // after 5 frames, and one has started by 15.
            Play.Place(enemy.m_body.position + enemy.m_body.forward * 4 + new Vector3(0, 0.2f, 0), -enemy.m_body.forward);
            Engine.Frames(5);
            Assert.False(Play.Posted("Enemy_Chase"));
            Engine.Frames(10);
            Assert.True(Play.Posted("Enemy_Chase"));

            agent.transform.position = new Vector3(0, 1.5f, 20);
            Play.Place(new Vector3(0, 1.5f, 17), Vector3.forward);
            Engine.Frames(2);
            // Hit posts Enemy_Knifed and sends the creature to (-5, 1.5, 26). Respawn puts it at
            // (5, 1.5, 20) with Moving false.
            enemy.Hit();
            Assert.True(Play.Posted("Enemy_Knifed", "Body"));
            Assert.Equal(new Vector3(-5, 1.5f, 26), agent.destination);
            enemy.Respawn();
            Assert.Equal(new Vector3(5, 1.5f, 20), agent.transform.position);
            Assert.False(enemy.m_body.GetComponent<Animator>().GetBool("Moving"));

            // A chase at speed 0 stands, and the pool comes between it and the player.
            Engine.Set(enemy, "m_agroSpeed", 0f);
            Engine.Set(enemy, "m_agroSuperSpeed", 0f);
            agent.transform.position = new Vector3(-6, 1.5f, 21.5f);
            Play.Place(new Vector3(-6, 1.5f, 20), Vector3.forward);
            Engine.Frames(2);
            // Within 130 frames exactly one more Enemy_Chase_End is posted, and the new
            // destination is a wander point at z 26.
            Play.Place(new Vector3(-6, 1.5f, 15), Vector3.forward);
            int ends = Play.Count("Enemy_Chase_End", "Body");
            Engine.Frames(130);
            Assert.Equal(ends + 1, Play.Count("Enemy_Chase_End", "Body"));
            Assert.Equal(26, agent.destination.z);
        }

        [Fact]
        public void BiteIsHalvedByTheViewTestAndPushes()
        {
            PlayerManager player = Play.Section1();
            EnemyAI enemy = Play.Get<EnemyAI>();
            // With damage set to 1, a full bite kills, so a reset to the checkpoint (0, 1.8, 3.5)
            // shows whether the bite landed in full.
            Engine.Set(enemy, "m_damage", 1f);
            Vector3 checkpoint = new Vector3(0, 1.8f, 3.5f);
            // Facing away (-z), the bite kills and the player respawns at the checkpoint. Facing
            // the creature (+z), the bite is halved, the player survives and is pushed more than
            // 0.2 back in z over 10 frames.
            foreach (Vector3 look in new[] { -Vector3.forward, Vector3.forward })
            {
                int bites = Play.Count("Enemy_Bite");
                enemy.Respawn();
                Play.Place(enemy.m_body.position + new Vector3(0, 0.2f, -0.8f), look);
                // Frames advance until a new Enemy_Bite is counted, capped at 100 frames.
                for (int i = 0; i < 100 && Play.Count("Enemy_Bite") == bites; i++)
                {
                    Engine.Frame();
                }
                Assert.Equal(look.z < 0, Vector3.Distance(checkpoint, player.GetPlayerBody().position) < 0.1f);
                float z = player.GetPlayerBody().position.z;
                Engine.Frames(10);
                Assert.True(look.z < 0 || player.GetPlayerBody().position.z < z - 0.2f);
                // Each pass ends by moving to (0, 1.5, 8) and waiting 260 frames before the next
                // Respawn.
                Play.Place(new Vector3(0, 1.5f, 8), Vector3.forward);
                Engine.Frames(260);
            }
        }

        [Fact]
        public void LegsStepOnAnArcDriftHomeWithoutGroundAndGoBackUnderTheBody()
        {
            Play.Section1();
            EnemyAI enemy = Play.Get<EnemyAI>();
            LegStepper_Full leg = Play.Get<LegStepper_Full>("Leg0");
            Transform root = enemy.m_body.parent;
            // While the enemy is enabled, the leg sits under the body's parent. Disabling the
            // enemy reparents the leg to the body and keeps that root under the enemy.
            Assert.Same(root, leg.transform.parent);
            int grabs = Play.Count("Enemy_Grab", "Leg0");
            // Nudging the agent 1 in z triggers a step. The loop runs up to 100 frames, until the
            // leg has risen above 1.25 and stopped moving. It must land at 1.2 with one new
            // Enemy_Grab.
            Play.Get<NavMeshAgent>().transform.position += new Vector3(0, 0, 1);
            bool lifted = false;
            for (int i = 0; i < 100 && !(lifted && !leg.Moving); i++)
            {
                Engine.Frame();
                lifted |= leg.Moving && leg.transform.position.y > 1.25f;
            }
            Assert.True(lifted);
            Assert.Equal(1.2f, leg.transform.position.y, 3);
            Assert.Equal(grabs + 1, Play.Count("Enemy_Grab", "Leg0"));

            // Moving the agent to (13, 1.5, 20) leaves the leg without ground. It then drifts at
            // least 0.3 closer to Home0 over 30 frames.
            Play.Get<NavMeshAgent>().transform.position = new Vector3(13, 1.5f, 20);
            Engine.Frame();
            float away = Vector3.Distance(Play.Get<Transform>("Home0").position, leg.transform.position);
            Engine.Frames(30);
            Assert.True(Vector3.Distance(Play.Get<Transform>("Home0").position, leg.transform.position) < away - 0.3f);

            enemy.enabled = false;
            Assert.Same(enemy.m_body, leg.transform.parent);
            Assert.Same(enemy.transform, root.parent);
        }

        [Fact]
        public void KnifePickupChecksOncePerApproachAndReturnsOnlyWhenAsked()
        {
            PlayerManager player = Play.Game();
            KnifeSpawn knife = Play.Get<KnifeSpawn>();
            // After ResetKnife, the pickup stays hidden while the player holds a knife. Emptying
            // the knives alone does not show it; it is checked again only on a new approach.
            knife.ResetKnife();
            player.GetController().AddKnife();
            Engine.Frames(2);
            Assert.False(knife.IsSpawned());
            player.GetController().RemoveAllKnives();
            Engine.Frames(2);
            Assert.False(knife.IsSpawned());
            LeaveAndComeBack();
            Assert.True(knife.IsSpawned());

            // With m_doRespawn set, a taken knife is spawned again on the next approach.
            Engine.Set(knife, "m_doRespawn", true);
            knife.TakeKnife();
            Engine.Frames(15);
            LeaveAndComeBack();
            Assert.True(knife.IsSpawned());
        }

        /// <summary>
        /// Moves the player to z -6 and back to the origin, with two frames at each, which serves
        /// as one new approach to the pickup.
        /// </summary>
        static void LeaveAndComeBack()
        {
            Play.Place(new Vector3(0, 0.3f, -6), Vector3.forward);
            Engine.Frames(2);
            Play.Place(new Vector3(0, 0.3f, 0), Vector3.forward);
            Engine.Frames(2);
        }

        [Fact]
        public void DeathResetsTheLevelAndRespawnsAtTheCheckpoint()
        {
            PlayerManager player = Play.Section1();
            // The scare opens the creature door and puts PassageWall on NoGrab. Stepping to (8,
            // 1.5, 6) returns the player to the checkpoint at once. After 25 frames the door,
            // prop, wall layer and creature position are back to their starting state.
            Play.Place(new Vector3(-6, 1.5f, 8), Vector3.forward);
            Engine.Frames(60);
            Play.Place(new Vector3(-8, 1.5f, 6), Vector3.forward);
            Engine.Frame();
            Assert.True(Play.Get<Door>("CreatureDoor").open);
            Assert.Equal(LayerMask.NameToLayer("NoGrab"), Play.Get<BoxCollider>("PassageWall").gameObject.layer);
            Play.Place(new Vector3(8, 1.5f, 6), Vector3.forward);
            Engine.Frame();
            Assert.Equal(new Vector3(0, 1.8f, 3.5f), player.GetPlayerBody().position, new VectorNear());
            Engine.Frames(25);
            Assert.False(Play.Get<Door>("CreatureDoor").open);
            Assert.True(Play.Get<Transform>("ScareProp").gameObject.activeSelf);
            Assert.Equal(0, Play.Get<BoxCollider>("PassageWall").gameObject.layer);
            Assert.Equal(new Vector3(5, 1.5f, 20), Play.Get<NavMeshAgent>().transform.position, new VectorNear());
        }

        [Fact]
        public void EncounterShowsItsRootThenBothGo()
        {
            Play.Section1();
            // At (6, 1.5, 8) the encounter shows EncounterFace and posts Encounter. Within 100
            // frames both FXEncounter and EncounterFace are gone.
            Play.Place(new Vector3(6, 1.5f, 8), Vector3.forward);
            Engine.Frames(2);
            Assert.True(Play.Get<Transform>("EncounterFace").gameObject.activeSelf);
            Assert.True(Play.Posted("Encounter", "Encounter"));
            Engine.Frames(100);
            Assert.Empty(Engine.Find("FXEncounter"));
            Assert.DoesNotContain(Engine.Find("Transform"), t => t.name == "EncounterFace");
        }

        [Fact]
        public void EndingOpensNearThenAddsItsEffectNearerAndItsEyeFollowsWithinClamps()
        {
            Play.Section1();
            // At z 4.2 the ending volume stays at 0. At 4.8 its weight rises and the Lamp's End
            // flag is set.
            Play.Place(new Vector3(0, 1.5f, 4.2f), Vector3.forward);
            Engine.Frames(20);
            Assert.Equal(0, Play.Get<Volume>("Ending").weight);
            Play.Place(new Vector3(0, 1.5f, 4.8f), Vector3.forward);
            Engine.Frames(20);
            Assert.True(Play.Get<Volume>("Ending").weight > 0);
            Assert.True(Play.Get<Animator>("Lamp").GetBool("End"));
            Transform eye = Play.Get<Transform>("Eye");
            foreach (float x in new[] { 1f, -1f, 4f })
            {
                Play.Place(new Vector3(x, 1.5f, 3.5f), Vector3.forward);
                Engine.Frame();
                // Euler angles come back in 0..360, so readings over 180 are shifted to a signed
                // yaw.
                float yaw = eye.localEulerAngles.y > 180 ? eye.localEulerAngles.y - 360 : eye.localEulerAngles.y;
                // Expected yaw is atan2(-x, 1.4) in degrees, clamped to ±40. For x 1 that is about
                // -35.5, for x -1 about 35.5, and for x 4 it would be -70.7, clamped to -40.
                Assert.Equal(Mathf.Clamp((float)(System.Math.Atan2(-x, 1.4) * 180 / System.Math.PI), -40, 40), yaw, 1);
            }
        }

        [Fact]
        public void WebsBreakOnContactOrOnAKnifeAndFade()
        {
            PlayerManager player = Play.Section1();
            Renderer web = Play.Get<FXWeb>().GetComponent<Renderer>();
            // Touching the web at (-4, 1.5, 3.5) posts Web_Break. After 50 frames its _Break
            // property reads about 0.5.
            Play.Place(new Vector3(-4, 1.5f, 3.5f), Vector3.forward);
            Engine.Frames(2);
            Assert.True(Play.Posted("Web_Break", "Web"));
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            Engine.Frames(50);
            web.GetPropertyBlock(block);
            Assert.Equal(0.5f, block.GetFloat("_Break"), 1);

            // With reticle offset 1, holding Knife and LHand for 30 frames cuts WebCut. This
            // disables its collider and obstacle and leaves knife durability at 0.5.
            player.SetReticleOffset(1);
            Play.Place(new Vector3(4, 1.5f, 2.6f), Vector3.forward);
            Input.Press("Knife");
            Play.Hold("LHand", 30);
            Assert.True(Play.Posted("Web_Cut", "WebCut"));
            Assert.False(Play.Get<FXWebCut>().GetComponent<BoxCollider>().enabled);
            Assert.False(Play.Get<FXWebCut>().GetComponent<NavMeshObstacle>().enabled);
            Assert.Equal(0.5f, player.GetController().GetKniveDurability());
        }

        [Fact]
        public void RocksShowOneOfTheirFrames()
        {
            Play.Game();
            // Each rock's _MainOffset x is 0.25, and its shown frame is one of 4.
            foreach (RockRandomizer rock in Engine.Find("RockRandomizer").Cast<RockRandomizer>())
            {
                MaterialPropertyBlock block = new MaterialPropertyBlock();
                rock.GetComponent<Renderer>().GetPropertyBlock(block);
                Assert.Equal(0.25f, block.GetVector("_MainOffset").x);
                Assert.InRange(Play.Frame(rock.GetComponent<Renderer>(), 4), 0, 3);
            }
        }

        [Fact]
        public void FingersAimTheirStubsFlickerTheLampAndSwitchTargets()
        {
            Play.Game();
            HandStepperManager fingers = Play.Get<HandStepperManager>();
            Transform stub = Play.Get<Transform>("Stub1");
            // The stub's aim is its forward turned -90 degrees about y. Finger1 must lie along
            // that aim within 1 degree.
            Vector3 aim = stub.rotation * Quaternion.Euler(0, -90, 0) * Vector3.forward;
            Assert.Equal(0, Vector3.Angle(Play.Get<Transform>("Finger1").position - stub.position, aim), 1);
            Animator lamp = Play.Get<Animator>("Lamp");
            Assert.False(lamp.GetBool("Looking"));
            // Facing -x at the origin sets the Lamp's Looking flag, and Exit clears it.
            Play.Place(new Vector3(0, 0.3f, 0), new Vector3(-1, 0, 0));
            Engine.Frame();
            Assert.True(lamp.GetBool("Looking"));
            fingers.Exit();
            Assert.False(lamp.GetBool("Looking"));

            LimbIK ik = Play.Get<LimbIK>("FingerIK0");
            // SetWorld and SetLocal switch the IK target between WorldTarget0 and Target0.
            // SetLocalToWorld and SetWorldToLocal copy positions from one set of targets to the
            // other.
            fingers.SetWorld();
            Assert.Same(Play.Get<Transform>("WorldTarget0"), ik.solver.target);
            fingers.SetLocal();
            Assert.Same(Play.Get<Transform>("Target0"), ik.solver.target);
            fingers.SetLocalToWorld();
            Assert.Equal(Play.Get<Transform>("WorldTarget0").position, Play.Get<Transform>("Target0").position, new VectorNear());
            Play.Get<Transform>("Target1").position = Vector3.one;
            fingers.SetWorldToLocal();
            Assert.Equal(Vector3.one, Play.Get<Transform>("WorldTarget1").position);
        }

        [Fact]
        public void ActiveDebugToolRemovesItselfAndItsChildOnLoad()
        {
            Play.Game();
            // After load, the single GameTool object is inactive, and no objects named DebugTool
            // or DebugToolChild are left.
            Assert.False(Assert.Single(Engine.Find("GameTool")).gameObject.activeSelf);
            Assert.DoesNotContain(Engine.Find("Transform"), t => t.name == "DebugTool" || t.name == "DebugToolChild");
        }
    }

    /// <summary>
    /// Treats two vectors as equal when they are within 0.1 of each other. GetHashCode returns 0
    /// for every vector, so near vectors never differ by hash and each comparison falls through to
    /// Equals.
    /// </summary>
    class VectorNear : System.Collections.Generic.IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 a, Vector3 b) { return Vector3.Distance(a, b) < 0.1f; }
        public int GetHashCode(Vector3 v) { return 0; }
    }
}
