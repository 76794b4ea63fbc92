// Stand-in for the FMOD Studio API: a mixer bus whose mute is logged.
using UnityEngine;

namespace FMOD.Studio
{
    public class Bus
    {
        readonly string path;

        internal Bus(string path) { this.path = path; }

        public void setMute(bool mute) { Debug.Log("FMOD: " + path + (mute ? " muted" : " unmuted")); }
    }
}
