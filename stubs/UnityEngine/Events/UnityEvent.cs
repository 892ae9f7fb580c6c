// Stand-in for the engine's UnityEvent and UnityAction types (UnityEngine.Events); not the real thing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners in the order added; Instantiate reads this field to carry them to the clone.
        internal List<Delegate> listeners = new List<Delegate>();

        internal void AddCall(Delegate call)
        {
            if (call != null)
                (listeners ??= new List<Delegate>()).Add(call);
        }

        // A snapshot, so a listener may add or remove listeners while the event runs; as in the
        // engine, a listener whose target object was destroyed is skipped.
        internal List<Delegate> Calls()
        {
            var calls = new List<Delegate>();
            if (listeners != null)
            {
                foreach (var d in listeners.ToArray())
                {
                    if (!(d.Target is Object o) || o != null)
                        calls.Add(d);
                }
            }
            return calls;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }

        public void Invoke()
        {
            foreach (UnityAction call in Calls())
                call();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls())
                call(arg0);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Calls())
                call(arg0, arg1);
        }
    }
}
