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
    /// The sides of Collision as an enum; Top is also Blocks.Passable, the value of an empty cell.
    /// </summary>
    public enum CollisionSide
    {
        Free = Collision.NONE,
        Top = Collision.TOP,
        Bottom = Collision.BOTTOM,
        Left = Collision.LEFT,
        Right = Collision.RIGHT
    }
}
