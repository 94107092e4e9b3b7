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

    public class Signal<T1, T2>
    {
        private readonly List<Action<T1, T2>> listeners = new List<Action<T1, T2>>();

        public void AddListener(Action<T1, T2> listener)
        {
            listeners.Add(listener);
        }

        public void RemoveListener(Action<T1, T2> listener)
        {
            listeners.Remove(listener);
        }

        public void Dispatch(T1 arg1, T2 arg2)
        {
            foreach (var listener in listeners.ToArray())
            {
                listener(arg1, arg2);
            }
        }
    }
}
