// Stand-in for an Android system dialog (not Android's code): the one dialog on screen, its lines and
// its buttons. Nothing is drawn; the start program prints the lines and clicks a button by its label.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Android
{
    internal sealed class NativeDialog
    {
        internal static NativeDialog Open;

        internal readonly List<string> Lines = new List<string>();
        internal readonly List<KeyValuePair<string, Action>> Buttons = new List<KeyValuePair<string, Action>>();

        internal static NativeDialog Show(params string[] lines)
        {
            Open = new NativeDialog();
            Open.Lines.AddRange(lines.Where(l => !string.IsNullOrEmpty(l)));
            return Open;
        }

        internal NativeDialog Button(string label, Action onClick)
        {
            Buttons.Add(new KeyValuePair<string, Action>(label, onClick));
            return this;
        }

        /// <summary>Presses the button with this label on the open dialog; false when there is none.</summary>
        internal static bool Click(string label)
        {
            if (Open == null) return false;
            var button = Open.Buttons.FirstOrDefault(b => b.Key == label);
            if (button.Value == null) return false;
            button.Value();
            return true;
        }
    }
}
