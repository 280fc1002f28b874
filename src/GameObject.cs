/*
 * Describes a placed level object by its tile id, its on-touch value and the tileset it comes
 * from. ActionObject adds cycling: each Update steps both values to the next entry of their own
 * arrays, and each wraps independently.
 */
using System.Linq;

namespace Hyperbolic
{
    public class GameObject
    {
        // tile ids
        protected int tile;
        public int Tile { get { return tile; } }

        // ontouch value
        protected int onTouch;
        public int OnTouch { get { return onTouch; } }

        // the tileset to load the tile from
        public int TilesetIndex { get; set; }

        public GameObject(int tile, int onTouch)
        {
            this.tile = tile;
            this.onTouch = onTouch;
        }

        public GameObject(int tile, int onTouch, int tilesetIndex)
            : this(tile, onTouch)
        {
            TilesetIndex = tilesetIndex;
        }
    }

    public class ActionObject : GameObject
    {
        private int[] tiles;
        private int currentTileIndex;

        private int[] onTouchValues;
        private int currentOnTouchIndex;

        /// <summary>
        /// Both arrays need at least one entry, and the object starts on their first entries.
        /// </summary>
        public ActionObject(int[] tiles, int[] onTouch)
            : base(tiles[0], onTouch[0])
        {
            this.tiles = tiles;
            onTouchValues = onTouch;
        }

        public ActionObject(int[] tiles, int[] onTouch, int tilesetIndex)
            : this(tiles, onTouch)
        {
            TilesetIndex = tilesetIndex;
        }

        public void Update()
        {
            // The arrays may differ in length. With 3 tiles and 2 on-touch values, successive
            // updates give tile indices 1, 2, 0, 1 and on-touch indices 1, 0, 1, 0.
            if (++currentTileIndex >= tiles.Length)
                currentTileIndex = 0;

            if (++currentOnTouchIndex >= onTouchValues.Length)
                currentOnTouchIndex = 0;

            tile = tiles[currentTileIndex];
            onTouch = onTouchValues[currentOnTouchIndex];
        }
    }
}
