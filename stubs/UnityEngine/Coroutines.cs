// Stand-in for the Unity engine (UnityEngine.Coroutine, YieldInstruction, WaitForSeconds …, AsyncOperation): what coroutines yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator Routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, atEndOfFrame;
        internal int waitFrame = -1;
        internal float waitTime = -1f;
        internal object waitFor;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1f;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _done;
        public bool isDone => _done;
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// A handler added after Complete is never called in this stub; Unity calls it at once when
        /// the operation is already done.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            _done = true;
            try { completed?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
