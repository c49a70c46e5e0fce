// Stand-in for the Unity engine (UnityEngine): the player loop and the host's handle on it
// (frames, posted work, lifecycle bookkeeping, the screen dump and simulated clicks, typing and keys).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        private const double FrameSeconds = 1.0 / 30.0;

        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Behaviour> startQueue = new List<Behaviour>();
        private static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        private static readonly LoopContext context = new LoopContext();
        internal static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>While above 0 (scene building, Instantiate), Awake/OnEnable wait until the objects are complete.</summary>
        internal static int suspend;
        internal static bool inFrame, inEndOfFrame;

        /// <summary>Every Debug.Log/LogWarning/LogError line.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Names of the audio clips played, in order.</summary>
        public static readonly List<string> Played = new List<string>();
        public static bool QuitRequested;

        private sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => EngineHost.Post(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Thread-safe: runs the action on the loop thread at the next frame.</summary>
        public static void Post(Action a) => posted.Enqueue(a);

        /// <summary>Makes the calling thread the loop thread and resets the engine to an empty state.</summary>
        public static void Init()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            suspend = 0;
            inFrame = inEndOfFrame = false;
            foreach (Transform root in roots.ToArray()) DestroyNow(root.gameObject);
            roots.Clear();
            behaviours.Clear();
            startQueue.Clear();
            pendingDestroy.Clear();
            Scheduler.coroutines.Clear();
            Scheduler.invokes.Clear();
            while (posted.TryDequeue(out _)) { }
            Input.Reset();
            Time.Reset();
            clock.Restart();
            SceneManager.Reset();
            PlayerPrefs.Reset();
            lock (Log) Log.Clear();
            Played.Clear();
            QuitRequested = false;
        }

        /// <summary>One frame: time, input, posted work, Start, Update, invokes, coroutines, end of frame.</summary>
        public static void Tick()
        {
            if (inFrame) throw new InvalidOperationException("EngineHost.Tick called inside a frame");
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
            inFrame = true;
            try
            {
                Time.BeginFrame(clock.Elapsed.TotalSeconds);
                Input.BeginFrame();
                for (int n = posted.Count; n > 0 && posted.TryDequeue(out Action a); n--) Guard(a);
                RunStarts();
                // Each frame sends Update and nothing else; unlike Unity, this loop never sends
                // FixedUpdate or LateUpdate.
                foreach (Behaviour b in behaviours.ToArray())
                    if (b.live && b.started && !b.destroyed) Messages.Send(b, "Update");
                Scheduler.RunInvokes();
                Scheduler.Run(false);
                inEndOfFrame = true;
                Scheduler.Run(true);
                SceneManager.LoadPending();
                DestroyPending();
            }
            finally { inFrame = inEndOfFrame = false; }
        }

        /// <summary>Runs frames in real time (about 30 a second) for the given time.</summary>
        public static void RunFor(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            do { TimedTick(); } while (clock.Elapsed.TotalSeconds < end);
        }

        /// <summary>Runs frames until the condition holds (true) or the time is up (false).</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            double end = clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (true)
            {
                if (condition()) return true;
                if (clock.Elapsed.TotalSeconds >= end) return false;
                TimedTick();
            }
        }

        private static void TimedTick()
        {
            double start = clock.Elapsed.TotalSeconds;
            Tick();
            double rest = FrameSeconds - (clock.Elapsed.TotalSeconds - start);
            if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
        }

        private static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Runs host input as Unity's event system would: inside a frame, errors logged.</summary>
        private static void AsInput(Action a)
        {
            bool was = inFrame;
            inFrame = true;
            try { Guard(a); }
            finally { inFrame = was; }
        }

        // ---- lifecycle bookkeeping ----

        /// <summary>Brings every behaviour in the object's subtree in line with its active state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (suspend > 0 || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b) RefreshBehaviour(b);
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            if (suspend > 0 || b.destroyed) return;
            if (!b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Messages.Send(b, "Awake");
                if (b.destroyed) return;
            }
            bool active = b.gameObject.activeInHierarchy;
            bool want = active && b.enabled && b.awoken;
            if (want && !b.live)
            {
                b.live = true;
                if (!b.started && !b.startQueued)
                {
                    b.startQueued = true;
                    startQueue.Add(b);
                }
                Messages.Send(b, "OnEnable");
            }
            else if (!want && b.live)
            {
                b.live = false;
                Messages.Send(b, "OnDisable");
            }
            if (!active && b is MonoBehaviour m) Scheduler.StopAll(m);
        }

        private static void RunStarts()
        {
            Behaviour[] queued = startQueue.ToArray();
            startQueue.Clear();
            foreach (Behaviour b in queued)
            {
                b.startQueued = false;
                if (b.destroyed || b.started || !b.live) continue;
                b.started = true;
                Messages.Send(b, "Start");
            }
        }

        private static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list)
                {
                    if (o is GameObject go) DestroyNow(go);
                    else if (o is Component c) RemoveComponent(c);
                    else o.destroyed = true;
                }
            }
        }

        /// <summary>Destroys the object and its children now: OnDisable, OnDestroy, then fake null.</summary>
        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            var all = new List<GameObject>();
            Subtree(go, all);
            foreach (Behaviour b in all.SelectMany(g => g.components).OfType<Behaviour>().ToArray())
            {
                if (!b.live) continue;
                b.live = false;
                Messages.Send(b, "OnDisable");
            }
            foreach (Behaviour b in all.SelectMany(g => g.components).OfType<Behaviour>().ToArray())
                if (b.awoken) Messages.Send(b, "OnDestroy");
            Transform parent = go.transform.parent;
            (parent is null ? roots : parent.children).Remove(go.transform);
            foreach (GameObject g in all)
            {
                g.destroyed = true;
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour m) Scheduler.Forget(m);
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        private static void Subtree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children) Subtree(child.gameObject, all);
        }

        private static void RemoveComponent(Component c)
        {
            if (c.destroyed || c is Transform) return;
            if (c is Behaviour b)
            {
                if (b.live)
                {
                    b.live = false;
                    Messages.Send(b, "OnDisable");
                }
                if (b.awoken) Messages.Send(b, "OnDestroy");
                behaviours.Remove(b);
                if (b is MonoBehaviour m) Scheduler.Forget(m);
            }
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }

        // ---- the host's view of the screen and its input ----

        /// <summary>The active hierarchy, one object a line, two spaces per depth.</summary>
        public static string DumpScreen()
        {
            var sb = new StringBuilder();
            foreach (Transform root in roots.ToArray())
                if (root.gameObject.activeSelf) Dump(root, 0, sb);
            return sb.ToString();
        }

        private static void Dump(Transform t, int depth, StringBuilder sb)
        {
            GameObject go = t.gameObject;
            sb.Append(' ', depth * 2).Append(go.name);
            string text = go.GetComponent<InputField>()?.text ?? go.GetComponent<Text>()?.text ?? go.GetComponent<TMPro.TMP_Text>()?.text;
            if (text != null) sb.Append(" \"").Append(text.Replace("\r", "").Replace("\n", "\\n")).Append('"');
            Sprite sprite = go.GetComponent<Image>()?.sprite;
            if (sprite != null) sb.Append(" [sprite:").Append(sprite.name).Append(']');
            if (go.components.Any(c => c is IPointerClickHandler && !(c is Selectable s && !s.interactable))) sb.Append(" (button)");
            sb.Append('\n');
            foreach (Transform child in t.children.ToArray())
                if (child.gameObject.activeSelf) Dump(child, depth + 1, sb);
        }

        /// <summary>The active object at a path "Root/Child/Grandchild" as DumpScreen shows it, or null.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            Transform current = roots.FirstOrDefault(r => r.gameObject.activeSelf && r.name == parts[0]);
            for (int i = 1; i < parts.Length && current != null; i++)
                current = current.children.FirstOrDefault(c => c.gameObject.activeSelf && c.name == parts[i]);
            return current?.gameObject;
        }

        private static GameObject FindOrThrow(string path) =>
            Find(path) ?? throw new InvalidOperationException($"No active object at '{path}'");

        /// <summary>A pointer click as Unity's event system delivers it: down, up, then click, each to the
        /// nearest enabled handler on the object or its parents (a Button is such a handler).</summary>
        public static void Click(string path, bool right = false)
        {
            // Unlike Unity's event system, no raycast is made: the object at the path gets the
            // events even if other UI covers it or it is not a raycast target. Down, up and click
            // are also always sent together, so a click is never cancelled by the pointer moving
            // off the pressed object.
            GameObject go = FindOrThrow(path);
            var data = new PointerEventData
            {
                button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left,
                pointerCurrentRaycast = new RaycastResult { gameObject = go },
            };
            IPointerDownHandler down = Handler<IPointerDownHandler>(go);
            IPointerClickHandler click = Handler<IPointerClickHandler>(go);
            data.pointerPress = ((Component)down ?? (Component)click)?.gameObject;
            if (down != null) AsInput(() => down.OnPointerDown(data));
            AsInput(() => Handler<IPointerUpHandler>(go)?.OnPointerUp(data));
            if (click != null) AsInput(() => click.OnPointerClick(data));
        }

        private static T Handler<T>(GameObject go) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (Component c in t.gameObject.components)
                    if (c is T handler && c is Behaviour b && b.isActiveAndEnabled) return handler;
            return null;
        }

        /// <summary>Types into an InputField: sets its text (onValueChanged fires) and ends the edit (onEndEdit).</summary>
        public static void Type(string path, string text)
        {
            InputField field = FindOrThrow(path).GetComponent<InputField>()
                ?? throw new InvalidOperationException($"No InputField at '{path}'");
            if (!field.interactable) throw new InvalidOperationException($"InputField at '{path}' is not interactable");
            AsInput(() => field.text = text);
            AsInput(() => field.onEndEdit.Invoke(field.text));
        }

        /// <summary>Holds the key from the next frame on for the given time (GetKeyDown in that first frame).</summary>
        public static void PressKey(KeyCode key, float seconds = 0.1f) => Input.Press(key, seconds);

        /// <summary>Sends OnApplicationPause(paused) to every active MonoBehaviour.</summary>
        public static void Pause(bool paused)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!(b is MonoBehaviour) || b.destroyed || !b.awoken || !b.gameObject.activeInHierarchy) continue;
                MethodInfo method = Messages.Find(b.GetType(), "OnApplicationPause", 1);
                if (method != null) AsInput(() => Messages.Call(b, method, paused));
            }
        }
    }
}
