/*
 * Helpers that every test uses to run the game as a player would. Start points
 * Application.persistentDataPath at a new temporary folder, applies the optional save setup and
 * saves it, and only then starts the session so the game loads that save; the other members wrap
 * Session lookups and EngineHost time with assertions. The assembly attribute stops tests running
 * in parallel, because the data path, the singletons and the log are static and shared.
 */
using System;
using System.IO;
using Player;
using QuameVio.Lannodex;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lannodex.Tests
{
    /// <summary>
    /// Starts the game as the player does, in a fresh data folder, with the save set up first.
    /// </summary>
    public static class Game
    {
        public static string Start(Action<LannodexPlayerData> setup = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "lannodex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Set before anything reads preferences, so PlayerPrefs, which reloads whenever this
            // path changes, starts empty in each test.
            Application.persistentDataPath = dir;
            if (setup != null)
            {
                setup(LannodexSaveService.Instance.playerData);
                // Saved before Session.Start so the game loads the edited data.
                LannodexSaveService.Instance.Save();
            }
            Session.Start(dir);
            return dir;
        }

        public static LannodexPlayerData Save
        {
            get { return LannodexSaveService.Instance.playerData; }
        }

        public static void Click(string name, int n = 1)
        {
            Assert.True(Session.Click(name, n), "could not click " + name);
        }

        public static void Wait(float seconds)
        {
            EngineHost.Run(seconds);
        }

        public static GameObject Find(string name, int n = 1)
        {
            return Session.Find(name, n);
        }

        public static T Get<T>(string name, int n = 1) where T : Component
        {
            var go = Session.Find(name, n);
            // Fails with the name rather than a null reference when the object is not shown.
            Assert.True(go != null, name + " is not shown");
            return go.GetComponent<T>();
        }
    }
}
