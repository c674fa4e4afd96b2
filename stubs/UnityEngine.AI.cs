// Stand-in for UnityEngine.AI (navigation), plain: the whole level is walkable, paths are straight
// lines, and an agent walks its object straight toward its destination at its speed, stopping at
// the collider of an enabled obstacle as at the edge of the hole it would carve.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public static class NavMesh
    {
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            return true;
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public Vector3 destination { get; set; }
        public Vector3 velocity { get; private set; }

        public bool SetDestination(Vector3 target)
        {
            if (!enabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            destination = target;
            return true;
        }

        /// <summary>
        /// One frame of walking; the object turns to face where it goes.
        /// </summary>
        internal void Move(float dt)
        {
            Vector3 to = destination - transform.position;
            if (!enabled || to.magnitude < 1e-4f || speed <= 0 || dt <= 0)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 next = Vector3.MoveTowards(transform.position, destination, speed * dt);
            foreach (NavMeshObstacle obstacle in Engine.Components<NavMeshObstacle>())
            {
                Collider shape = obstacle.GetComponent<Collider>();
                if (obstacle.enabled && shape != null && Physics.Intersect(shape, transform.position, to.normalized, 0, out float t, out _, out _)
                    && t >= 0 && t < Vector3.Distance(transform.position, next) + 0.001f)
                {
                    // It stops a thin gap short of the shape, so that it stays outside.
                    next = transform.position + to.normalized * System.Math.Max(0, t - 0.001f);
                }
            }
            velocity = (next - transform.position) / dt;
            transform.position = next;
            Vector3 flat = new Vector3(to.x, 0, to.z);
            if (flat.magnitude > 1e-4f)
            {
                transform.rotation = Quaternion.LookRotation(flat);
            }
        }
    }

    public sealed class NavMeshObstacle : Behaviour
    {
    }
}
