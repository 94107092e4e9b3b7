// Stand-in for the Unity engine: the player loop. The host (examples/Player, or a test) loads the
// main scene and runs frames of 1/60 s; time moves only when it does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameLength = 1f / 60f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Host
    {
        /// <summary>Called once a frame after the coroutines, as the tween and animation packages update.</summary>
        internal static event Action LateFrame;

        public static bool Quitting { get; internal set; }

        public static string ScenesFolder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Scenes"); }
        }

        /// <summary>Loads a scene file (src/Scenes) and wakes its objects, as the engine does at start.</summary>
        public static void LoadScene(string name)
        {
            var roots = Prefabs.LoadScene(Path.Combine(ScenesFolder, name + ".json"));
            foreach (var go in roots) Scene.WakeAll(go);
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Frame()
        {
            if (Quitting) return;
            Time.frameCount++;
            Time.deltaTime = Time.FrameLength * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += Time.FrameLength;

            foreach (var answer in answers.ToArray())
            {
                answers.Remove(answer);
                answer();
            }
            Scene.StartPending();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Scene.Broadcast("FixedUpdate");
            }
            Scene.Broadcast("Update");
            Invokes.Run();
            Coroutines.Resume(false);
            LateFrame?.Invoke();
            Scene.Broadcast("LateUpdate");
            Coroutines.Resume(true);
            Scene.ProcessDestroys();
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.FrameLength);
            for (int i = 0; i < frames && !Quitting; i++) Frame();
        }

        /// <summary>Presses a key for one frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
            Frame();
        }

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void Pause(bool paused)
        {
            if (paused)
            {
                Scene.Broadcast("OnApplicationFocus", false);
                Scene.Broadcast("OnApplicationPause", true);
            }
            else
            {
                Scene.Broadcast("OnApplicationPause", false);
                Scene.Broadcast("OnApplicationFocus", true);
            }
        }

        /// <summary>The active object at a path from a root, or at the end of a path, or of that name.</summary>
        public static GameObject Find(string path)
        {
            return GameObject.Find(path) ?? Scene.AllObjects().FirstOrDefault(g => g.activeInHierarchy && FullPath(g).EndsWith("/" + path));
        }

        /// <summary>
        /// Taps the button at a path from a root, or on the object of that unique name; the reason
        /// why not, when no finger could reach it: scaled to zero, or under a backdrop drawn after it.
        /// </summary>
        public static string Click(string path)
        {
            var go = Find(path);
            if (go == null) return "no active object " + path;
            var button = go.GetComponent<UI.Button>();
            if (button == null) return path + " is no button";
            if (!button.IsInteractable()) return path + " is not interactable";
            if (ScaledAway(go.transform)) return path + " is scaled to zero";
            var order = DrawOrder();
            var cover = order.Skip(order.IndexOf(go) + 1).LastOrDefault(g =>
                g.transform is RectTransform rt && rt.stretched && g.GetComponent<UI.Image>() != null && !ScaledAway(g.transform));
            if (cover != null) return path + " is covered by " + FullPath(cover);
            button.onClick.Invoke();
            return null;
        }

        static bool ScaledAway(Transform t)
        {
            for (; t != null; t = t.parent)
                if (t.localScale.x == 0 || t.localScale.y == 0) return true;
            return false;
        }

        /// <summary>The active objects as they are drawn: the canvases by their sorting order, each in its hierarchy's order.</summary>
        static List<GameObject> DrawOrder()
        {
            var order = new List<GameObject>();
            void Add(GameObject go)
            {
                if (!go.activeSelf) return;
                order.Add(go);
                foreach (var child in go.transform.children) Add(child.gameObject);
            }
            foreach (var root in Scene.roots.OrderBy(r => r.GetComponent<Canvas>()?.sortingOrder ?? int.MinValue)) Add(root);
            return order;
        }

        static string FullPath(GameObject go)
        {
            var t = go.transform;
            string path = t.name;
            for (t = t.parent; t != null; t = t.parent) path = t.name + "/" + path;
            return path;
        }

        /// <summary>What the screen holds: every active object under the scene's roots that have children.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (var root in Scene.roots.ToArray())
                if (root.activeInHierarchy && root.transform.childCount > 0) Describe(root, 0, sb);
            return sb.ToString();
        }

        static void Describe(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeSelf) return;
            sb.Append(' ', depth * 2).Append(go.name);
            var p = go.transform.localPosition;
            if (p != Vector3.zero) sb.AppendFormat(" ({0:0.##}, {1:0.##})", p.x, p.y);
            var scale = go.transform.localScale;
            if (scale == Vector3.zero) sb.Append(" hidden");
            else if (scale != Vector3.one) sb.AppendFormat(scale.x == scale.y ? " scale {0:0.###}" : " scale ({0:0.###}, {1:0.###})", scale.x, scale.y);
            var sprite = go.GetComponent<UI.Image>()?.sprite ?? go.GetComponent<SpriteRenderer>()?.sprite;
            if (sprite != null) sb.Append(" sprite ").Append(sprite.name);
            var text = go.GetComponent<UI.Text>();
            if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            var input = go.GetComponent<UI.InputField>();
            if (input != null) sb.Append(" input \"").Append(input.text).Append('"');
            var button = go.GetComponent<UI.Button>();
            if (button != null) sb.Append(button.IsInteractable() ? " [button]" : " [button off]");
            sb.AppendLine();
            foreach (var child in go.transform.children.ToArray()) Describe(child.gameObject, depth + 1, sb);
        }

        /// <summary>Sends the quit message, destroys every object and ends the run.</summary>
        internal static void Quit()
        {
            if (Quitting) return;
            Scene.Broadcast("OnApplicationQuit");
            Scene.Clear();
            Quitting = true;
            WWW.WaitAll();
        }

        /// <summary>For tests: ends the run and starts a new one from nothing, with the clock at zero.</summary>
        public static void Reset()
        {
            Scene.Clear();
            Coroutines.running.Clear();
            Invokes.Clear();
            answers.Clear();
            WWW.WaitAll();
            ResetHandlers?.Invoke();
            Quitting = false;
            Time.time = Time.realtimeSinceStartup = Time.fixedTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            DG.Tweening.DOTween.timeScale = 1f;
        }

        static readonly List<Action> answers = new List<Action>();

        /// <summary>An outside service's answer, which arrives at the start of the next frame.</summary>
        internal static void NextFrame(Action answer)
        {
            answers.Add(answer);
        }

        /// <summary>Packages of the stand-in that keep state for one run clear it here.</summary>
        internal static event Action ResetHandlers;

        internal static void OnReset(Action a)
        {
            ResetHandlers += a;
        }
    }
}
