// Stand-in for the Unity engine: the objects of the running scene and their messages (Awake,
// OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy and the application
// messages), called by reflection as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scene
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static IEnumerable<GameObject> AllObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in roots.ToArray()) Walk(r, list);
            return list;
        }

        static void Walk(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var c in go.transform.children.ToArray()) Walk(c.gameObject, list);
        }

        internal static IEnumerable<Component> AllActiveComponents()
        {
            return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).Where(c => !c.destroyed);
        }

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogException(e);
        }

        /// <summary>Calls a message on a behaviour, if it has one; a coroutine message is started.</summary>
        internal static void Send(MonoBehaviour mb, string method, params object[] args)
        {
            var m = FindMethod(mb.GetType(), method, args.Length);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, args);
                // Here any message whose method returns IEnumerator is started as a coroutine,
                // Awake and Update included; Unity runs only some messages, such as Start, as
                // coroutines and does not do so for Awake or Update.
                if (r is IEnumerator routine && !mb.destroyed) mb.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
            toStart.Add(mb);
        }

        static void WakeTree(GameObject go)
        {
            if (!go.activeSelf || go.destroyed) return;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed || !go.activeInHierarchy) continue;
                if (!mb.awoken) Wake(mb);
                else if (mb.enabled) Send(mb, "OnEnable");
            }
            foreach (var child in go.transform.children.ToArray()) WakeTree(child.gameObject);
        }

        static void SleepTree(GameObject go)
        {
            if (!go.activeSelf) return;
            foreach (var c in go.components.ToArray().Reverse())
                if (c is MonoBehaviour mb && mb.awoken && mb.enabled && !mb.destroyed) Send(mb, "OnDisable");
            foreach (var child in go.transform.children.ToArray()) SleepTree(child.gameObject);
        }

        /// <summary>Sends the enable or disable messages after an object's activity in the scene changed.</summary>
        internal static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) WakeTree(go);
            else SleepTree(go);
        }

        internal static void WakeAll(GameObject go)
        {
            if (go.activeInHierarchy) WakeTree(go);
        }

        internal static void StartPending()
        {
            while (true)
            {
                var ready = toStart.Where(mb => mb.destroyed || mb.isActiveAndEnabled).ToList();
                if (ready.Count == 0) return;
                foreach (var mb in ready)
                {
                    toStart.Remove(mb);
                    if (mb.destroyed || mb.started) continue;
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }

        internal static void Broadcast(string method, params object[] args)
        {
            foreach (var c in AllActiveComponents().ToArray())
                if (c is MonoBehaviour mb && mb.awoken && mb.enabled && !mb.destroyed && (method != "Update" && method != "FixedUpdate" && method != "LateUpdate" || mb.started))
                    Send(mb, method, args);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void ProcessDestroys()
        {
            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.Value > Time.time) continue;
                destroyQueue.Remove(entry);
                DestroyNow(entry.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) SleepTree(go);
                DestroyTree(go);
                var p = go.transform.parentRef;
                if (p != null) p.children.Remove(go.transform);
                else roots.Remove(go);
                go.transform.parentRef = null;
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject; Unity refuses to
                // destroy a Transform and logs an error instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.isActiveAndEnabled) Send(mb, "OnDisable");
                    Send(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go.components.ToArray().Reverse())
                if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
        }

        internal static void Clear()
        {
            foreach (var r in roots.ToArray()) DestroyNow(r);
            roots.Clear();
            toStart.Clear();
            destroyQueue.Clear();
        }
    }
}
