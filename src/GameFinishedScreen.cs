/*
 * The end-of-game screen. Init plays a fanfare and starts the menu song. Init has to be called
 * when the screen is entered, because the constructor only loads the texture. Update returns to
 * the main menu when Enter is down. Draw paints a black full-screen backdrop and the
 * finished-screen image, then prints the total play time and attempt count at fixed pixel
 * positions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Hyperbolic
{
    public class GameFinishedScreen
    {
        Texture2D finishedScreenTexture;
        HyperbolicGame game;
        public GameFinishedScreen(HyperbolicGame game)
        {
            this.game = game;
            finishedScreenTexture = game.Content.Load<Texture2D>("Textures/UI/finished_screen");    
        }

        public void Init()
        {
            game.SoundEffects["victory_fanfare"].Play(1f,0f,0f);
            game.currentSongName = "Menu Melancholy";
            MediaPlayer.Resume();
            MediaPlayer.Play(game.menuSong);            
        }

        public void Update(GameTime gameTime)
        {
            KeyboardState state = Keyboard.GetState();
            if (state.IsKeyDown(Keys.Enter))
            {
                game.SoundEffects["menu_enter"].Play(1f, 0f, 0f);
                game.GameState = HyperbolicGame.State.MainMenu;
            }
                
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(game.blankTexture, new Rectangle(0, 0, HyperbolicGame.Width, HyperbolicGame.Height),Color.Black);
            // The image and the two numbers below use fixed pixel coordinates, so they line up
            // only with this 1000x616 placement.
            spriteBatch.Draw(finishedScreenTexture, new Rectangle(460, 200, 1000, 616), Color.White);
            // The backslashes escape the colons in the custom format; for example, 1 h 5 min 9 s
            // prints 01:05:09.
            spriteBatch.DrawString(game.fontNumbersBig, game.TotalPlayTime.ToString(@"hh\:mm\:ss"),new Vector2(580,670),Color.Black);
            spriteBatch.DrawString(game.fontNumbersBig, game.TotalAttemps.ToString(),new Vector2(1140,670),Color.Black);

        }
    }
}
