// Stand-in for small engine types the game names (not the real engine): the old WWW download (never used, only declared) and FontStyle.
namespace UnityEngine
{
    public class WWW
    {
    }

    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }
}
