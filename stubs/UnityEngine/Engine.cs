// Stand-in for the Unity player loop (not the engine): loads the scene built in code, plays
// simulated frames and empties the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<(GameObject obj, double due)> destroys = new List<(GameObject, double)>();
        internal static bool loaded;
        static int frame;

        public static double time { get; private set; }

        public static void Load()
        {
            loaded = true;

            foreach (var go in objects.Where(o => o.transform.parent == null && o.activeInHierarchy).ToList())
            {
                Activate(go);
            }
        }

        public static void Clear()
        {
            objects.Clear();
            routines.Clear();
            destroys.Clear();
            Physics.touching.Clear();
            loaded = false;
            frame = 0;
            time = 0;
        }

        internal static IEnumerable<Component> Live() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components);

        public static void Seconds(float seconds) => Frames((int)Math.Round(seconds / Time.deltaTime));

        // Each frame: pending Starts, physics, agents, coroutines that are due, then due destroys.
        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                frame++;
                // Time here is exactly frame × 0.02, whereas Unity's time follows the real length
                // of each frame.
                time = frame * (double)Time.deltaTime;
                var live = Live().ToList();

                foreach (var b in live.OfType<MonoBehaviour>().Where(b => b.awoken && b.enabled && !b.started))
                {
                    b.started = true;

                    if (Send(b, "Start") is IEnumerator e)
                    {
                        b.StartCoroutine(e);
                    }
                }

                Physics.Step(live);

                foreach (var agent in live.OfType<NavMeshAgent>())
                {
                    agent.Step();
                }

                foreach (var r in routines.ToList().Where(r => !r.stopped && frame >= r.frame && time >= r.wake - 1e-4))
                {
                    Advance(r);
                }

                routines.RemoveAll(r => r.stopped);

                // Destroy takes effect only in a later simulated frame once the due time is
                // reached, whereas Unity removes an object with zero delay at the end of the
                // current frame.
                foreach (var d in destroys.Where(d => d.due <= time + 1e-4).ToList())
                {
                    destroys.Remove(d);
                    Remove(d.obj);
                }
            }
        }

        static void Remove(GameObject go)
        {
            foreach (var child in go.transform.children.ToList())
            {
                Remove(child.gameObject);
            }

            go.transform.parent?.children.Remove(go.transform);
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            objects.Remove(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
            {
                Wake(b);
            }

            foreach (var child in go.transform.children.Where(c => c.gameObject.activeSelf).ToList())
            {
                Activate(child.gameObject);
            }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }

            if (b.enabled)
            {
                Send(b, "OnEnable");
            }
        }

        internal static object Send(Component c, string method, params object[] args) =>
            c.GetType().GetMethod(method, Members)?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);

        internal static void SendAll(GameObject go, string method, object arg)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
            {
                Send(b, method, arg);
            }
        }

        internal static Coroutine Run(MonoBehaviour owner, IEnumerator body, string name)
        {
            var r = new Coroutine { owner = owner, body = body, name = name };
            routines.Add(r);
            Advance(r);
            return r;
        }

        static void Advance(Coroutine r)
        {
            // Coroutines stop here only when their owner is destroyed; in Unity, deactivating the
            // owner's GameObject also stops them.
            if (r.owner.destroyed || !r.body.MoveNext())
            {
                r.stopped = true;
                return;
            }

            r.frame = frame + 1;
            r.wake = r.body.Current is WaitForSeconds w ? time + w.seconds : 0;
        }
    }
}
