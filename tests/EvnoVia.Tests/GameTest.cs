using System;
using System.IO;
using UnityEngine;

namespace EvnoVia.Tests
{
    /// <summary>
    /// Each test starts from a clean engine stand-in, notification service and save folder.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "evnovia-tests-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("EVNOVIA_PERSISTENT_DATA_PATH", DataPath);
            EngineHost.Reset();
            UTNotifications.Manager.Reset();
        }

        /// <summary>
        /// The save of a player who went through the Introduction.
        /// </summary>
        protected static void Returning()
        {
            StoryManager.DAO.Variables["$name"] = "Sam";
            StoryManager.DAO.Variables["$age"] = "12";
            StoryManager.DAO.IsIntroComplete = true;
        }

        public void Dispose()
        {
            EngineHost.Reset();
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
        }
    }
}
