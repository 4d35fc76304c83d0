// Stand-in for the Unity engine (not Unity's code): the face that the start program (the host)
// drives. It registers the scene and prefab builders, loads the first scene, runs fixed frames,
// feeds keys and pointer and IMGUI clicks, and resets the engine's state between tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        public static TextWriter Log = Console.Out;
        public static string SavePath = Path.Combine(Directory.GetCurrentDirectory(), "save");
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static bool QuitRequested;
        static readonly List<Action> NextFrame = new List<Action>();

        /// <summary>Registers the builder that makes the content of build scene <paramref name="index"/>.</summary>
        public static void RegisterScene(int index, string name, Action build) { SceneManager.Builders[index] = new KeyValuePair<string, Action>(name, build); }

        /// <summary>Registers what a prefab loaded by <paramref name="path"/> carries (its root is handed in).</summary>
        public static void RegisterPrefab(string path, Action<GameObject> build) { Resources.Prefabs[path] = build; }

        /// <summary>A root object of the scene being built that grows what the code asks of it.</summary>
        public static GameObject Placeholder(string name) { return new GameObject(name, true); }

        public static void LoadScene(int index) { SceneManager.LoadScene(index); }

        public static int Frame { get { return Runtime.Frame; } }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            var actions = NextFrame.ToList();
            NextFrame.Clear();
            foreach (var a in actions) a();
            Runtime.Step();
        }

        /// <summary>Scene roots, each loaded scene in order and then DontDestroyOnLoad's.</summary>
        public static IEnumerable<GameObject> Roots { get { return Runtime.Scenes().SelectMany(s => s.Roots.ToArray()).Where(g => !g._Destroyed); } }

        public static IEnumerable<string> SceneNames { get { return Runtime.Loaded.Select(s => s.Name); } }

        /// <summary>The active object at a slash-separated path from a scene root (no placeholder growth);
        /// with <paramref name="inactive"/>, an inactive one too, as an Inspector-wired button reaches it.</summary>
        public static GameObject Find(string path, bool inactive = false)
        {
            var parts = path.Trim('/').Split('/');
            foreach (var r in Roots)
            {
                if (r.name != parts[0] || !(inactive || r.activeInHierarchy)) continue;
                var t = r._Transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    // NAME#N: the N-th (from 0) of the children of that name, such as a header's tabs.
                    string name = parts[i]; int cut = name.LastIndexOf('#'), nth;
                    if (cut > 0 && int.TryParse(name.Substring(cut + 1), out nth)) name = name.Substring(0, cut); else nth = 0;
                    t = t._Children.Where(c => !c._Destroyed && (inactive || c.gameObject.activeInHierarchy) && c.gameObject.name == name).Skip(nth).FirstOrDefault();
                }
                if (t != null) return t.gameObject;
            }
            return null;
        }

        /// <summary>The labels and controls of a behaviour's last OnGUI pass.</summary>
        public static IList<string> GuiLines(MonoBehaviour mb) { return GUI.LastPass.TryGetValue(mb, out var l) ? l : (IList<string>)new string[0]; }

        /// <summary>Clicks the IMGUI control with this label in the next pass; false when none was clicked.</summary>
        public static bool ClickGui(string label)
        {
            GUI.PendingClick = label;
            GUI.Clicked = false;
            Step();
            return GUI.Clicked;
        }

        /// <summary>Holds a key down for the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Held.Add(key); Input.Down.Add(key);
            NextFrame.Add(() => Input.Up.Add(key));
        }

        /// <summary>Sets the pointer (mouse button 0 and one touch) for the next frame: down, held or up.</summary>
        public static void Pointer(Vector2 position, TouchPhase phase)
        {
            var old = Input.mousePosition;
            Input.mousePosition = position;
            Input.Touches.Clear();
            Input.Touches.Add(new Touch { fingerId = 0, position = position, deltaPosition = position - (Vector2)old, phase = phase, tapCount = 1 });
            if (phase == TouchPhase.Began) { Input.Mouse[0] = true; Input.MouseDown[0] = true; }
            else if (phase == TouchPhase.Ended) { Input.MouseUp[0] = true; Input.Mouse[0] = false; }
            else Input.Mouse[0] = true;
        }

        /// <summary>Clears every static state of the engine (between tests).</summary>
        public static void Reset()
        {
            foreach (var r in Roots.ToList()) Runtime.DestroyNow(r);
            Runtime.Reset();
            SceneManager.Reset();
            SceneManager.Builders.Clear();
            Resources.Reset();
            Resources.Prefabs.Clear();
            Time.Reset();
            Input.Reset();
            Random.Reset();
            GUI.LastPass.Clear();
            NextFrame.Clear();
            ResetPlatform();
            QuitRequested = false;
        }
    }
}
