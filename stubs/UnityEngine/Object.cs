// Stand-in for Unity's objects, transforms, scripts and coroutines; not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int count;
        [NonSerialized] internal int id = ++count;
        [NonSerialized] internal bool destroyed;

        public virtual string name { get; set; }

        static bool Gone(Object o) => o is null || o.destroyed;

        // A destroyed object equals null.
        public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Accepts only a GameObject, whereas Unity's Destroy also removes a single component; the
        /// stored due time is Engine.time plus t.
        /// </summary>
        public static void Destroy(GameObject obj, float t = 0) => Engine.destroys.Add((obj, Engine.time + t));

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Clone(original, parent, position, rotation);

        // Copies every field of the object, its children and components; references into the
        // original's hierarchy point at the copy's own parts.
        static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>();
            var copy = Copy(source, map);

            foreach (var pair in map)
            {
                for (var type = pair.Key.GetType(); type != typeof(object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(Engine.Members | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        // Copies every field not marked NonSerialized, private ones included,
                        // whereas Unity copies only serialized fields.
                        if (!field.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            var value = field.GetValue(pair.Key);
                            // A reference outside the copied hierarchy, such as a List, ends up
                            // shared by original and copy, whereas Unity gives the copy its own
                            // serialized list.
                            field.SetValue(pair.Value, value != null && map.TryGetValue(value, out var mapped) ? mapped : value);
                        }
                    }
                }
            }

            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent);
            copy.transform.position = position ?? source.transform.position;
            copy.transform.rotation = rotation ?? source.transform.rotation;

            if (Engine.loaded && copy.activeInHierarchy)
            {
                Engine.Activate(copy);
            }

            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;

            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                var made = (Component)Activator.CreateInstance(component.GetType());
                made.go = copy;
                copy.components.Add(made);
                map[component] = made;
            }

            foreach (var child in source.transform.children)
            {
                Copy(child.gameObject, map).transform.SetParent(copy.transform);
            }

            return copy;
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            components.Add(new Transform { go = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string t) => tag == t;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { go = this };
            components.Add(component);

            if (component is MonoBehaviour b && Engine.loaded && activeInHierarchy)
            {
                Engine.Wake(b);
            }

            return component;
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;

            // Turning an object off sends nothing, whereas Unity calls OnDisable on its scripts.
            if (!was && activeInHierarchy && Engine.loaded)
            {
                Engine.Activate(this);
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }

        public bool CompareTag(string t) => go.CompareTag(t);
        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so changing it calls neither OnEnable nor OnDisable, unlike Unity's
        /// enabled property.
        /// </summary>
        public bool enabled = true;
    }

    // The world pose goes through the parent chain; parent scale is ignored.
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        Quaternion local = Quaternion.identity;
        [NonSerialized] Transform up;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Quaternion localRotation { get => local; set => local = value.Normalized(); }
        public Transform parent => up;
        public int childCount => children.Count;

        public Vector3 position
        {
            get => up == null ? localPosition : up.position + up.rotation * localPosition;
            set => localPosition = up == null ? value : Quaternion.Inverse(up.rotation) * (value - up.position);
        }

        public Quaternion rotation
        {
            get => up == null ? local : up.rotation * local;
            set => localRotation = up == null ? value : Quaternion.Inverse(up.rotation) * value.Normalized();
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p)
        {
            var pos = position;
            var rot = rotation;
            up?.children.Remove(this);
            up = p;
            p?.children.Add(this);
            position = pos;
            rotation = rot;
        }

        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Run(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => Engine.Run(this, (IEnumerator)Engine.Send(this, methodName), methodName);

        public void StopCoroutine(string methodName) => Stop(r => r.name == methodName);

        public void StopAllCoroutines() => Stop(r => true);

        void Stop(Func<Coroutine, bool> which)
        {
            foreach (var r in Engine.routines.Where(r => r.owner == this && which(r)))
            {
                r.stopped = true;
            }
        }

        public static void print(object message) => Console.WriteLine(message);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator body;
        internal string name;
        internal bool stopped;
        internal int frame;
        internal double wake;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public static class Debug
    {
        /// <summary>
        /// Draws nothing here, while Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }
}
