using System;
using System.Linq;
using GarnoLia.ThoseWhoCrawl;
using Host;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Fails a test whose run made the game's scripts throw.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        public void Dispose()
        {
            Assert.Empty(Engine.Exceptions);
        }
    }

    /// <summary>
    /// Starts the host's scenes and drives them as a player would.
    /// </summary>
    static class Play
    {

        /// <summary>
        /// A fresh run at the menu; kept saved values are read again as by a new run.
        /// </summary>
        public static void Menu(bool keepSaved = false)
        {
            Engine.Reset(keepSaved);
            UnityEngine.Random.InitState(1);
            Scenes.Start();
        }

        /// <summary>
        /// The game from the menu, with its options pushed to the player.
        /// </summary>
        public static PlayerManager Game()
        {
            Menu();
            AppManager.Instance.LoadGame();
            Engine.Frames(40);
            return AppManager.Instance.GetPlayer();
        }

        /// <summary>
        /// The game at checkpoint 1, with section 1 streamed in.
        /// </summary>
        public static PlayerManager Section1()
        {
            PlayerManager player = Game();
            player.SetCheckpoint(1);
            player.LoadCheckpoint();
            Engine.Frames(2);
            return player;
        }

        public static T Get<T>(string name = null) where T : Component
        {
            return (T)Engine.Find(typeof(T).Name).First(c => name == null || c.name == name);
        }

        public static bool Posted(string eventName, string objectName = null)
        {
            return AkSoundEngine.Events.Any(e => e.eventName == eventName && (objectName == null || e.objectName == objectName));
        }

        public static int Count(string eventName, string objectName = null)
        {
            return AkSoundEngine.Events.Count(e => e.eventName == eventName && (objectName == null || e.objectName == objectName));
        }

        public static void Hold(string button, int frames)
        {
            Input.Press(button);
            Engine.Frames(frames);
            Input.Release(button);
            Engine.Frame();
        }

        /// <summary>
        /// Puts the player at a point looking along a direction, as a checkpoint does.
        /// </summary>
        public static void Place(Vector3 position, Vector3 look)
        {
            PlayerController player = AppManager.Instance.GetPlayer().GetController();
            player.playerBody.velocity = Vector3.zero;
            player.ResetVals(position, Quaternion.LookRotation(look));
        }

        /// <summary>
        /// The sprite frame a renderer shows, from its _MainOffset in a sheet of that many frames.
        /// </summary>
        public static int Frame(Renderer renderer, int frames)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            return (int)System.Math.Round(block.GetVector("_MainOffset").z * frames);
        }
    }
}
