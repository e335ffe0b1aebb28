// Stand-in for Unity (UnityEngine): rendering types that keep what they are given (nothing is drawn); not the engine.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; name = "New Material"; }
        public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        public void SetColor(int nameID, Color value) => m_Colors[nameID] = value;
        public Color GetColor(int nameID) => m_Colors.TryGetValue(nameID, out var c) ? c : default;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        internal void CopyFrom(MaterialPropertyBlock o) { m_Colors.Clear(); foreach (var p in o.m_Colors) m_Colors[p.Key] = p.Value; }
    }

    public class Renderer : Component
    {
        // A blank renderer (missing art) carries one blank material, as a model's renderer would.
        Material[] m_Shared = { new Material((Shader)null) { name = "Default-Material" } };
        [System.NonSerialized] bool m_Instanced;
        [System.NonSerialized] readonly Dictionary<int, MaterialPropertyBlock> m_Blocks = new Dictionary<int, MaterialPropertyBlock>();
        public bool enabled = true;

        // Like Unity, reading materials gives this renderer its own copies, named "<name> (Instance)", made once.
        public Material[] materials
        {
            get
            {
                if (!m_Instanced) { m_Shared = m_Shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); m_Instanced = true; }
                return (Material[])m_Shared.Clone();
            }
            set { m_Shared = (Material[])value.Clone(); m_Instanced = true; }
        }
        public Material material { get => materials.FirstOrDefault(); set => materials = new[] { value }; }
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            var b = new MaterialPropertyBlock();
            b.CopyFrom(properties);
            m_Blocks[materialIndex] = b;
        }
        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex) => dest.CopyFrom(m_Blocks.TryGetValue(materialIndex, out var b) ? b : new MaterialPropertyBlock());
    }

    public class MeshRenderer : Renderer { }

    // A blank particle system plays once for `duration` seconds of game time each time its object becomes active.
    public class ParticleSystem : Behaviour
    {
        [System.NonSerialized] float m_Start = Time.time;
        public float duration = 1f;
        public bool isStopped => Time.time >= m_Start + duration;
        void OnEnable() => m_Start = Time.time;
    }

    public class Animator : Behaviour
    {
        string m_State;
        float m_Time;
        public void Play(string stateName, int layer, float normalizedTime) { m_State = stateName; m_Time = normalizedTime; }
        public void Update(float deltaTime) => m_Time += deltaTime;
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
    }

    public static class RectTransformUtility
    {
        const float PixelsPerUnit = 100f, ScreenWidth = 1080f, ScreenHeight = 1920f;

        // Plain top-down projection: screen = ((world - camera).x * 100 + 540, (world - camera).z * 100 + 960); distinct x/z stay distinct.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            var d = cam == null ? worldPoint : worldPoint - cam.transform.position;
            return new Vector2(d.x * PixelsPerUnit + ScreenWidth / 2, d.z * PixelsPerUnit + ScreenHeight / 2);
        }

        // Counterpart for the UI: a screen point is the UI world point (x - 540, y - 960, 0), given in rect's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x - ScreenWidth / 2, screenPoint.y - ScreenHeight / 2, 0));
            return true;
        }
    }
}
