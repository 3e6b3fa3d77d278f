// Stand-in for the Unity engine: camera, screen, renderers, materials, meshes, terrain, gizmos.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The first live scene camera whose object is tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.sceneObjects)
                {
                    if (go.live && go.tag == "MainCamera")
                    {
                        Camera cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>Screen point (x, y) looks straight down onto world (x, z).</summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, 1000f, position.y), Vector3.down);

        public Vector3 ScreenToViewportPoint(Vector3 position) =>
            new Vector3(position.x / Screen.width, position.y / Screen.height, 0f);
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080. In Unity, this gives the actual size of the window or
        /// display.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material m_Material;
        bool ownsMaterial;

        public Material sharedMaterial
        {
            get => m_Material;
            set
            {
                m_Material = value;
                ownsMaterial = false;
            }
        }

        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    m_Material = m_Material == null ? new Material() : new Material(m_Material);
                    ownsMaterial = true;
                }
                return m_Material;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];

        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class TerrainData : Object { }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
