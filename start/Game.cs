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
                case "hold": Hold(rest); break;
                case "drag": Drag(rest); break;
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

        /// <summary>`hold PATH N`: presses the pointer on the object for N frames, then releases it.</summary>
        public bool Hold(string pathAndFrames)
        {
            int cut = pathAndFrames.LastIndexOf(' ');
            var target = Host.Find(pathAndFrames.Substring(0, cut).Trim());
            if (target == null) { _Out.WriteLine("hold: no active object at " + pathAndFrames); return false; }
            return Host.Tap(target, int.Parse(pathAndFrames.Substring(cut + 1)));
        }

        /// <summary>`drag PATH DX DY`: presses the pointer on the object, moves it by (DX, DY) over a few frames and releases it.</summary>
        public bool Drag(string pathAndDelta)
        {
            var parts = pathAndDelta.Split(' ');
            int n = parts.Length;
            var target = Host.Find(string.Join(" ", parts, 0, n - 2));
            if (target == null) { _Out.WriteLine("drag: no active object at " + pathAndDelta); return false; }
            Host.Drag(target, new Vector2(float.Parse(parts[n - 2]), float.Parse(parts[n - 1])));
            return true;
        }

        /// <summary>What a button wired in the Inspector does: a public method with no arguments on the object's behaviours.</summary>
        public bool Send(string pathAndMethod)
        {
            // Or PATH METHOD ARG: the one argument that a wired call or an animation event passes.
            string arg = SplitArgument(ref pathAndMethod);
            int cut = pathAndMethod.LastIndexOf(' ');
            string path = cut < 0 ? pathAndMethod : pathAndMethod.Substring(0, cut).Trim();
            string method = cut < 0 ? string.Empty : pathAndMethod.Substring(cut + 1);
            var target = Host.Find(path, true);
            if (target == null) { _Out.WriteLine("send: no object at " + path); return false; }
            bool any = false;
            foreach (var mb in target.GetComponents<MonoBehaviour>())
            {
                var m = Method(mb, method, arg);
                if (m == null) continue;
                any = true;
                try { m.Invoke(mb, arg == null ? null : new[] { Argument(arg, m.GetParameters()[0].ParameterType) }); }
                catch (TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException); }
            }
            if (!any) _Out.WriteLine("send: no public " + method + "(" + arg + ") on " + path);
            return any;
        }

        /// <summary>Takes ARG off "PATH METHOD ARG" when PATH names an object with a public one-argument METHOD.</summary>
        static string SplitArgument(ref string pathAndMethod)
        {
            int cut = pathAndMethod.LastIndexOf(' ');
            string rest = cut < 0 ? string.Empty : pathAndMethod.Substring(0, cut).Trim();
            int methodCut = rest.LastIndexOf(' ');
            var target = methodCut < 0 ? null : Host.Find(rest.Substring(0, methodCut));
            if (target == null || target.GetComponents<MonoBehaviour>().All(mb => Method(mb, rest.Substring(methodCut + 1), "") == null)) return null;
            string arg = pathAndMethod.Substring(cut + 1);
            pathAndMethod = rest;
            return arg;
        }

        static MethodInfo Method(MonoBehaviour mb, string name, string arg)
        {
            return mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (arg == null ? 0 : 1));
        }

        /// <summary>A number, text, true or false, or an enum's name, as the parameter takes it.</summary>
        static object Argument(string text, Type type)
        {
            return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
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
                    case RawImage r when r.color.a > 0f: w.Write(" [RawImage " + r.color + "]"); break;
                    case SpriteRenderer r when r.color.a > 0f: w.Write(" [SpriteRenderer " + r.color + "]"); break;
                    case Button b: w.Write(b.interactable ? " [Button]" : " [Button disabled]"); break;
                    case Slider s: w.Write(" [Slider " + s.value + "]"); break;
                    case CanvasGroup g when g.alpha == 0f: w.Write(" [hidden]"); break;
                    case Animator a when Host.AnimatorState(a) != null: w.Write(" [Animator " + Host.AnimatorState(a) + "]"); break;
                    case Toggle t: w.Write(" [Toggle " + (t.isOn ? "on" : "off") + (t.interactable ? "" : " disabled") + "]"); break;
                    case Light l: w.Write(l.enabled ? " [Light on " + l.intensity + "]" : " [Light off]"); break;
                    case Camera cam: w.Write(cam.enabled ? " [Camera on " + cam.fieldOfView + "]" : " [Camera off]"); break;
                    case AudioSource a when Host.Sound(a) != null: w.Write(" [" + Host.Sound(a) + "]"); break;
                }
            }
            w.WriteLine();
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                foreach (var l in Host.GuiLines(mb)) w.WriteLine(new string(' ', depth * 2 + 2) + "| " + l);
            foreach (Transform child in go.transform) Print(w, child.gameObject, depth + 1);
        }
    }
}
