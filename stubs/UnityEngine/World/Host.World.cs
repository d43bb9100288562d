// The engine stand-in's host API for the world part: clicking into the 3D scene, animator state behaviours, and
// reading what the game set on the audio mixers.
using UnityEngine.Audio;

namespace UnityEngine
{
    public static partial class Host
    {
        // Moves the mouse to the screen point, raycasts from Camera.main and sends OnMouseDown to the object hit.
        public static GameObject Click(Vector2 screenPoint)
        {
            Input.mousePosition = screenPoint;
            var cam = Camera.main;
            if (cam == null) return null;
            if (!Physics.Raycast(cam.ScreenPointToRay(screenPoint), out var hit, cam.farClipPlane - cam.nearClipPlane, cam.cullingMask & Physics.DefaultRaycastLayers))
                return null;
            var go = hit.collider.gameObject;
            go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            return go;
        }

        // What the animator controller would hold: behaviours that get OnStateExit when the animator's states end.
        public static T AddStateMachineBehaviour<T>(Animator animator, T behaviour) where T : StateMachineBehaviour
        {
            animator.behaviours.Add(behaviour);
            return behaviour;
        }

        public static AudioClip NewAudioClip(string name, float seconds) => new AudioClip(seconds) { name = name };
        public static float? MixerValue(AudioMixer mixer, string name) => mixer.values.TryGetValue(name, out var v) ? v : (float?)null;
        public static AudioMixerSnapshot LastMixerSnapshot => AudioMixerSnapshot.last;
        public static float LastMixerTransitionTime => AudioMixerSnapshot.lastTime;
    }
}
