using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
 
// Put this on all GameObjects you want to be included in building of NavMesh
[DefaultExecutionOrder(-200)] // Ensure the tag can add itself to the list before building
public class NavMeshSourceTag : MonoBehaviour {
    // Global properties that will be checked by the surface when it gathers all sources.
    public static List<MeshFilter> m_Meshes = new List<MeshFilter>();
    /// <summary>
    /// A GameObject may carry both a MeshFilter and a Terrain; each is registered in its own list
    /// independently.
    /// </summary>
    public static List<Terrain> m_Terrains = new List<Terrain>();
 
    // Called when enabled, includes the NavMeshSource in the build if it has a valid shape.
    void OnEnable() {
        // Try to get a valid mesh and add it to the list.
        MeshFilter mesh = GetComponent<MeshFilter>();
        if (mesh != null)
            m_Meshes.Add(mesh);
 
        // Try to get a valid terrain and add it to the list.
        Terrain terrain = GetComponent<Terrain>();
        if (terrain != null)
            m_Terrains.Add(terrain);
    }
 
    // Called when disabled, removes the NavMeshSource from the build if it has a valid shape.
    void OnDisable() {
        // Try to get a valid mesh and remove it from the list.
        MeshFilter mesh = GetComponent<MeshFilter>();
        if (mesh != null)
            m_Meshes.Remove(mesh);
 
        // Try to get a valid terrain and remove it to the list.
        Terrain terrain = GetComponent<Terrain>();
        if (terrain != null)
            m_Terrains.Remove(terrain);
    }
 
    // Collect all the navmesh build sources for enabled objects tagged by this component.
    public static void Collect(ref List<NavMeshBuildSource> sources) {
        // Clearing first means the result holds only what is registered now, so the caller can
        // reuse one list across builds.
        sources.Clear();
 
        for (int i = 0; i < m_Meshes.Count; ++i) {
            MeshFilter filter = m_Meshes[i];
            // A destroyed MeshFilter left in the list compares equal to null under Unity's
            // equality and is skipped.
            if (filter == null)
                continue;
 
            Mesh mesh = filter.sharedMesh;
            // A filter with no shared mesh assigned contributes nothing to the build.
            if (mesh == null)
                continue;
 
            var source = new NavMeshBuildSource();
            source.shape = NavMeshBuildSourceShape.Mesh;
            source.sourceObject = mesh;
            // Mesh sources get the full local-to-world matrix, so position, rotation and scale all
            // apply.
            source.transform = filter.transform.localToWorldMatrix;
            // Area 0 is the default walkable area.
            source.area = 0;
            sources.Add(source);
        }
 
        for (int i = 0; i < m_Terrains.Count; ++i) {
            Terrain terrain = m_Terrains[i];
            if (terrain == null)
                continue;
 
            var source = new NavMeshBuildSource();
            source.shape = NavMeshBuildSourceShape.Terrain;
            source.sourceObject = terrain.terrainData;
            // Terrain system only supports translation so we pass translation only to back-end
            source.transform = Matrix4x4.TRS(terrain.transform.position, Quaternion.identity, Vector3.one);
            source.area = 0;
            sources.Add(source);
        }
    }
}
