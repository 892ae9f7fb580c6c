// Stand-in for the engine's coroutines and yield instructions (not the real engine): stepped by the engine loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>
    /// Unity's AsyncOperation also has progress, priority and allowSceneActivation. This stub has
    /// only isDone and completed.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private volatile bool done;

        /// <summary>
        /// A handler added after Complete has run is never called here. Unity calls a handler added
        /// after completion at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        public virtual bool isDone { get { return done; } }

        internal void Complete()
        {
            done = true;
            if (completed != null)
                completed(this);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;

        public Object asset { get { return loaded; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, FixedUpdate, Other }

        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Wait waiting;
        private float resumeTime;
        private int yieldFrame;
        private object waitingFor;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            finished = true;
        }

        /// <summary>
        /// Whether the coroutine may go on in the phase given.
        /// </summary>
        internal bool Ready(Wait phase)
        {
            if (finished)
                return false;
            switch (waiting)
            {
                case Wait.Seconds:
                    return phase == Wait.NextFrame && Time.time >= resumeTime;
                case Wait.Other:
                    if (phase != Wait.NextFrame)
                        return false;
                    if (waitingFor is Coroutine c)
                        return c.finished;
                    return ((AsyncOperation)waitingFor).isDone;
                case Wait.NextFrame:
                    // A yield of null waits for a later frame, even when it was made during this frame's updates.
                    return phase == Wait.NextFrame && Time.frameCount > yieldFrame;
                default:
                    return waiting == phase;
            }
        }

        /// <summary>
        /// Runs until the next yield; nested enumerators run at once, as the engine runs them.
        /// </summary>
        internal void Step()
        {
            while (!finished)
            {
                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    finished = true;
                    Debug.LogException(e);
                    return;
                }
                if (finished)
                    return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                        finished = true;
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (current is Coroutine other && other.finished)
                    continue;
                waitingFor = current;
                if (current is WaitForSeconds ws)
                {
                    waiting = Wait.Seconds;
                    resumeTime = Time.time + ws.seconds;
                }
                else if (current is WaitForEndOfFrame)
                    waiting = Wait.EndOfFrame;
                else if (current is WaitForFixedUpdate)
                    waiting = Wait.FixedUpdate;
                else if (current is Coroutine || current is AsyncOperation)
                    waiting = Wait.Other;
                else
                {
                    waiting = Wait.NextFrame;
                    yieldFrame = Time.frameCount;
                }
                return;
            }
        }
    }
}
