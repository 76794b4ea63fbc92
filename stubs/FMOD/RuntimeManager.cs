// Stand-in for the FMOD Studio Unity integration: one-shot sounds and buses, logged only.
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static FMOD.Studio.Bus GetBus(string path) { return new FMOD.Studio.Bus(path); }

        public static void PlayOneShot(string path, Vector3 position = default(Vector3)) { Debug.Log("FMOD: one-shot " + path); }

        public static void PlayOneShotAttached(string path, GameObject gameObject) { Debug.Log("FMOD: one-shot " + path); }
    }
}
