using System;
using System.Collections.Generic;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// A message that any number of listeners receive, in the order they were added.
    /// </summary>
    public class Signal
    {
        private readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action listener)
        {
            listeners.Add(listener);
        }

        public void RemoveListener(Action listener)
        {
            listeners.Remove(listener);
        }

        public void Dispatch()
        {
            foreach (var listener in listeners.ToArray())
            {
                listener();
            }
        }
    }

    public class Signal<T>
    {
        private readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> listener)
        {
            listeners.Add(listener);
        }

        public void RemoveListener(Action<T> listener)
        {
            listeners.Remove(listener);
        }

        public void Dispatch(T arg)
        {
            foreach (var listener in listeners.ToArray())
            {
                listener(arg);
            }
        }
    }

    /// <summary>
    /// A message with two arguments; only fields of this type are declared so far.
    /// </summary>
    public class Signal<T1, T2>
    {
    }
}
