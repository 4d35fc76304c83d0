// Stand-in for the Unity engine (not Unity's code): the host's view of a sound for the text screen.
namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>
        /// What a source plays: its clip, "paused" when held, its mixer group and the mixer's value of
        /// that group's exposed volume (the parameter named group + "Volume"); null when it is silent.
        /// </summary>
        public static string Sound(AudioSource source)
        {
            if (source.clip == null || !(source.isPlaying || source.Paused)) return null;
            string line = "Audio " + source.clip.name + (source.Paused ? " paused" : string.Empty);
            var group = source.outputAudioMixerGroup;
            if (group == null) return line;
            float db;
            return line + " " + group.name + (group.audioMixer != null && group.audioMixer.GetFloat(group.name + "Volume", out db) ? " " + db + "dB" : string.Empty);
        }
    }
}
