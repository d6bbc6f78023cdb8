// Stand-in for Unity's rendering types (Camera, Renderer, LineRenderer, SpriteRenderer, Material, Shader,
// Texture2D, Sprite, Canvas): they hold state and do the projection maths; nothing is drawn.
using System;
using System.Linq;
using StbImageSharp;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        private float FocalLength => Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(Screen.width / 2f + local.x * FocalLength / local.z, Screen.height / 2f + local.y * FocalLength / local.z, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x - Screen.width / 2f) * position.z / FocalLength, (position.y - Screen.height / 2f) * position.z / FocalLength, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : cam.WorldToScreenPoint(worldPoint);
        }
    }

    public class Renderer : Component
    {
        private Material[] materials = new Material[0];

        public bool enabled { get; set; } = true;

        /// <summary>
        /// In Unity this property is an instance of the first shared material. Here it is stored
        /// separately and has no link to sharedMaterials.
        /// </summary>
        public Material material { get; set; }

        public Material[] sharedMaterials
        {
            get => (Material[])materials.Clone();
            set => materials = (Material[])value.Clone();
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];

        public float startWidth { get; set; }

        public float endWidth { get; set; }

        public Color startColor { get; set; }

        public Color endColor { get; set; }

        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Shader : Object
    {
        /// <summary>
        /// Find never returns null here, whereas Unity returns null for a shader name it does not
        /// know.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        /// <summary>
        /// The shader argument is ignored, whereas a Unity material takes on the shader it is made
        /// with.
        /// </summary>
        public Material(Shader shader)
        {
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }

        public int height { get; private set; }

        /// <summary>
        /// Only width and height are taken from the decoded image and no pixels are kept, whereas
        /// Unity fills the texture with the image's pixels.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            bool png = data.Length > 8 && data[0] == 0x89 && data[1] == 'P';
            bool jpeg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;

            if (!png && !jpeg)
                return false;

            try
            {
                ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (rect.x < 0 || rect.y < 0 || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
            {
                Debug.LogError($"Could not create sprite ({rect.x}, {rect.y}, {rect.width}, {rect.height}) from a {texture.width}x{texture.height} texture.");
                return null;
            }

            return new Sprite { texture = texture, rect = rect };
        }
    }
}
