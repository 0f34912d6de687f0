// Stand-in for Unity's player: the scene's roots, the messages sent in Unity's order (Awake/OnEnable,
// Start, FixedUpdate, Update, coroutines, tweens, LateUpdate, deferred Destroy with OnDisable/OnDestroy),
// and the frame loop at real speed (about 60 frames a second).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    internal static class Scene
    {
        internal static readonly List<Transform> Roots = new List<Transform>();
        private static readonly List<Behaviour> Behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Object> Doomed = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Steps run each frame after the coroutines (DOTween and Spine advance here).</summary>
        internal static readonly List<Action> TweenSteps = new List<Action>();

        /// <summary>Steps run at the start of each frame, before Start and Update (input).</summary>
        internal static readonly List<Action> InputSteps = new List<Action>();

        /// <summary>Steps run at the end of each frame (input resets).</summary>
        internal static readonly List<Action> EndSteps = new List<Action>();

        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static double sLastFrame, sFixedClock;
        internal static int FrameCount;

        internal static double Now => Clock.Elapsed.TotalSeconds;

        internal static void AddRoot(GameObject go)
        {
            if (!Roots.Contains(go.transform)) Roots.Add(go.transform);
            SetInScene(go, true);
        }

        internal static void RemoveRoot(GameObject go) => Roots.Remove(go.transform);

        internal static void SetInScene(GameObject go, bool value)
        {
            go.inScene = value;
            foreach (var child in go.transform.children) SetInScene(child.gameObject, value);
        }

        // ---- messages ----

        internal static void Send(Component c, string message)
        {
            var method = FindMessage(c.GetType(), message);
            if (method == null) return;
            try
            {
                method.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static MethodInfo FindMessage(Type type, string message)
        {
            if (Messages.TryGetValue((type, message), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            Messages[(type, message)] = found;
            return found;
        }

        /// <summary>A component added to an active object: Awake, then OnEnable.</summary>
        internal static void Activate(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (!Behaviours.Contains(b)) Behaviours.Add(b);
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.enabledCalled && b.gameObject.activeInHierarchy && !b.destroyed)
            {
                b.enabledCalled = true;
                Send(b, "OnEnable");
            }
        }

        private static void Deactivate(Component c)
        {
            if (c is Behaviour b && b.enabledCalled)
            {
                b.enabledCalled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy) return;
            if (b.enabled) Activate(b);
            else Deactivate(b);
        }

        /// <summary>Recomputes activeInHierarchy below an object and sends Awake/OnEnable or OnDisable.</summary>
        internal static void RefreshActive(GameObject go)
        {
            var parent = go.transform.parentTransform;
            bool parentActive = parent == null ? go.inScene : parent.gameObject.activeInHierarchy;
            Refresh(go, parentActive);
        }

        private static void Refresh(GameObject go, bool parentActive)
        {
            bool now = parentActive && go.activeSelf && go.inScene && !go.destroyed;
            bool was = go.activeInHierarchy;
            go.activeInHierarchy = now;
            if (now && !was)
                foreach (var c in go.components.ToArray()) Activate(c);
            else if (!now && was)
            {
                foreach (var c in go.components.ToArray()) Deactivate(c);
                Coroutines.RemoveAll(r => r.owner.gameObject == go);
            }
            foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject, now);
        }

        // ---- destroy ----

        internal static void DeferDestroy(Object obj)
        {
            if (!Doomed.Contains(obj)) Doomed.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                go.activeSelf = false;
                Refresh(go, false);
                MarkDestroyed(go);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                else RemoveRoot(go);
            }
            else if (obj is Component c)
            {
                Deactivate(c);
                if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is Behaviour bb) Behaviours.Remove(bb);
            }
            else obj.destroyed = true;
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
            foreach (var c in go.components)
            {
                if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
                c.destroyed = true;
                if (c is Behaviour bb) Behaviours.Remove(bb);
            }
            go.destroyed = true;
            Coroutines.RemoveAll(r => r.owner.gameObject == go);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // Unity refuses to start a coroutine on an inactive object and logs an error; this
            // stub starts it anyway, runs it to its first yield, and StepCoroutines drops it on
            // the next frame when its owner is still inactive.
            var co = new Coroutine { owner = owner, routine = routine };
            if (Step(co)) Coroutines.Add(co);
            return co;
        }

        /// <summary>Runs the routine to its next yield; false when it has ended.</summary>
        private static bool Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            // Only WaitForSecondsRealtime delays a routine in this stub; any other yielded value
            // resumes it on the next frame. That includes null, WaitForSeconds, a nested
            // IEnumerator or a Coroutine. In Unity, WaitForSeconds waits in scaled time, and a
            // yielded IEnumerator or Coroutine waits until that routine ends.
            co.resumeAt = co.routine.Current is WaitForSecondsRealtime w ? Now + w.seconds : 0;
            return true;
        }

        private static void StepCoroutines()
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (!Coroutines.Contains(co) || co.resumeAt > Now) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                {
                    Coroutines.Remove(co);
                    continue;
                }
                if (!Step(co)) Coroutines.Remove(co);
            }
        }

        // ---- the frame ----

        private static bool Live(Behaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        private static void Guard(Action step)
        {
            try
            {
                step();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Runs one frame; <paramref name="input"/> runs in its input phase (console commands).</summary>
        internal static void Frame(Action input = null)
        {
            double now = Now;
            // The first frame uses 1/60 second, and a long gap between frames counts as at most
            // 0.1 second. Because of this cap, a two-second stall in real time advances deltaTime
            // and the fixed-step clock by only 0.1 second.
            float dt = sLastFrame == 0 ? 1f / 60 : (float) Math.Min(now - sLastFrame, 0.1);
            sLastFrame = now;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            FrameCount++;

            foreach (var step in InputSteps.ToArray()) Guard(step);
            if (input != null) Guard(input);

            foreach (var b in Behaviours.ToArray())
                if (!b.started && Live(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }

            sFixedClock += dt * Time.timeScale;
            while (sFixedClock >= Time.fixedDeltaTime)
            {
                sFixedClock -= Time.fixedDeltaTime;
                foreach (var b in Behaviours.ToArray())
                    if (b.started && Live(b)) Send(b, "FixedUpdate");
            }

            foreach (var b in Behaviours.ToArray())
                if (b.started && Live(b)) Send(b, "Update");
            StepCoroutines();
            foreach (var step in TweenSteps.ToArray()) Guard(step);
            foreach (var b in Behaviours.ToArray())
                if (b.started && Live(b)) Send(b, "LateUpdate");

            while (Doomed.Count > 0)
            {
                var obj = Doomed[0];
                Doomed.RemoveAt(0);
                DestroyNow(obj);
            }
            foreach (var step in EndSteps.ToArray()) Guard(step);

            double next = sLastFrame + 1.0 / 60;
            double wait = next - Now;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
        }

        /// <summary>Runs frames for that many seconds of real time.</summary>
        internal static void RunFor(double seconds)
        {
            double end = Now + seconds;
            do Frame();
            while (Now < end);
        }
    }
}
