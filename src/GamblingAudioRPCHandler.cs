/*
 * Plays a gambling sound on whichever client runs the RPC. It takes the sound's number as an int
 * and casts it back to GamblingSound. It looks for the machine's AudioSource under the child
 * "Audio Source" or else "Audio", gets the clip from the plug-in instance, routes it through the
 * game's master mixer group when there is one, and plays it once.
 */
using Photon.Pun;
using UnityEngine;

namespace REPOGambling
{
    /// <summary>
    /// Plays a machine's sounds on every client.
    /// </summary>
    public class GamblingAudioRPCHandler : MonoBehaviourPun
    {
        [PunRPC]
        public void RPC_PlaySound(int sound)
        {
            var gamblingSound = (GamblingSound)sound;
            var audio = (transform.Find("Audio Source") ?? transform.Find("Audio"))?.GetComponent<AudioSource>();
            var clip = REPOGambling.Instance.GetClip(gamblingSound);
            // A missing source or clip only logs a warning, so the RPC never throws on a machine
            // without audio.
            if (audio == null || clip == null)
            {
                Debug.LogWarning($"[REPOGambling] Cannot play {gamblingSound} on '{name}': AudioSource or clip missing.");
                return;
            }

            // Route through game's audio mixer
            if (AudioManager.instance != null && AudioManager.instance.SoundMasterGroup != null)
            {
                audio.outputAudioMixerGroup = AudioManager.instance.SoundMasterGroup;
            }
            bool isLoop = gamblingSound == GamblingSound.SpinLoop || gamblingSound == GamblingSound.WheelLoop;
            // The spin and wheel loop sounds play at 0.7 volume and every other sound at full
            // volume, each as a single one-shot.
            audio.PlayOneShot(clip, isLoop ? 0.7f : 1f);
        }
    }
}
