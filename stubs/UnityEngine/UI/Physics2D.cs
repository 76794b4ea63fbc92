// Stand-in for the Unity engine's 2D physics: no bodies are simulated, so a raycast hits nothing and no collision happens.
namespace UnityEngine
{
    public class Collider2D : Behaviour { }

    public class HingeJoint2D : Behaviour
    {
        public bool useMotor;
    }

    public class Collision2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return default(RaycastHit2D); }
    }
}
