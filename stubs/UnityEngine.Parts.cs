// Stand-in for the parts of the Unity engine that the scripts use beside the scene (UnityEngine and its
// AI, SceneManagement, Serialization and UI namespaces): plain math, keys, physics with sphere colliders,
// a straight-line NavMeshAgent, and components that only keep what they are given.
// Written from the scripts' calls; not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        internal float magnitude => MathF.Sqrt(Dot(this, this));
        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        internal static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var axis = new Vector3(q.x, q.y, q.z);
            var t = Vector3.Cross(axis, v) * 2;
            return v + t * q.w + Vector3.Cross(axis, t);
        }

        internal static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

        // Turned about y, then tilted about x, with no roll: forward points along the direction.
        internal static Quaternion LookRotation(Vector3 forward)
        {
            // A zero forward vector gives NaN angles here, while Unity's LookRotation returns the
            // identity rotation for it.
            float yaw = MathF.Atan2(forward.x, forward.z), pitch = -MathF.Asin(forward.y / forward.magnitude);
            return new Quaternion(0, MathF.Sin(yaw / 2), 0, MathF.Cos(yaw / 2)) * new Quaternion(MathF.Sin(pitch / 2), 0, 0, MathF.Cos(pitch / 2));
        }
    }

    public static class Time
    {
        public static float deltaTime;
        internal static float time;
    }

    /// <summary>
    /// Only eight keys exist here, while Unity's KeyCode has many more, with different numeric
    /// values.
    /// </summary>
    public enum KeyCode { Alpha1, Alpha2, Alpha3, Alpha4, Mouse0, Mouse1, R, E }

    // The host holds a key for some frames: down on the first, held on each, up on the frame after the last.
    public static class Input
    {
        static readonly Dictionary<KeyCode, int> held = new();
        static HashSet<KeyCode> last = new();

        public static void Hold(KeyCode key, int frames) => held[key] = frames;
        public static bool GetKey(KeyCode key) => held.GetValueOrDefault(key) > 0;
        public static bool GetKeyDown(KeyCode key) => GetKey(key) && !last.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !GetKey(key) && last.Contains(key);

        internal static void EndFrame()
        {
            last = held.Where(k => k.Value > 0).Select(k => k.Key).ToHashSet();
            foreach (var key in last)
            {
                held[key]--;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        public static void LogError(object message) => Log("Error: " + message);
    }

    public static class Random
    {
        static readonly System.Random random = new();

        /// <summary>
        /// A max below min throws here, while Unity's Range swaps the two bounds.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Rigidbody : Component { }

    public class Collision
    {
        public Collider collider;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        // The nearest collider the ray meets within maxDistance; one that holds the ray's start is not met.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            direction *= 1 / direction.magnitude;
            foreach (var c in Object.FindObjectsOfType<SphereCollider>())
            {
                var toCenter = c.transform.position - origin;
                var along = Vector3.Dot(toCenter, direction);
                var distance = along - MathF.Sqrt(c.radius * c.radius - Vector3.Dot(toCenter, toCenter) + along * along);
                if (toCenter.magnitude > c.radius && distance >= 0 && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hitInfo.collider = c;
                }
            }
            return hitInfo.collider;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Object.FindObjectsOfType<SphereCollider>().Where(c => Vector3.Distance(c.transform.position, position) <= radius + c.radius).ToArray<Collider>();
    }

    public class Animator : Component
    {
        Dictionary<string, object> parameters;

        public void SetBool(string name, bool value) => (parameters ??= new())[name] = value;
        public bool GetBool(string name) => parameters?.GetValueOrDefault(name) is true;
        public void SetInteger(string name, int value) => (parameters ??= new())[name] = value;
        public int GetInteger(string name) => parameters?.GetValueOrDefault(name) is int value ? value : 0;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;

        /// <summary>
        /// These calls make no sound here; in Unity they play the clip.
        /// </summary>
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public class Camera : Component { }

    public class Material : Object { }

    public class SkinnedMeshRenderer : Component
    {
        public Material material;
    }

    public class SerializeField : Attribute { }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }
}

namespace UnityEngine.AI
{
    // Walks straight toward its destination at its speed, until it is within stoppingDistance.
    public class NavMeshAgent : Component
    {
        public float speed;
        public float stoppingDistance;
        Vector3? destination;

        public bool SetDestination(Vector3 target)
        {
            // Always returns true and needs no NavMesh, while Unity's agent returns false when it
            // is not on one. This agent also never turns to face the way it walks.
            destination = target;
            return true;
        }

        public void ResetPath() => destination = null;

        internal void Move(float deltaTime)
        {
            if (destination is not Vector3 target)
            {
                return;
            }
            var way = target - transform.position;
            var step = Math.Min(speed * deltaTime, way.magnitude - stoppingDistance);
            if (step > 0)
            {
                transform.position += way * (step / way.magnitude);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        static Scene active;

        public static Scene GetActiveScene() => active;

        // Ends the scene at once: every object in it is destroyed.
        public static void LoadScene(int sceneBuildIndex)
        {
            active.buildIndex = sceneBuildIndex;
            // Every object is destroyed at once and no scene content loads, while Unity finishes
            // LoadScene on the next frame and keeps objects marked DontDestroyOnLoad.
            GameObject.scene.ToList().ForEach(Object.DestroyNow);
        }
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute { }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}
