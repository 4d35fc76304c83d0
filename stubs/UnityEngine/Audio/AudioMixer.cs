// Stand-in for the Unity engine (not Unity's code): UnityEngine.Audio's AudioMixer and
// AudioMixerGroup. Nothing is mixed; a mixer keeps the values set on its parameters. A mixer asset
// is not written, so it is a placeholder: every parameter is exposed, and a group path that matches
// none of its groups grows a group of that name under "Master" (as Transform.Find grows a child).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _Parameters = new Dictionary<string, float>();
        readonly List<AudioMixerGroup> _Groups = new List<AudioMixerGroup>();

        public AudioMixer() { _Groups.Add(new AudioMixerGroup { name = "Master", audioMixer = this }); }

        public bool SetFloat(string name, float value) { _Parameters[name] = value; return true; }

        /// <summary>False (and 0) for a parameter that was never set.</summary>
        public bool GetFloat(string name, out float value) { return _Parameters.TryGetValue(name, out value); }

        /// <summary>The groups whose path ("Master/BGM") contains subPath.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var found = _Groups.Where(g => Path(g).Contains(subPath)).ToArray();
            if (found.Length > 0 || string.IsNullOrEmpty(subPath)) return found;
            var grown = new AudioMixerGroup { name = subPath.Split('/').Last(), audioMixer = this };
            _Groups.Add(grown);
            return new[] { grown };
        }

        static string Path(AudioMixerGroup g) { return g.name == "Master" ? "Master" : "Master/" + g.name; }
    }
}
