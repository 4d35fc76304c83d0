// Stand-in for the Unity engine (not Unity's code): the host's side of the Android platform stand-in.
// The start program registers the game's own Java classes, names the activity the player runs, and
// shows and answers the system dialogs that the Java side opens.
using System;
using System.Collections.Generic;
using UnityEngine.Android;

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>Registers the stand-in C# class for a Java class name (static members for static ones).</summary>
        public static void RegisterJavaClass(string javaName, Type type) { JavaVM.Classes[javaName] = type; }

        /// <summary>The Java class of the activity the player runs, as the app's manifest names it.</summary>
        public static string MainActivity { get { return JavaVM.MainActivity; } set { JavaVM.MainActivity = value; } }

        /// <summary>The lines and then the button labels of the system dialog on screen; empty when none is.</summary>
        public static IList<string> NativeDialogLines
        {
            get
            {
                var lines = new List<string>();
                if (NativeDialog.Open == null) return lines;
                lines.AddRange(NativeDialog.Open.Lines);
                foreach (var b in NativeDialog.Open.Buttons) lines.Add("[" + b.Key + "]");
                return lines;
            }
        }

        /// <summary>Presses a button of the system dialog on screen; false when it has no button with that label.</summary>
        public static bool ClickNativeDialog(string label) { return NativeDialog.Click(label); }

        /// <summary>Runs an action at the start of the next frame (the Java side's and the store's replies).</summary>
        internal static void Later(Action action) { NextFrame.Add(action); }

        /// <summary>Clears the Java side and the store (for Reset).</summary>
        internal static void ResetPlatform()
        {
            JavaVM.Reset();
            NativeDialog.Open = null;
            Purchasing.FakeStore.Reset();
        }
    }
}
