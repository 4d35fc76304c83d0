// Starts the game the way the start program does, on a fresh save folder, and keeps what it printed.
using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Run : IDisposable
    {
        public readonly string SavePath;
        public readonly StringWriter Log = new StringWriter();
        public Start.Game Game;

        public Run(string savePath = null)
        {
            SavePath = savePath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            // The device's files folder is looked up once per process; each run has its own.
            typeof(Preference.FastPrefs).GetField("_AndroidSavePath", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, string.Empty);
            // The Google sign-in bridge keeps the previous run's Java objects; each run signs in afresh.
            NativePlugin.NativeGooglePlay.GameHelperClass = null;
            NativePlugin.NativeGooglePlay.GameHelper = null;
            NativePlugin.NativeGooglePlay.GoogleApiClient = null;
            Game = new Start.Game(SavePath, Log);
        }

        /// <summary>Boots build scene <paramref name="scene"/> and runs the commands, one a line.</summary>
        public Run Boot(int scene = 0)
        {
            Game.Boot(scene);
            return this;
        }

        public Run Do(params string[] commands)
        {
            foreach (var c in commands) Game.Run(c);
            return this;
        }

        public string Screen { get { return Game.Screen(); } }

        public void Dispose() { }
    }
}
