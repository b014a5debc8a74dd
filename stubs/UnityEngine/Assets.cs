// Stand-ins for Unity's plain assets and parts that the plug-in touches: AudioClip, AudioSource,
// AudioMixerGroup, Rigidbody, Material and Texture2D. Nothing is rendered or heard: a clip that
// plays is printed with the place it plays at.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public Audio.AudioMixerGroup? outputAudioMixerGroup { get; set; }

        public void PlayOneShot(AudioClip? clip, float volumeScale = 1f)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            var place = transform.parent != null ? transform.parent.name + "/" + name : name;
            var group = outputAudioMixerGroup != null ? " through " + outputAudioMixerGroup.name : "";
            Console.WriteLine($"[Audio] {place} plays {clip.name} at volume {volumeScale:0.##}{group}");
        }
    }

    public enum ForceMode
    {
        Impulse
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        /// <summary>
        /// An impulse on a body of unit mass changes its velocity by the force.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += force;
        }
    }

    public class Material : Object
    {
    }

    public class Texture2D : Object
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
