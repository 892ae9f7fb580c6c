// Stand-in for the engine's textures and sprites (not the real engine): sizes and settings only, no pixels.
namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Not part of the engine's API: a texture of the size a PNG or JPEG file gives, or null
        /// when the bytes are neither.
        /// </summary>
        public static Texture2D FromImageBytes(byte[] data)
        {
            if (data == null)
                return null;
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data.Length >= 24 && StartsWith(data, png) && data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R')
                return new Texture2D(BigEndian(data, 16, 4), BigEndian(data, 20, 4));
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8 || data[2] != 0xFF)
                return null;
            // A JPEG's size is in its start-of-frame segment (markers C0 to CF, except C4, C8 and CC).
            for (int i = 2; i + 9 < data.Length && data[i] == 0xFF;)
            {
                int marker = data[i + 1];
                if (marker == 0xFF || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD9))
                {
                    i += marker == 0xFF ? 1 : 2;
                    continue;
                }
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return new Texture2D(BigEndian(data, i + 7, 2), BigEndian(data, i + 5, 2));
                i += 2 + BigEndian(data, i + 2, 2);
            }
            return null;
        }

        private static bool StartsWith(byte[] data, byte[] prefix)
        {
            for (int i = 0; i < prefix.Length; i++)
            {
                if (data[i] != prefix[i])
                    return false;
            }
            return true;
        }

        private static int BigEndian(byte[] data, int start, int count)
        {
            int value = 0;
            for (int i = start; i < start + count; i++)
                value = (value << 8) | data[i];
            return value;
        }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Not part of the engine's API: a blank sprite of 100 by 100 pixels (one unit square).
        /// </summary>
        public Sprite(string name)
            : this(name, new Rect(0f, 0f, 100f, 100f))
        {
        }

        /// <summary>
        /// Not part of the engine's API: a blank sprite of the given pixel rectangle, pivot at its centre.
        /// </summary>
        public Sprite(string name, Rect rect, float pixelsPerUnit = 100f)
        {
            this.name = name;
            this.rect = rect;
            this.pixelsPerUnit = pixelsPerUnit;
        }

        public Rect rect { get; }
        public float pixelsPerUnit { get; }

        /// <summary>
        /// The sprite's box in its own local units.
        /// </summary>
        public Bounds bounds
        {
            get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); }
        }
    }
}
