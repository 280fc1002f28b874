/*
 * Numbers the collision kinds a level tile can have and applies the player-specific effects of
 * some of them. OnPlayerCollision returns the kind the caller should go on treating the tile as.
 * Most kinds come back unchanged, Bounce and Boost tiles act as Solid unless landed on, and Sticky
 * always acts as Solid.
 */
using System;
using Microsoft.Xna.Framework;

namespace Hyperbolic
{
    public class Blocks
    {
        public const int Solid = 0;
        public const int Passable = 1;
        public const int Ledge = 2;
        public const int Death = 3;
        public const int Hurt = 4;
        public const int Cell = 5;
        public const int Water = 6;

        public const int SlopeLeft = 7;
        public const int SlopeRight = 8;

        public const int LadderVertical = 9;
        public const int LadderHorizontal = 10;

        public const int Bounce = 11;

        public const int BoostLeft = 12;
        public const int BoostRight = 13;

        public const int Sticky = 14;

        public static int OnPlayerCollision(int xpos, int ypos, int collision, int side, Vector2 depth, Player player)
        {
            switch (collision)
            {
                case Blocks.Death:
                    float absDepthX = Math.Abs(depth.X);

                    // A horizontal overlap of 3 pixels or less does not kill, so brushing the side
                    // of a Death tile is survived.
                    if (absDepthX > 3)
                    {
                        player.Kill();
                    }
                    break;

                case Blocks.Bounce:
                    // BOTTOM means the player's underside touched the tile, that is, the player
                    // landed on top of it.
                    if (side == Collision.BOTTOM)
                    {
                        player.Bounce();
                    }
                    else
                    {
                        return Blocks.Solid;
                    }
                    break;

                case Blocks.BoostLeft:
                    if (side == Collision.BOTTOM)
                        player.BoostLeft();
                    else
                        return Blocks.Solid;
                    break;

                case Blocks.BoostRight:
                    if (side == Collision.BOTTOM)
                        player.BoostRight();
                    else
                        return Blocks.Solid;
                    break;

                case Blocks.Sticky:
                    // Sticky stops horizontal motion on contact from any side.
                    player.acceleration = 0;
                    player.velocity.X = 0;
                    return Blocks.Solid;
            }

            return collision;
        }
    }
}
