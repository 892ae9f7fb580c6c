// Stand-in for the engine's renderers and materials (not the real engine): they hold what they are given; nothing is drawn.
using System;

namespace UnityEngine
{
    public enum SpriteMaskInteraction
    {
        None = 0,
        VisibleInsideMask = 1,
        VisibleOutsideMask = 2
    }

    public class Material : Object
    {
        [NonSerialized] internal Renderer owner;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
        }

        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        private Material assigned;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        /// <summary>
        /// Seen while enabled on an active object; there is no view to leave.
        /// </summary>
        public bool isVisible
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        /// <summary>
        /// This renderer's own material: as in the engine, a material it shares with others is
        /// copied on first use, so changing it affects this renderer only.
        /// </summary>
        public Material material
        {
            get
            {
                if (assigned == null)
                    assigned = new Material { owner = this };
                else if (assigned.owner != this)
                    assigned = new Material(assigned) { owner = this };
                return assigned;
            }
            set
            {
                assigned = value;
                if (value != null && value.owner == null)
                    value.owner = this;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        private Vector2 drawSize;
        private bool drawSizeSet;

        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public SpriteMaskInteraction maskInteraction { get; set; }

        /// <summary>
        /// The drawn size in local units: the sprite's own size until one is set.
        /// </summary>
        public Vector2 size
        {
            get
            {
                if (drawSizeSet)
                    return drawSize;
                return sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero;
            }
            set
            {
                drawSize = value;
                drawSizeSet = true;
            }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] private bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    /// <summary>
    /// Editor drawing aids; they draw nothing.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}
