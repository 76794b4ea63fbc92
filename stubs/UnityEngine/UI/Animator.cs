// Stand-in for the Unity engine's Animator: with no controller it holds its parameters and enters no state (no StateMachineBehaviour runs).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        public void SetTrigger(string name) { m_parameters[name] = true; }

        public void SetInteger(string name, int value) { m_parameters[name] = value; }
    }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
