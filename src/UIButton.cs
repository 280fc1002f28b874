/*
 * A textured menu button drawn into a fixed rectangle. It is tinted darker blue when Selected and
 * lighter otherwise, with optional fading.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hyperbolic
{
    public class UIButton
    {
        Color color;
        int x, y, width, height;
        Texture2D texture;
        public bool Selected
        {
            get;
            set;
        }
        public Vector2 Position
        {
            get { return new Vector2(x, y); }
        }

        public UIButton(Texture2D texture, int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;

            this.texture = texture;
            // White only until the first Update replaces it with a selection tint.
            color = Color.White;
        }

        public void Update(GameTime gameTime)
        {
            if (Selected)
            {
                color = new Color(100, 100, 200);
            }
            else
                color = new Color(200, 200, 255);
        }

        /// <summary>
        /// Multiplying the color scales all four channels, so 0 draws nothing and 1 keeps the tint.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, float transparency)
        {
            spriteBatch.Draw(texture, new Rectangle(x, y, width, height), color * transparency);
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            Draw(spriteBatch, 1);
        }
    }
}
