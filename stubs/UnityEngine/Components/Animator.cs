// Stand-in for the engine's Animator (not the real engine): it records what it is told; the host sets which state it is in.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string stateName;

        internal AnimatorStateInfo(string stateName, float normalizedTime, float length)
        {
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public float normalizedTime { get; }
        public float length { get; }

        public bool IsName(string name)
        {
            return stateName != null && (stateName == name || stateName.EndsWith("." + name, StringComparison.Ordinal));
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// Not part of the engine's API: every trigger set, in order.
        /// </summary>
        [NonSerialized] public List<string> Triggers = new List<string>();

        /// <summary>
        /// Not part of the engine's API: the current state of layer 0, its progress (1 = one pass
        /// done), its length in seconds, and whether a transition is under way; set by the host.
        /// </summary>
        public string CurrentStateName;
        public float NormalizedTime;
        public float StateLength;
        public bool InTransition;

        /// <summary>
        /// Not part of the engine's API: the state machine behaviours told when a state is entered.
        /// </summary>
        public List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();

        public void SetTrigger(string name)
        {
            Triggers.Add(name);
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(CurrentStateName, NormalizedTime, StateLength);
        }

        public bool IsInTransition(int layerIndex)
        {
            return InTransition;
        }

        /// <summary>
        /// Not part of the engine's API: enters a state from its start and calls OnStateEnter on
        /// the behaviours, as the engine does when a state machine enters a state.
        /// </summary>
        public void EnterState(string stateName, float length = 0f)
        {
            CurrentStateName = stateName;
            NormalizedTime = 0f;
            StateLength = length;
            InTransition = false;
            foreach (var behaviour in Behaviours.ToArray())
                behaviour.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return Activator.CreateInstance<T>();
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
