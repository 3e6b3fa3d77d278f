// Stand-in for the Unity engine: the navmesh agent and the navmesh building types. The navmesh is a
// grid of unit cells: each source's top face is a walkable surface over the cells it covers.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    /// <summary>Each frame, unless stopped, walks at speed a shortest way to the destination over the
    /// navmesh last built, found again when the destination is set or the navmesh rebuilt.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped;
        Vector3 target;
        bool hasTarget;
        // The points still ahead on the way, and the build of the navmesh it was found on.
        readonly List<Vector3> path = new List<Vector3>();
        NavMeshData pathData;
        int pathBuild;
        bool pathFound;

        public Vector3 destination
        {
            get => hasTarget ? target : transform.position;
            set => SetDestination(value);
        }

        public bool SetDestination(Vector3 target)
        {
            pathFound &= hasTarget && target == this.target;
            this.target = target;
            hasTarget = true;
            return true;
        }

        internal void Move()
        {
            NavMeshData data = NavMesh.Walked();
            if (!hasTarget || isStopped || !isActiveAndEnabled || data == null)
            {
                return;
            }
            if (!pathFound || data != pathData || data.builds != pathBuild)
            {
                path.Clear();
                path.AddRange(data.FindPath(transform.position, target));
                pathData = data;
                pathBuild = data.builds;
                pathFound = true;
            }
            Vector3 position = transform.position;
            float step = speed * Time.deltaTime;
            while (path.Count > 0 && step > 0f)
            {
                Vector3 next = new Vector3(path[0].x, position.y, path[0].z);
                float distance = Vector3.Distance(position, next);
                position = Vector3.MoveTowards(position, next, step);
                step -= distance;
                if (step >= 0f)
                {
                    path.RemoveAt(0);
                }
            }
            transform.position = position;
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

    /// <summary>What each build was given, and the walkable surfaces made of it: the top face of each
    /// mesh (a unit cube under its matrix) over the cells it covers, the highest where several stand.</summary>
    public class NavMeshData : Object
    {
        public List<NavMeshBuildSource> sources = new List<NavMeshBuildSource>();
        public Bounds bounds;
        public int builds;
        readonly Dictionary<(int x, int z), float> tops = new Dictionary<(int x, int z), float>();

        internal void Build(List<NavMeshBuildSource> sources, Bounds bounds)
        {
            this.sources = new List<NavMeshBuildSource>(sources);
            this.bounds = bounds;
            builds++;
            tops.Clear();
            foreach (NavMeshBuildSource source in sources)
            {
                if (source.shape != NavMeshBuildSourceShape.Mesh)
                {
                    continue;
                }
                Matrix4x4 m = source.transform;
                float halfX = 0.5f * (Math.Abs(m.m00) + Math.Abs(m.m01) + Math.Abs(m.m02));
                float top = m.m13 + 0.5f * (Math.Abs(m.m10) + Math.Abs(m.m11) + Math.Abs(m.m12));
                float halfZ = 0.5f * (Math.Abs(m.m20) + Math.Abs(m.m21) + Math.Abs(m.m22));
                for (int x = Mathf.CeilToInt(m.m03 - halfX - 1e-3f); x <= Mathf.FloorToInt(m.m03 + halfX + 1e-3f); x++)
                {
                    for (int z = Mathf.CeilToInt(m.m23 - halfZ - 1e-3f); z <= Mathf.FloorToInt(m.m23 + halfZ + 1e-3f); z++)
                    {
                        if (!tops.TryGetValue((x, z), out float other) || top > other)
                        {
                            tops[(x, z)] = top;
                        }
                    }
                }
            }
        }

        static (int x, int z) Cell(Vector3 p) => (Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.z));

        /// <summary>The points of a shortest way from one point to another over the cells whose surface
        /// is level with the height it starts at, stepping to the eight neighbours without cutting the
        /// corner of a cell that isn't. Where the end can't be reached, the way leads to the centre of
        /// the reachable cell nearest it.</summary>
        internal List<Vector3> FindPath(Vector3 from, Vector3 to)
        {
            (int x, int z) start = Cell(from), goal = Cell(to);
            bool Walkable((int x, int z) c) => c == start || tops.TryGetValue(c, out float top) && Math.Abs(top - from.y) < 0.25f;

            var cost = new Dictionary<(int x, int z), float> { [start] = 0f };
            var previous = new Dictionary<(int x, int z), (int x, int z)>();
            var open = new List<(int x, int z)> { start };
            var done = new HashSet<(int x, int z)>();
            while (open.Count > 0)
            {
                int best = 0;
                for (int i = 1; i < open.Count; i++)
                {
                    best = cost[open[i]] < cost[open[best]] ? i : best;
                }
                (int x, int z) cell = open[best];
                open.RemoveAt(best);
                if (!done.Add(cell))
                {
                    continue;
                }
                for (int dx = -1; dx <= 1; dx++)
                {
                    for (int dz = -1; dz <= 1; dz++)
                    {
                        (int x, int z) next = (cell.x + dx, cell.z + dz);
                        bool diagonal = dx != 0 && dz != 0;
                        if (next == cell || !Walkable(next) || diagonal && (!Walkable((next.x, cell.z)) || !Walkable((cell.x, next.z))))
                        {
                            continue;
                        }
                        float nextCost = cost[cell] + (diagonal ? 1.41421356f : 1f);
                        if (!cost.TryGetValue(next, out float known) || nextCost < known)
                        {
                            cost[next] = nextCost;
                            previous[next] = cell;
                            open.Add(next);
                        }
                    }
                }
            }

            (int x, int z) end = goal;
            if (!cost.ContainsKey(goal))
            {
                float nearest = float.MaxValue;
                foreach ((int x, int z) cell in done)
                {
                    float distance = (cell.x - goal.x) * (cell.x - goal.x) + (cell.z - goal.z) * (cell.z - goal.z);
                    if (distance < nearest || distance == nearest && cost[cell] < cost[end])
                    {
                        nearest = distance;
                        end = cell;
                    }
                }
            }
            var points = new List<Vector3> { end == goal ? to : new Vector3(end.x, from.y, end.z) };
            for ((int x, int z) cell = end; cell != start; cell = previous[cell])
            {
                if (previous[cell] != start)
                {
                    points.Insert(0, new Vector3(previous[cell].x, from.y, previous[cell].z));
                }
            }
            return points;
        }
    }

    public struct NavMeshDataInstance
    {
        public NavMeshData data;

        public void Remove()
        {
            NavMesh.added.Remove(data);
            data = null;
        }
    }

    public static class NavMesh
    {
        internal static readonly List<NavMeshData> added = new List<NavMeshData>();
        internal static NavMeshData lastBuilt;

        public static NavMeshDataInstance AddNavMeshData(NavMeshData navMeshData)
        {
            added.Add(navMeshData);
            return new NavMeshDataInstance { data = navMeshData };
        }

        public static NavMeshBuildSettings GetSettingsByID(int agentTypeID) => new NavMeshBuildSettings { agentTypeID = agentTypeID };

        /// <summary>The navmesh the agents walk: the one last built, while it is added.</summary>
        internal static NavMeshData Walked() => added.Contains(lastBuilt) ? lastBuilt : null;
    }

    public static class NavMeshBuilder
    {
        public static bool UpdateNavMeshData(NavMeshData data, NavMeshBuildSettings buildSettings,
            List<NavMeshBuildSource> sources, Bounds localBounds)
        {
            data.Build(sources, localBounds);
            NavMesh.lastBuilt = data;
            return true;
        }
    }
}
