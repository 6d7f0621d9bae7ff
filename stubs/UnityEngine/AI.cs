// Stand-in for Unity's navigation (UnityEngine.AI): one flat walkable area and agents that walk straight across it.
namespace UnityEngine.AI;

public struct NavMeshHit
{
    public Vector3 position;
    public float distance;
    public bool hit;
}

public static class NavMesh
{
    public const int AllAreas = -1;
    internal static bool baked;
    static float height, minX, minZ, maxX, maxZ;

    public static void Bake(float height, float minX, float minZ, float maxX, float maxZ) => (NavMesh.height, NavMesh.minX, NavMesh.minZ, NavMesh.maxX, NavMesh.maxZ, baked) = (height, minX, minZ, maxX, maxZ, true);

    internal static Vector3 Closest(Vector3 p) => new Vector3(Mathf.Clamp(p.x, minX, maxX), height, Mathf.Clamp(p.z, minZ, maxZ));

    /// <summary>
    /// Ignores areaMask, unlike Unity; the hit is the source point clamped to the single flat baked
    /// rectangle.
    /// </summary>
    public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
    {
        hit = default;
        Vector3 p = Closest(sourcePosition);
        float d = Vector3.Distance(p, sourcePosition);
        if (!baked || d > maxDistance)
            return false;
        hit = new NavMeshHit { position = p, distance = d, hit = true };
        return true;
    }
}

public class NavMeshAgent : Behaviour
{
    public float speed = 3.5f;
    public float stoppingDistance;
    Vector3 target;
    bool path;

    public bool isStopped { get; set; }

    public Vector3 desiredVelocity => enabled && Moving(out Vector3 to) ? to.normalized * speed : Vector3.zero;

    Vector3 Flat() => new Vector3(target.x - transform.position.x, 0, target.z - transform.position.z);

    bool Moving(out Vector3 to)
    {
        to = Flat();
        return !isStopped && path && to.magnitude > stoppingDistance + 1e-4f;
    }

    public bool SetDestination(Vector3 target)
    {
        if (!enabled || !gameObject.activeInHierarchy || !NavMesh.baked)
        {
            Debug.LogError("SetDestination needs an active agent on a NavMesh.");
            return false;
        }
        this.target = NavMesh.Closest(target);
        path = true;
        return true;
    }

    // One frame: walk toward the destination, face that way, and stay on the mesh.
    internal void Step()
    {
        if (!NavMesh.baked)
            return;
        Transform t = transform;
        Vector3 p = t.position;
        if (Moving(out Vector3 to))
        {
            float d = to.magnitude;
            // Moves straight at full speed and faces its heading at once, whereas Unity's agent
            // paths around obstacles, accelerates and turns at angularSpeed.
            p += to / d * Mathf.Min(speed * Time.deltaTime, d - stoppingDistance);
            t.rotation = Quaternion.LookRotation(to);
        }
        t.position = NavMesh.Closest(p);
    }
}
