// Stand-in for the Unity engine (UnityEngine): Animator, which records the parameters it is given. Not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Host side: every trigger set, in order.
        public List<string> Triggers = new List<string>();
        // Lists rather than a dictionary, so that a copied Animator gets its own parameters.
        List<string> names = new List<string>();
        List<object> values = new List<object>();

        object Get(string name) { int i = names.IndexOf(name); return i < 0 ? null : values[i]; }
        void Set(string name, object value)
        {
            int i = names.IndexOf(name);
            if (i < 0) { names.Add(name); values.Add(value); } else values[i] = value;
        }

        public void SetTrigger(string name) { Triggers.Add(name); Set(name, true); }
        public void SetBool(string name, bool value) => Set(name, value);
        public bool GetBool(string name) => Get(name) is bool b && b;
        public void SetFloat(string name, float value) => Set(name, value);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
    }

    // No animation plays, so the animator is in no named state.
    public struct AnimatorStateInfo
    {
        public bool IsName(string name) => false;
    }
}
