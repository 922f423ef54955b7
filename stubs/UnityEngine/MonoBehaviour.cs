// Stand-in for UnityEngine.MonoBehaviour, coroutines and yield instructions (Unity engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines run on a stack of enumerators. StartCoroutine runs the first step at once, and a
    /// yielded enumerator runs in place. Yielding an unfinished Coroutine waits until that one
    /// finishes. Any other yield parks the coroutine in EngineHost.s_waiting with a wait kind and a
    /// frame number.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal List<Coroutine> m_coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!m_gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = this };
            co.m_stack.Push(routine);
            m_coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var co in m_coroutines.ToArray()) co.Stop();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal List<Coroutine> m_waiters = new List<Coroutine>();
        internal bool m_done;
        internal int m_kind, m_frame;
        internal AsyncOperation m_op;


        internal void Step()
        {
            m_kind = 0;
            while (!m_done)
            {
                var top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineHost.LogException(e); Stop(); return; }
                if (m_done) return;
                if (!more)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
                if (y is Coroutine c)
                {
                    if (c.m_done) continue;
                    c.m_waiters.Add(this);
                    return;
                }
                if (y is AsyncOperation op && op.isDone) continue;
                m_op = y as AsyncOperation;
                m_kind = y is WaitForEndOfFrame ? 2 : m_op != null ? 3 : 1;
                m_frame = Time.frameCount;
                EngineHost.s_waiting.Add(this);
                return;
            }
        }

        internal void Stop()
        {
            m_done = true;
            m_stack.Clear();
            m_owner.m_coroutines.Remove(this);
        }

        void Finish()
        {
            Stop();
            foreach (var w in m_waiters.ToArray()) if (!w.m_done) w.Step();
            m_waiters.Clear();
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => m_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private readonly int m_frame = Time.frameCount;
        /// <summary>
        /// Done on any later frame, whereas in Unity isDone follows the real operation.
        /// </summary>
        public bool isDone => Time.frameCount > m_frame;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
