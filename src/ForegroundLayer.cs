/*
 * Holds a two-dimensional grid of game objects, sizeX by sizeY, where every cell starts out null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Hyperbolic
{
    public class ForegroundLayer
    {
        public GameObject[,] objects;

        public ForegroundLayer(int sizeX,int sizeY)
        {
            objects = new GameObject[sizeX, sizeY];
        }          
    }
}
