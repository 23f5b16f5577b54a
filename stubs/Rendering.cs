// Stand-in for Unity's rendering, animation and UI components, TextMeshPro and Cinemachine: plain state, nothing drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// The screen is fixed at 1920 by 1080 here, where Unity uses the real display size.
        /// </summary>
        internal static int screenWidth = 1920, screenHeight = 1080;
        public float fieldOfView = 60f;
        public static Camera main => EngineHost.Live().Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
            .SelectMany(g => g.AllOf<Camera>()).FirstOrDefault(c => c.enabled);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = transform.InverseTransformDirection(position - transform.position);
            float focal = screenHeight / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(screenWidth / 2f + v.x * focal / v.z, screenHeight / 2f + v.y * focal / v.z, v.z);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }

    public class Material
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Color color = new Color(1, 1, 1);
        public int renderQueue = 2000;
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInt(string name, int value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out float v) ? v : 0f;
        public int GetInt(string name) => (int)GetFloat(name);
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = { new Material() };
        /// <summary>
        /// Returns the shared first entry, while Unity's material getter gives the renderer its own
        /// copy on first use.
        /// </summary>
        public Material material { get => materials[0]; set => materials[0] = value; }
    }

    public class MeshRenderer : Renderer { }
    public class LineRenderer : Renderer { }

    public class Mesh
    {
        public string name = "";
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
        /// <summary>
        /// Does nothing here, where Unity computes normals from the triangles.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public enum LightType { Spot, Directional, Point, Area }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = new Color(1, 1, 1);
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class Animator : Behaviour
    {
        /// <summary>Every trigger set, in order.</summary>
        public readonly List<string> triggers = new List<string>();
        public AnimatorUpdateMode updateMode;
        /// <summary>Root motion of the last frame; the host sets these.</summary>
        public Vector3 deltaPosition;
        public Vector3 velocity;
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public static class Gizmos
    {
        /// <summary>What was drawn: ("sphere", centre, (radius, 0, 0)) or ("line", from, to), with the colour.</summary>
        public static readonly List<(string shape, Vector3 a, Vector3 b, Color color)> Drawn = new List<(string, Vector3, Vector3, Color)>();
        public static Color color = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) => Drawn.Add(("sphere", center, new Vector3(radius, 0, 0), color));
        public static void DrawLine(Vector3 from, Vector3 to) => Drawn.Add(("line", from, to, color));
        internal static void Clear() { Drawn.Clear(); color = Color.white; }
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = new Color(1, 1, 1);
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class Slider : EventSystems.UIBehaviour
    {
        public float value;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize = 36f;

        /// <summary>Worked out from the text: half an em a character of the longest line, 1.2 em a line.</summary>
        public UnityEngine.Bounds textBounds
        {
            get
            {
                string[] lines = string.IsNullOrEmpty(text) ? new string[0] : text.Split('\n');
                float width = lines.Length == 0 ? 0 : lines.Max(l => l.Length) * fontSize * 0.5f;
                return new UnityEngine.Bounds(UnityEngine.Vector3.zero, new UnityEngine.Vector3(width, lines.Length * fontSize * 1.2f, 0));
            }
        }
    }

    public class TMP_Dropdown : UnityEngine.EventSystems.UIBehaviour
    {
        public int value;
    }
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : UnityEngine.MonoBehaviour
    {
        public int Priority = 10;
    }
}
