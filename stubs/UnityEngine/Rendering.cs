// Stand-in for the engine's rendering: Screen (1280x720), Camera (orthographic mapping between
// screen and world), and the plain assets and renderers (Sprite, Texture, Material, SpriteRenderer,
// MeshRenderer, ParticleSystem) that keep their values; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The first active, enabled camera tagged MainCamera.</summary>
        public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }

        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        /// <summary>The ray from the screen point on the camera's plane, looking along the camera's forward.</summary>
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward); }
    }

    public class Sprite : Object { }

    public class Texture : Object { }
    public class Texture2D : Texture { }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
    }

    public class Renderer : Component
    {
        Material[] materialsValue;
        /// <summary>The renderer's own material copies (one blank material until set).</summary>
        public Material[] materials { get { return materialsValue ?? (materialsValue = new[] { new Material { name = name } }); } set { materialsValue = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public float startLifetime { get; set; } = 5f;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
