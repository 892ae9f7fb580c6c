// Stand-in for the engine's Resolution (not the real engine): a screen size and refresh rate.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }
}
