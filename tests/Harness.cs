// Shared set-up for the tests: each test starts a fresh engine stand-in with its own data folder and
// the example's scenes; the engine holds global state, so tests never run in parallel.
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "knife-tests", Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
            Host.Reset();
            Scenes.Register();
        }

        public virtual void Dispose()
        {
            Host.Reset();
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
        }

        /// <summary>
        /// Starts Init and runs frames; a first boot lands in the first stage, later ones on the title.
        /// </summary>
        protected static void Boot(float seconds = 1f)
        {
            Host.Start();
            Host.Wait(seconds);
        }

        /// <summary>
        /// A new start of the program on the same data folder.
        /// </summary>
        protected static void Reboot()
        {
            Host.Reset();
            Scenes.Register();
            Boot();
        }

        /// <summary>
        /// Boots, then opens a scene through the game's SceneManager and waits for its fade.
        /// </summary>
        protected static void Open(string scene)
        {
            Boot();
            UnityGame.App.Manager.SceneManager.Instance.Change(scene, true);
            Host.Wait(1f);
        }

        protected static GameObject Find(string name)
        {
            return Host.Objects().FirstOrDefault(x => x.name == name);
        }

        protected static T Find<T>(string name)
        {
            var go = Find(name);
            return go == null ? default : go.GetComponent<T>();
        }

        /// <summary>
        /// The screen point of world (0, -2), where every throw's drag starts.
        /// </summary>
        protected static readonly Vector2 DragFrom = new Vector2(540f, 576f);

        /// <summary>
        /// Where a drag from DragFrom ends to aim at angle degrees from straight up (positive turns
        /// left): away from the aim by length world units (192 pixels each).
        /// </summary>
        protected static Vector2 DragTo(float angle, float length)
        {
            var rad = angle * Mathf.Deg2Rad;
            return DragFrom - new Vector2(-Mathf.Sin(rad), Mathf.Cos(rad)) * length * 192f;
        }

        protected static void Throw(float angle, float length)
        {
            Program.Drag(DragFrom, DragTo(angle, length));
        }
    }
}
