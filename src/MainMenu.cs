/*
 * Runs the title screen. Each frame, Update reads the keyboard and first gamepad behind a repeat
 * delay, moves a clamped selection through five buttons, acts on a fresh Enter or A press and
 * scrolls two background layers. Draw then paints the layers, the full-screen menu art, the
 * buttons and an optional info panel. The selection index, the previous input states and the
 * scroll offsets carry over between frames. Choosing play hands control to level selection through
 * game.GameState, and the music and SFX toggles set game flags that Draw reads.
 */
using Hyperbolic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hyperbolic
{
    public class MainMenu
    {
        private const float INPUT_INTERVAL = 250.0f;

        //Sprite Textures
        private Texture2D backgroundTexture;
        private Texture2D movingBackgroundTexture;
        private Texture2D movingBackgroundTexture2;
        private Texture2D buttonTexture;


        private UIButton playButton;
        private UIButton musicButton;
        private UIButton sfxButton;
        private UIButton infoButton;
        private UIButton quitButton;

        /// <summary>
        /// Navigation order for Left and Right: the list index, not the screen position, decides
        /// which button a press moves to.
        /// </summary>
        private List<UIButton> menuItems;

        private bool showInfo = false;

        private float movingBackgroundPosX;
        private float movingBackgroundPosX2;
        /// <summary>
        /// Milliseconds since the last input read; reset to zero each time input is read.
        /// </summary>
        private float inputTimer;
        private int selectedItemIndex;
        /// <summary>
        /// States from the last input read, not the last frame. They change only when the gated
        /// input block runs, and both the repeat gate and the Enter edge check rely on this.
        /// </summary>
        private KeyboardState previousKbState;
        private GamePadState previousGpState;
        private bool enterPressed;

        /// <summary>
        /// Position of the highlighted button; selectedItemIndex is kept inside the list bounds, so
        /// this does not index out of range.
        /// </summary>
        public Vector2 SelectedItemPosition
        {
            get { return menuItems[selectedItemIndex].Position; }
        }

        protected HyperbolicGame game;

        public MainMenu(HyperbolicGame game)
        {
            this.game = game;
            backgroundTexture = game.Content.Load<Texture2D>("Textures/UI/main_menu_bg");

            movingBackgroundTexture = game.Content.Load<Texture2D>("Textures/Backgrounds/skyscrapers1");
            movingBackgroundTexture2 = game.Content.Load<Texture2D>("Textures/Backgrounds/skyscrapers2");


            playButton = new UIButton(game.Content.Load<Texture2D>("Textures/UI/button_play"), 600, 50, 650, 350);
            
            musicButton = new UIButton(game.Content.Load<Texture2D>("Textures/UI/button_music"), 350, 50, 150, 150);
            sfxButton = new UIButton(game.Content.Load<Texture2D>("Textures/UI/button_sfx"), 350, 210, 150, 150);
            
            infoButton = new UIButton(game.Content.Load<Texture2D>("Textures/UI/button_help"), 1300, 50, 150, 150);
            quitButton = new UIButton(game.Content.Load<Texture2D>("Textures/UI/button_exit"), 1300, 210, 150, 150);

            menuItems = new List<UIButton>();
            menuItems.Add(musicButton);
            menuItems.Add(sfxButton);
            menuItems.Add(playButton);
            menuItems.Add(infoButton);
            menuItems.Add(quitButton);
            // Index 2 is playButton in the order just built, so play starts highlighted.
            selectedItemIndex = 2;

            // The menu song starts looping as soon as the menu is built.
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(game.menuSong);
        }

        public void Update(GameTime gameTime)
        {
            inputTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Input is read at once if no arrow or D-pad direction was held at the last read, so a
            // fresh press reacts immediately. While one stays held, reads repeat every 250 ms.
            if (inputTimer > INPUT_INTERVAL || 
                (!previousKbState.IsKeyDown(Keys.Left) &&
                !previousKbState.IsKeyDown(Keys.Right) &&
                !previousGpState.IsButtonDown(Buttons.DPadLeft) &&
                !previousGpState.IsButtonDown(Buttons.DPadRight))) {

                inputTimer = 0.0f;

                KeyboardState kbState = Keyboard.GetState();
                GamePadState gpState = GamePad.GetState(PlayerIndex.One);

          

                if (kbState.IsKeyDown(Keys.Right) || 
                    gpState.IsButtonDown(Buttons.DPadRight))
                {
                    // Right is checked first, so holding both directions moves right.
                    selectedItemIndex++;
                    game.PlaySound("menu_bling", 0.7f);

                }
                else if (kbState.IsKeyDown(Keys.Left) ||
                         gpState.IsButtonDown(Buttons.DPadLeft))
                {
                    selectedItemIndex--;
                    game.PlaySound("menu_bling", 0.7f);

                }


                // Clamped rather than wrapped. Right on quit (index 4) raises the index to 5, and
                // it is set back to 4 after the sound has already played.
                if (selectedItemIndex < 0)
                {
                    selectedItemIndex = 0;
                }
                else if (selectedItemIndex >= menuItems.Count)
                {
                    selectedItemIndex = menuItems.Count - 1;
                }


                // Exactly one button gets Selected set: the one at the clamped index.
                for (int i = 0; i < menuItems.Count; i++)
                {
                    menuItems[i].Selected = (i == selectedItemIndex);
                }

                enterPressed = kbState.IsKeyDown(Keys.Enter) ||
                                  gpState.IsButtonDown(Buttons.A);

                // Acts only on the read where Enter or A goes down, so holding either does not
                // repeat the action.
                if (enterPressed && !previousKbState.IsKeyDown(Keys.Enter) && !previousGpState.IsButtonDown(Buttons.A))
                {
                    game.PlaySound("menu_enter", 1.0f);
                    UIButton currItem = menuItems[selectedItemIndex];

                if (currItem == playButton)
                {
                    game.LevelSelectionMenu.Init(game.CurrentWorldIndex);
                    game.GameState = HyperbolicGame.State.LevelSelection;
                }
                else if (currItem == musicButton)
                {
                    if (game.PlayMusic)
                    {
                        game.PlayMusic = false;
                    }
                    else
                    {
                        game.PlayMusic = true;
                    }
                    // Only the music and SFX toggles are followed by UpdateSavegame; the info
                    // panel and quit are not.
                    game.UpdateSavegame();
                }
                else if (currItem == sfxButton)
                {
                    game.PlaySFX = !game.PlaySFX;
                    game.UpdateSavegame();
                }
                else if (currItem == infoButton)
                {
                    // A press on the info button shows the panel and a second press hides it;
                    // moving the selection away leaves it as it was.
                    showInfo = !showInfo;
                }
                else if (currItem == quitButton)
                {
                    game.Exit();
                }

                    enterPressed = false;
                }

                previousKbState = kbState;
                previousGpState = gpState;
            }

 
            // Buttons are updated every frame, even when the input read is skipped.
            foreach (UIButton item in menuItems)
            {
                item.Update(gameTime);
            }


            // The front layer scrolls at 100 px/s and the back one at 50 px/s, giving a parallax
            // effect.
            movingBackgroundPosX -= (float)gameTime.ElapsedGameTime.TotalSeconds * 100.0f;
            movingBackgroundPosX2 -= (float)gameTime.ElapsedGameTime.TotalSeconds * 50.0f;

            // Snapping back to 0 after one full texture width makes the tiled strip loop, because
            // the tile drawn at i * width then lands where the previous one stood.
            if (movingBackgroundPosX < -movingBackgroundTexture.Width)
            {
                movingBackgroundPosX = 0.0f;
            }

            if (movingBackgroundPosX2 < -movingBackgroundTexture2.Width)
            {
                movingBackgroundPosX2 = 0.0f;
            }

        }



        public void Draw(SpriteBatch spriteBatch)
        {
            // Integer division counts whole tiles across the screen, and two extra tiles cover the
            // partial one and the offset of up to one width. With an 800 px texture on a 1920 px
            // screen, 2 + 2 = 4 tiles span 3200 px and still reach 2400 px at the largest offset.
            int numIncomingFloorTiles =
              HyperbolicGame.Width / movingBackgroundTexture2.Width;

            for (int i = 0; i < numIncomingFloorTiles + 2; i++)
            {
                // Tinting with Color.Black at half strength draws the skyline as a translucent
                // dark silhouette; the back layer sits 50 px lower.
                spriteBatch.Draw(movingBackgroundTexture2,
                  new Vector2(movingBackgroundPosX2 +
                    i * movingBackgroundTexture2.Width, 50), Color.Black * 0.5f);
            }

             numIncomingFloorTiles =
              HyperbolicGame.Width / movingBackgroundTexture.Width;

            for (int i = 0; i < numIncomingFloorTiles + 2; i++)
            {
                spriteBatch.Draw(movingBackgroundTexture,
                  new Vector2(movingBackgroundPosX +
                    i * movingBackgroundTexture.Width, 0), Color.Black * 0.5f);
            }


    

            // The menu art is stretched over the whole screen after the scrolling layers, so it
            // covers them wherever it is opaque.
            spriteBatch.Draw(backgroundTexture, new Rectangle(0, 0, HyperbolicGame.Width, HyperbolicGame.Height), Color.White);
            playButton.Draw(spriteBatch);
            infoButton.Draw(spriteBatch);
            quitButton.Draw(spriteBatch);

            if (game.PlayMusic)
            {
                musicButton.Draw(spriteBatch);
            }
            else
            {
                musicButton.Draw(spriteBatch, 0.5f);

            }

            if (game.PlaySFX)
            {
                sfxButton.Draw(spriteBatch);

            } else
            {
                sfxButton.Draw(spriteBatch, 0.5f);

            }

            // Drawn last so the panel and its text sit above everything else; a black rectangle at
            // 80% alpha darkens the area behind the text.
            if (showInfo)
            {
                spriteBatch.Draw(game.blankTexture, new Rectangle(455, 250, 1000, 500), Color.Black * 0.8f);
                spriteBatch.DrawString(game.fontText, "Hyperbolic - 2D Platformer, Copyright 2015", new Vector2(500, 300), Color.White);

                spriteBatch.DrawString(game.fontText, "Programming, Graphics, Music and Game Design", new Vector2(550, 400), Color.White, 0f, Vector2.Zero, 0.8f, SpriteEffects.None, 1f);
                spriteBatch.DrawString(game.fontNumbers, "Alex Sample", new Vector2(800, 450), Color.White);
                spriteBatch.DrawString(game.fontText, "www.studio.example", new Vector2(750, 550), Color.White, 0f, Vector2.Zero, 0.8f, SpriteEffects.None, 1f);



            }

     }


    }
}
