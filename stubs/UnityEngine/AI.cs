// Stand-in for the Unity engine: navmesh agent (no path finding) and the navmesh building types.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    /// <summary>Each frame, unless stopped, moves its object straight toward the destination at speed.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped;
        Vector3 target;
        bool hasTarget;

        public Vector3 destination
        {
            get => hasTarget ? target : transform.position;
            set => SetDestination(value);
        }

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasTarget = true;
            return true;
        }

        internal void Move()
        {
            if (hasTarget && !isStopped && isActiveAndEnabled)
            {
                transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
            }
        }
    }

    public enum NavMeshBuildSourceShape { Mesh, Terrain, Box, Sphere, Capsule, ModifierBox }

    public struct NavMeshBuildSource
    {
        public NavMeshBuildSourceShape shape;
        public Object sourceObject;
        public Matrix4x4 transform;
        public int area;
    }

    public struct NavMeshBuildSettings
    {
        public int agentTypeID;
    }

    /// <summary>Keeps what each build was given.</summary>
    public class NavMeshData : Object
    {
        public List<NavMeshBuildSource> sources = new List<NavMeshBuildSource>();
        public Bounds bounds;
        public int builds;
    }

    public struct NavMeshDataInstance
    {
        public NavMeshData data;

        /// <summary>Nothing to unload: the stand-in has no navmesh to walk.</summary>
        public void Remove() => data = null;
    }

    public static class NavMesh
    {
        public static NavMeshDataInstance AddNavMeshData(NavMeshData navMeshData) => new NavMeshDataInstance { data = navMeshData };

        public static NavMeshBuildSettings GetSettingsByID(int agentTypeID) => new NavMeshBuildSettings { agentTypeID = agentTypeID };
    }

    public static class NavMeshBuilder
    {
        public static bool UpdateNavMeshData(NavMeshData data, NavMeshBuildSettings buildSettings,
            List<NavMeshBuildSource> sources, Bounds localBounds)
        {
            data.sources = new List<NavMeshBuildSource>(sources);
            data.bounds = localBounds;
            data.builds++;
            return true;
        }
    }
}
