// Stands in for the Unity engine: the player loop (frame order, script messages, coroutines, deferred destroys) and Time.
//
// How a host drives it:
//   UnityEngine.PlayerLoop.RunFrame();                    one frame, in Unity's order: Start (newly added scripts),
//                                                          FixedUpdate (0..n times on fixed steps of Time.fixedDeltaTime),
//                                                          Update, coroutines, LateUpdate, OnPreRender/OnPostRender of
//                                                          the scripts on camera objects, OnGUI (once, as a Repaint event),
//                                                          WaitForEndOfFrame coroutines,
//                                                          then the objects Destroy queued. When Application.targetFrameRate
//                                                          is set, RunFrame first waits out the rest of the frame time.
//   UnityEngine.PlayerLoop.QuitRequested                  true once the code has called Application.Quit().
//   UnityEngine.PlayerLoop.SendApplicationPause(bool) / SendApplicationFocus(bool) / SendApplicationQuit()
//                                                          send those messages to every script on an active object
//                                                          (SendApplicationQuit also saves PlayerPrefs, as Unity does).
// Awake and OnEnable run inside AddComponent / new GameObject(name, types) / SetActive(true), as in Unity.
// Settings (environment variables, read when used): see Application.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> sDestroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> sMessages = new Dictionary<string, MethodInfo>();
        private static readonly Type[] sBoolArg = { typeof(bool) };

        public static bool QuitRequested
        {
            get { return Application.quitRequested; }
        }

        public static void RunFrame()
        {
            Time.BeginFrame();
            RunStarts();
            while (Time.BeginFixedStep())
            {
                foreach (MonoBehaviour b in Live())
                    if (b.started)
                        Call(b, "FixedUpdate");
                Time.EndFixedStep();
            }
            RunStarts();
            foreach (MonoBehaviour b in Live())
                Call(b, "Update");
            ResumeCoroutines(false);
            foreach (MonoBehaviour b in Live())
                Call(b, "LateUpdate");
            Render();
            foreach (MonoBehaviour b in Live())
                Call(b, "OnGUI");
            ResumeCoroutines(true);
            RunDestroys();
        }

        public static void SendApplicationPause(bool paused)
        {
            SendAll("OnApplicationPause", paused);
        }

        public static void SendApplicationFocus(bool focused)
        {
            SendAll("OnApplicationFocus", focused);
        }

        public static void SendApplicationQuit()
        {
            foreach (MonoBehaviour b in sBehaviours.ToArray())
                if (!b.destroyed && b.go.activeInHierarchy)
                    Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        private static void SendAll(string message, bool value)
        {
            foreach (MonoBehaviour b in sBehaviours.ToArray())
                if (!b.destroyed && b.go.activeInHierarchy)
                    Invoke(b, Find(b.GetType(), message, sBoolArg), new object[] { value });
        }

        private static List<MonoBehaviour> Live()
        {
            return sBehaviours.FindAll(b => !b.destroyed && b.enabled && b.go.activeInHierarchy);
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour b in Live())
            {
                if (b.started || !b.awoken)
                    continue;
                b.started = true;
                Call(b, "Start");
            }
        }

        private static void Render()
        {
            // Nothing is drawn in this stub; the pass only sends OnPreRender and OnPostRender,
            // whereas Unity renders each camera between them.
            List<Camera> cameras = new List<Camera>();
            foreach (GameObject go in Objects.ToArray())
            {
                Camera cam = go.GetComponent<Camera>();
                if (cam != null && cam.isActiveAndEnabled)
                    cameras.Add(cam);
            }
            cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
            foreach (Camera cam in cameras)
            {
                foreach (MonoBehaviour b in cam.GetComponents<MonoBehaviour>())
                    if (b.isActiveAndEnabled)
                        Call(b, "OnPreRender");
                foreach (MonoBehaviour b in cam.GetComponents<MonoBehaviour>())
                    if (b.isActiveAndEnabled)
                        Call(b, "OnPostRender");
            }
        }

        // ---------- scripts ----------

        internal static void Added(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null)
                return;
            sBehaviours.Add(b);
            if (b.go.activeInHierarchy)
                Wake(b);
        }

        private static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.destroyed)
                Call(b, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.destroyed)
                    continue;
                if (active)
                    Wake(b);
                else
                {
                    if (b.enabled && b.awoken)
                        Call(b, "OnDisable");
                    b.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    ActiveChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour c, bool enabled)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || b.destroyed || !b.awoken || !b.go.activeInHierarchy)
                return;
            Call(b, enabled ? "OnEnable" : "OnDisable");
        }

        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            // Only a method whose parameter count equals the argument count is called. A receiver
            // with no parameters therefore never gets SendMessage's call here, whereas Unity also
            // calls it.
            for (Type t = b.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == message && m.GetParameters().Length == args.Length)
                    {
                        Invoke(b, m, args);
                        return;
                    }
        }

        private static void Call(MonoBehaviour b, string message)
        {
            object r = Invoke(b, Find(b.GetType(), message, Type.EmptyTypes), null);
            IEnumerator routine = r as IEnumerator;
            if (routine != null && !b.destroyed)
                b.StartCoroutine(routine);
        }

        private static object Invoke(MonoBehaviour b, MethodInfo m, object[] args)
        {
            if (m == null)
                return null;
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>A message as Unity finds it: an instance method of that name, public or not, inherited ones included.</summary>
        private static MethodInfo Find(Type type, string message, Type[] args)
        {
            string key = type.AssemblyQualifiedName + ":" + message + ":" + args.Length;
            MethodInfo m;
            if (sMessages.TryGetValue(key, out m))
                return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
            sMessages[key] = m;
            return m;
        }

        // ---------- coroutines ----------

        internal static void Step(Coroutine c)
        {
            c.stepFrame = Time.frameCount;
            c.stepAtEnd = sAtEndOfFrame;
            object y;
            try
            {
                if (!c.routine.MoveNext())
                {
                    End(c);
                    return;
                }
                y = c.routine.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                End(c);
                return;
            }
            IEnumerator nested = y as IEnumerator;
            if (nested != null && !(y is CustomYieldInstruction))
                y = c.owner.StartCoroutine(nested);
            Coroutine child = y as Coroutine;
            if (child != null && !child.done)
                child.waiter = c;
            WaitForSeconds wait = y as WaitForSeconds;
            if (wait != null)
                c.resumeAt = Time.time + wait.seconds;
            c.wait = y;
        }

        /// <summary>A routine that ran to its end resumes the one that yielded it at once, as in Unity.</summary>
        private static void End(Coroutine c)
        {
            c.Finish();
            Coroutine w = c.waiter;
            c.waiter = null;
            if (w != null && !w.done && !w.owner.destroyed)
                Step(w);
        }

        private static bool sAtEndOfFrame;

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object y = c.wait;
            if (y is WaitForEndOfFrame)
                return endOfFrame && !(c.stepFrame == Time.frameCount && c.stepAtEnd);
            if (endOfFrame || c.stepFrame == Time.frameCount)
                return false;
            if (y is WaitForSeconds)
                return Time.time >= c.resumeAt;
            if (y is Coroutine)
                return ((Coroutine)y).done;
            if (y is CustomYieldInstruction)
                return !((CustomYieldInstruction)y).keepWaiting;
            if (y is AsyncOperation)
                return ((AsyncOperation)y).isDone;
            return true;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            sAtEndOfFrame = endOfFrame;
            foreach (MonoBehaviour b in sBehaviours.ToArray())
            {
                if (b.destroyed || !b.go.activeInHierarchy)
                    continue;
                foreach (Coroutine c in b.coroutines.ToArray())
                    if (!c.done && Ready(c, endOfFrame))
                        Step(c);
            }
            sAtEndOfFrame = false;
        }

        // ---------- destroy ----------

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (!Object.IsNull(obj))
                sDestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> e in sDestroyQueue.ToArray())
            {
                if (e.Value > Time.time)
                    continue;
                sDestroyQueue.Remove(e);
                DestroyNow(e.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
                return;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                for (int i = go.components.Count - 1; i > 0; i--)
                    DestroyNow(go.components[i]);
                go.transform.parent = null;
                go.transform.destroyed = true;
                Objects.Remove(go);
            }
            else if (c is Transform)
            {
                // Destroying a Transform destroys its whole GameObject in this stub, whereas Unity
                // logs an error and destroys nothing.
                DestroyNow(c.gameObject);
                return;
            }
            else if (c != null)
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null)
                {
                    if (b.awoken && b.enabled && b.go.activeInHierarchy)
                        Call(b, "OnDisable");
                    if (b.awoken)
                        Call(b, "OnDestroy");
                    b.StopAllCoroutines();
                    sBehaviours.Remove(b);
                }
                c.go.components.Remove(c);
            }
            obj.destroyed = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object wait;
        internal Coroutine waiter;
        internal float resumeAt;
        internal int stepFrame;
        internal bool stepAtEnd;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Holds(IEnumerator r)
        {
            return routine == r;
        }

        internal void Finish()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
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

    /// <summary>A yield that holds its coroutine while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone is always true and progress always 1 here, so a yielded AsyncOperation resumes on
        /// the next frame; Unity reports the operation's real state.
        /// </summary>
        public bool isDone
        {
            get { return true; }
        }

        public float progress
        {
            get { return 1f; }
        }
    }

    /// <summary>
    /// This stub has no timeScale, so time and deltaTime always follow real time, capped only by
    /// maximumDeltaTime.
    /// </summary>
    public static class Time
    {
        private static readonly Stopwatch sClock = Stopwatch.StartNew();
        private static double sLastFrame;
        private static float sTime, sDelta, sSmooth, sUnscaled, sFixedTime;
        private static bool sInFixed;

        public static float time
        {
            get { return sInFixed ? sFixedTime : sTime; }
        }

        public static float deltaTime
        {
            get { return sInFixed ? fixedDeltaTime : sDelta; }
        }

        public static float smoothDeltaTime
        {
            get { return sSmooth; }
        }

        public static float unscaledDeltaTime
        {
            get { return sUnscaled; }
        }

        public static float fixedTime
        {
            get { return sFixedTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        public static float realtimeSinceStartup
        {
            get { return (float)sClock.Elapsed.TotalSeconds; }
        }

        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            int target = Application.targetFrameRate;
            if (target > 0 && frameCount > 0)
            {
                double wait = sLastFrame + 1.0 / target - sClock.Elapsed.TotalSeconds;
                if (wait > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            double now = sClock.Elapsed.TotalSeconds;
            sUnscaled = frameCount == 0 ? fixedDeltaTime : (float)(now - sLastFrame);
            sLastFrame = now;
            sDelta = Math.Min(sUnscaled, maximumDeltaTime);
            sSmooth = frameCount == 0 ? sDelta : sSmooth + (sDelta - sSmooth) * 0.2f;
            sTime += sDelta;
            frameCount++;
        }

        internal static bool BeginFixedStep()
        {
            if (sFixedTime + fixedDeltaTime > sTime)
                return false;
            sFixedTime += fixedDeltaTime;
            sInFixed = true;
            return true;
        }

        internal static void EndFixedStep()
        {
            sInFixed = false;
        }
    }
}
