// Stand-in for the Unity engine's built-in components: only the members that the game's scripts call, written from
// those callers. Physics knows box colliders and rigidbodies without collision response; nothing is drawn or played.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            return Engine.Components<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        /// <summary>The nearest collider on the ray.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = distance };
            direction = direction.normalized;
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    float t1 = (b.min[i] - origin[i]) / direction[i], t2 = (b.max[i] - origin[i]) / direction[i];
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                // A collider that holds the origin is hit at distance 0 here, unlike Unity, whose
                // raycasts do not detect colliders they start inside.
                if (near <= far && far >= 0 && Mathf.Max(near, 0) <= hitInfo.distance)
                    hitInfo = new RaycastHit { distance = Mathf.Max(near, 0), point = origin + direction * Mathf.Max(near, 0), collider = c };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(c =>
            {
                Bounds b = c.bounds;
                var closest = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
                return Vector3.Distance(closest, position) <= radius;
            }).ToArray();
        }

        /// <summary>A fixed step: bodies move under gravity, and OnTriggerEnter goes to both objects when a body's collider first overlaps another.</summary>
        internal static void Simulate(float dt)
        {
            IEnumerable<Rigidbody> bodies = Engine.Components<Rigidbody>();
            foreach (Rigidbody body in bodies)
            {
                if (body.useGravity)
                    body.velocity += gravity * dt;
                body.transform.position += body.velocity * dt;
            }
            List<Collider> colliders = Colliders(-1).ToList();
            // Unlike Unity, which sends OnTriggerEnter only when one of the two colliders is a
            // trigger, this stub sends it on every first overlap of a body's collider with another
            // enabled collider.
            foreach (Collider a in bodies.Select(b => b.collider).Where(colliders.Contains))
                foreach (Collider b in colliders.Where(b => b != a))
                {
                    var pair = new KeyValuePair<Collider, Collider>(a, b);
                    if (!a.bounds.Intersects(b.bounds))
                        touching.Remove(pair);
                    else if (touching.Add(pair) && !touching.Contains(new KeyValuePair<Collider, Collider>(b, a)))
                    {
                        a.SendMessage("OnTriggerEnter", b);
                        b.SendMessage("OnTriggerEnter", a);
                    }
                }
            touching.RemoveWhere(p => !p.Key || !p.Value);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>World bounds of the box, its rotation left out.</summary>
        public override Bounds bounds
        {
            get
            {
                // Unity's bounds would instead enclose the box as rotated.
                Vector3 s = Vector3.Scale(transform.lossyScale, size);
                return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;

        public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
        /// <summary>
        /// The position is ignored, so no torque results, unlike Unity, where a force applied away
        /// from the centre of mass also turns the body.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }

        /// <summary>Pushes away from the position, fading to nothing at the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            if (away.magnitude < explosionRadius)
                AddForce(away.normalized * explosionForce * (1 - away.magnitude / explosionRadius));
        }
    }

    /// <summary>Walks straight to the destination at speed and stops within stoppingDistance.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        Vector3 _destination;
        bool moving;

        public Vector3 destination
        {
            get { return _destination; }
            set { _destination = value; moving = true; }
        }

        /// <summary>Halts until a destination is set again.</summary>
        public void Stop() { moving = false; }

        internal void Move(float dt)
        {
            Vector3 way = _destination - transform.position;
            way.y = 0;
            float left = way.magnitude - stoppingDistance;
            if (!enabled || !moving || left <= 0)
                return;
            transform.position += way.normalized * Mathf.Min(speed * dt, left);
            transform.rotation = Quaternion.LookRotation(way, Vector3.up);
        }
    }

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    /// <summary>Keeps its parameters and IK goals; plays nothing.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<AvatarIKGoal, float> positionWeights = new Dictionary<AvatarIKGoal, float>();
        readonly Dictionary<AvatarIKGoal, float> rotationWeights = new Dictionary<AvatarIKGoal, float>();
        readonly Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        readonly Dictionary<AvatarIKGoal, Quaternion> ikRotations = new Dictionary<AvatarIKGoal, Quaternion>();

        public void SetFloat(string name, float value) { floats[name] = value; }

        /// <summary>Moves toward the value, damped over dampTime.</summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(name);
            floats[name] = current + (value - current) * Mathf.Min(1, dampTime > 0 ? deltaTime / dampTime : 1);
        }

        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
        /// <summary>
        /// This is always false in the stub, unlike Unity, which returns true while the layer
        /// blends between states.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { ikPositions[goal] = goalPosition; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { ikRotations[goal] = goalRotation; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { positionWeights[goal] = value; }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { rotationWeights[goal] = value; }
        public float GetIKPositionWeight(AvatarIKGoal goal) { float v; return positionWeights.TryGetValue(goal, out v) ? v : 0; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() { isPlaying = true; }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying;
        public void Play() { isPlaying = true; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class LineRenderer : Renderer
    {
        public Color startColor, endColor;
        public Vector3[] positions = new Vector3[0];
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class GUITexture : Behaviour
    {
        public Rect pixelInset;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture;
        /// <summary>True for a screen point inside pixelInset.</summary>
        public bool HitTest(Vector3 screenPosition) { return pixelInset.Contains(screenPosition); }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main { get { return Engine.Components<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The width and height are ignored and no pixels are kept, unlike Unity, which creates a
        /// texture of that size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class AudioClip : Object { }
    public class ParticleEmitter : Component { }
}
