// Stand-in for the Unity components that the game sets and reads; not the engine: nothing is
// drawn or heard, and agents walk straight.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }

        public bool Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop, mute, playOnAwake = true;

        /// <summary>
        /// Only Play and Stop change this, so it stays true after a clip that does not loop has
        /// ended, unlike Unity.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class LineRenderer : Component
    {
        public bool enabled = true;
        [NonSerialized] readonly List<Vector3> points = new List<Vector3>();

        public void SetPosition(int index, Vector3 position)
        {
            while (points.Count <= index)
            {
                points.Add(Vector3.zero);
            }

            points[index] = position;
        }

        public Vector3 GetPosition(int index) => points[index];
    }

    public class ParticleSystem : Component
    {
    }

    public class AnimationCurve
    {
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5;
        public float aspect = 1;

        /// <summary>
        /// Always projects as an orthographic camera, whatever orthographic holds.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 p) => transform.position +
            transform.rotation * new Vector3((p.x - .5f) * 2 * orthographicSize * aspect, (p.y - .5f) * 2 * orthographicSize, p.z);
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount;
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        Vector3? destination;

        /// <summary>
        /// Always true here, and Step ignores stoppingDistance and walks right onto the
        /// destination.
        /// </summary>
        public bool isOnNavMesh => true;

        public float remainingDistance => destination == null ? 0 : Flat(destination.Value - transform.position).magnitude;

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        internal void Step()
        {
            if (!enabled || isStopped || destination == null)
            {
                return;
            }

            var left = Flat(destination.Value - transform.position);
            float reach = speed * Time.deltaTime;
            transform.position += left.magnitude <= reach ? left : left.normalized * reach;
        }
    }
}
