// Stand-in for the FMOD Studio Unity integration: an emitter that remembers whether it plays.
using UnityEngine;

namespace FMODUnity
{
    public class StudioEventEmitter : MonoBehaviour
    {
        bool playing;

        public void Play() { playing = true; Debug.Log("FMOD: play " + name); }

        public void Stop() { playing = false; Debug.Log("FMOD: stop " + name); }

        public bool IsPlaying() { return playing; }
    }
}
