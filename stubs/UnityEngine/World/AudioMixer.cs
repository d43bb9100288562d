// Stand-in for UnityEngine.Audio.AudioMixer, AudioMixerGroup and AudioMixerSnapshot (engine stand-in): exposed parameters
// are stored; the last snapshot transitioned to is kept (Host.LastMixerSnapshot).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
        internal readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
    }

    public sealed class AudioMixerGroup : Object
    {
        public AudioMixerGroup(AudioMixer mixer) { audioMixer = mixer; }

        public AudioMixer audioMixer { get; }
    }

    public sealed class AudioMixerSnapshot : Object
    {
        internal static AudioMixerSnapshot last;
        internal static float lastTime;

        public void TransitionTo(float timeToReach) { last = this; lastTime = timeToReach; }
    }
}
