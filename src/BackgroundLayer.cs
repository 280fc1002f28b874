/*
 * Settings for one background image: its texture, offsets, tiling and scrolling flags. Because it
 * is a struct, changes must go through the stored element, not a copy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hyperbolic
{
    public struct BackgroundLayer
    {
        public Texture2D Texture { get; set; }

        public float OffsetX { get; set; }
        public float OffsetY { get; set; }

        public bool RepeatX { get; set; }
        public bool RepeatY { get; set; }

        public bool Scrolling { get; set; }
        public float ScrollingSpeed { get; set; }

        public bool AutoScroll { get; set; }
    }
}
