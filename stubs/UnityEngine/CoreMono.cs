// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, Invoke and coroutines. Not the real engine.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledCalled, startQueued, pending;

        public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time);
        public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
        public bool IsInvoking() => Host.invokes.Exists(i => ReferenceEquals(i.owner, this));
        public bool IsInvoking(string methodName) => Host.invokes.Exists(i => ReferenceEquals(i.owner, this) && i.method == methodName);

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Host.Find(GetType(), methodName);
            if (m == null) { Debug.LogError("StartCoroutine: " + GetType().Name + " has no method " + methodName); return null; }
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Host.StartRoutine(this, e, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Host.StopRoutines(c => ReferenceEquals(c.owner, this) && ReferenceEquals(c.routine, routine));
        public void StopCoroutine(string methodName) => Host.StopRoutines(c => ReferenceEquals(c.owner, this) && c.method == methodName);
        public void StopAllCoroutines() => Host.StopRoutines(c => ReferenceEquals(c.owner, this));

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
