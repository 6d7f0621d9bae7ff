// Stand-in for Unity's physics (UnityEngine): axis-aligned box colliders, raycasts and simple rigidbodies.
namespace UnityEngine;

public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public abstract class Collider : Component
{
    public bool enabled = true;

    // world box: center and half extents (rotation ignored)
    internal abstract void Box(out Vector3 center, out Vector3 half);
}

public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = Vector3.one;

    /// <summary>
    /// The world box ignores the transform's rotation and scale, unlike Unity, where a
    /// BoxCollider's center and size follow both.
    /// </summary>
    internal override void Box(out Vector3 c, out Vector3 half) => (c, half) = (transform.position + center, size * 0.5f);
}

public class CharacterController : Collider
{
    public Vector3 center;
    public float height = 2;
    public float radius = 0.5f;

    /// <summary>
    /// The controller is treated as an upright box, not the capsule Unity uses for a
    /// CharacterController.
    /// </summary>
    internal override void Box(out Vector3 c, out Vector3 half) => (c, half) = (transform.position + center, new Vector3(radius, height * 0.5f, radius));
}

public struct RaycastHit
{
    public Vector3 point, normal;
    public float distance;
    public Collider collider;

    public Transform transform => collider is null ? null : collider.transform;
}

public static class Physics
{
    public const int DefaultRaycastLayers = ~(1 << 2); // all but "Ignore Raycast", as in Unity
    public static Vector3 gravity = new Vector3(0, -9.81f, 0);

    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(origin, direction, out _, maxDistance, layerMask);
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
    public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) => Linecast(start, end, out _, layerMask);
    public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);

    // The nearest box the ray enters within maxDistance; a box holding the origin is ignored.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
    {
        hitInfo = default;
        Vector3 d = direction.normalized;
        bool found = false;
        foreach (Collider col in Engine.Active<Collider>())
        {
            col.Box(out Vector3 c, out Vector3 h);
            if ((layerMask & (1 << col.go.layer)) != 0 && d != Vector3.zero && Enter(origin, d, c - h, c + h, out float t, out int axis)
                && t <= maxDistance && (!found || t < hitInfo.distance))
            {
                found = true;
                var n = new Vector3(axis == 0 ? 1 : 0, axis == 1 ? 1 : 0, axis == 2 ? 1 : 0);
                hitInfo = new RaycastHit { point = origin + d * t, normal = d[axis] > 0 ? -n : n, distance = t, collider = col };
            }
        }
        return found;
    }

    // Slab test: the distance at which the ray enters the box, and the axis of the face it enters by.
    static bool Enter(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float tmin, out int axis)
    {
        float tmax = float.PositiveInfinity;
        bool inside = true;
        tmin = 0;
        axis = -1;
        for (int i = 0; i < 3; i++)
        {
            inside &= o[i] >= lo[i] && o[i] <= hi[i];
            if (System.Math.Abs(d[i]) < 1e-9f)
            {
                if (o[i] < lo[i] || o[i] > hi[i])
                    return false;
                continue;
            }
            float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
            if (System.Math.Min(t1, t2) > tmin)
                (tmin, axis) = (System.Math.Min(t1, t2), i);
            tmax = System.Math.Min(tmax, System.Math.Max(t1, t2));
        }
        return !inside && axis >= 0 && tmin <= tmax;
    }
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public bool useGravity = true;
    public float mass = 1;

    // Force and Acceleration act over one frame.
    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
    {
        float dt = Engine.FrameTime * Time.timeScale;
        // Velocity changes at once here, using the frame time, whereas Unity applies added forces
        // at its next physics step.
        velocity += mode switch
        {
            ForceMode.VelocityChange => force,
            ForceMode.Impulse => force / mass,
            ForceMode.Acceleration => force * dt,
            _ => force / mass * dt
        };
    }

    internal void Step()
    {
        if (useGravity)
            velocity += Physics.gravity * Time.deltaTime;
        // The body moves with no collision response, unlike a Unity Rigidbody.
        transform.position += velocity * Time.deltaTime;
    }
}
