// Stand-in for UnityEngine.Events (Unity engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Persistent listeners run before runtime ones, and cloning rebinds each persistent listener
    /// whose target object appears in the clone map.
    /// </summary>
    public delegate void UnityAction();

    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> m_persistent = new List<UnityAction>();
        [NonSerialized] private List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_calls.Add(call);
        public void RemoveListener(UnityAction call) => m_calls.Remove(call);
        public void AddPersistentListener(UnityAction call) => m_persistent.Add(call);

        public void Invoke()
        {
            foreach (var call in m_persistent.ToArray()) call();
            foreach (var call in m_calls.ToArray()) call();
        }

        internal UnityEvent CloneFor(Dictionary<object, object> map)
        {
            var clone = (UnityEvent)Activator.CreateInstance(GetType(), true);
            foreach (var call in m_persistent)
                clone.m_persistent.Add(call.Target is Object o && map.TryGetValue(o, out var target)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, call.Method)
                    : call);
            return clone;
        }
    }
}
