// Stand-in for Fabric Crashlytics: the debug crash button only logs.
namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void Crash() { UnityEngine.Debug.Log("Crashlytics: crash requested (ignored)"); }
    }
}
