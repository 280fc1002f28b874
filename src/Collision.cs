using System;
using Microsoft.Xna.Framework;

namespace Hyperbolic
{
    /// <summary>
    /// Side constants plus a side-and-object pair; Side holds one of NONE, TOP, BOTTOM, LEFT or
    /// RIGHT.
    /// </summary>
    public class Collision
    {
        public const int NONE = 0;
        public const int TOP = 1;
        public const int BOTTOM = 2;
        public const int LEFT = 3;
        public const int RIGHT = 4;

        public int Side { get; private set; }
        public GameObject Object { get; private set; }

        public Collision(int side, GameObject obj)
        {
            Side = side;
            Object = obj;
        }
    }

    /// <summary>
    /// Values Level.GetCollision answers for cells off the level, read as Blocks values: Left is a
    /// wall (Solid) beside the level, Top is an empty cell (Passable) above it, in it and just
    /// below it, and Bottom is falling to death (Death) further below. Free is Collision.NONE, the
    /// side Sprite.Collides answers when nothing touches.
    /// </summary>
    public enum CollisionSide
    {
        Free = Collision.NONE,
        Top = Blocks.Passable,
        Bottom = Blocks.Death,
        Left = Blocks.Solid
    }
}
