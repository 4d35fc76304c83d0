// The host's side of a run: it sets up the engine stand-in, boots a scene and carries out the
// commands (frames, screen, tap, gui, key, send, quit). Tests drive the game through it too.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public class Game
    {
        readonly TextWriter _Out;

        public Game(string savePath, TextWriter output)
        {
            _Out = output;
            Host.Reset();
            Host.Log = output;
            Host.SavePath = savePath;
            Directory.CreateDirectory(savePath);
            Builders.Register();
            JavaSide.Register();
        }

        /// <summary>Loads build scene <paramref name="index"/> and runs its first frame.</summary>
        public void Boot(int index)
        {
            Host.LoadScene(index);
            Host.Step();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count && !Host.QuitRequested; i++) Host.Step();
        }

        /// <summary>Runs one command line; false once the run should end.</summary>
        public bool Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "frames": Frames(int.Parse(rest)); break;
                case "screen": _Out.Write(Screen()); break;
                case "tap": Tap(rest); break;
                case "gui": Gui(rest); break;
                case "key": Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); Host.Step(); break;
                case "send": Send(rest); break;
                case "quit": return false;
                default: _Out.WriteLine("unknown command: " + command); break;
            }
            _Out.Flush();
            return !Host.QuitRequested;
        }

        /// <summary>Clicks a button of the Android system dialog on screen, else an OnGUI control.</summary>
        public bool Gui(string label)
        {
            if (Host.ClickNativeDialog(label)) { Host.Step(); return true; }
            if (Host.ClickGui(label)) return true;
            _Out.WriteLine("gui: no control labelled " + label);
            return false;
        }

        public bool Tap(string path)
        {
            var target = Host.Find(path);
            if (target == null) { _Out.WriteLine("tap: no active object at " + path); return false; }
            // Host.Tap runs the press and the release frames itself.
            bool handled = Host.Tap(target);
            if (!handled) _Out.WriteLine("tap: nothing at " + path + " handles a tap");
            return handled;
        }

        /// <summary>What a button wired in the Inspector does: a public method with no arguments on the object's behaviours.</summary>
        public bool Send(string pathAndMethod)
        {
            int cut = pathAndMethod.LastIndexOf(' ');
            string path = cut < 0 ? pathAndMethod : pathAndMethod.Substring(0, cut).Trim();
            string method = cut < 0 ? string.Empty : pathAndMethod.Substring(cut + 1);
            // A method wired in the Inspector is called on an inactive object too.
            var target = Host.Find(path, true);
            if (target == null) { _Out.WriteLine("send: no object at " + path); return false; }
            bool any = false;
            foreach (var mb in target.GetComponents<MonoBehaviour>())
            {
                var m = mb.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
                if (m == null) continue;
                any = true;
                try { m.Invoke(mb, null); }
                catch (TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException); }
            }
            if (!any) _Out.WriteLine("send: no public " + method + "() on " + path);
            return any;
        }

        /// <summary>The active objects as an indented tree, with what each shows.</summary>
        public string Screen()
        {
            var text = new StringWriter();
            foreach (var root in Host.Roots) Print(text, root, 0);
            foreach (var l in Host.NativeDialogLines) text.WriteLine("[Android dialog] " + l);
            return text.ToString();
        }

        static void Print(TextWriter w, GameObject go, int depth)
        {
            if (!go.activeInHierarchy) return;
            w.Write(new string(' ', depth * 2));
            w.Write(go.name);
            foreach (var c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text t: w.Write(" [Text \"" + t.text.Replace("\n", "\\n") + "\"]"); break;
                    case Image i when i.sprite != null: w.Write(" [Image " + i.sprite.name + "]"); break;
                    case Button b: w.Write(b.interactable ? " [Button]" : " [Button disabled]"); break;
                    case Slider s: w.Write(" [Slider " + s.value + "]"); break;
                    case CanvasGroup g when g.alpha == 0f: w.Write(" [hidden]"); break;
                    case Animator a when Host.AnimatorState(a) != null: w.Write(" [Animator " + Host.AnimatorState(a) + "]"); break;
                    case Toggle t: w.Write(" [Toggle " + (t.isOn ? "on" : "off") + (t.interactable ? "" : " disabled") + "]"); break;
                }
            }
            w.WriteLine();
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                foreach (var l in Host.GuiLines(mb)) w.WriteLine(new string(' ', depth * 2 + 2) + "| " + l);
            foreach (Transform child in go.transform) Print(w, child.gameObject, depth + 1);
        }
    }
}
