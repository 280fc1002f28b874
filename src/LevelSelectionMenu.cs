/*
 * Shows the level list for one world and lets the keyboard pick a level or switch worlds. Init
 * loads that world's backgrounds and builds one LevelItem per level ID in columns of four, each
 * starting off the right edge and sliding in. Update moves the selection, and Q/E start a
 * slide-out; when it ends, Init runs again for the new game.CurrentWorldIndex. Enter on an
 * unlocked item creates a Level and switches the game state. Init must run before Update or Draw,
 * since both read backgroundTexture1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace Hyperbolic
{
    public class LevelSelectionMenu
    {
        /// <summary>
        /// One tile in the list: it slides toward TargetPosition and draws its number, name, medal,
        /// best time or lock, taking its textures and fonts from the owning menu.
        /// </summary>
        protected class LevelItem
        {
            /// <summary>
            /// Tile size in pixels; Init also uses it to space the grid.
            /// </summary>
            public const int Width = 580;
            public const int Height = 160;

            /// <summary>
            /// Current top-left as drawn; the menu's fade-in and fade-out move it, while
            /// TargetPosition stays fixed.
            /// </summary>
            private Vector2 position;
            private string levelID;
            private int levelNumber;
            private Color itemColor;
            /// <summary>
            /// Set by Reload; the Unlocked getter also treats finished levels as unlocked.
            /// </summary>
            private bool unlocked;
            private bool selected;

            /// <summary>
            /// Chosen by Reload for medal ranks 1 to 3; a rank of 0 leaves it as it was.
            /// </summary>
            private Texture2D medalTexture;
            
            private LevelInfo info;

            private LevelSelectionMenu menu;

            public Vector2 Position
            {
                get { return position; }
                set { position = value; }
            }
            public Vector2 TargetPosition { get; set; }
            public string ID
            {
                get { return levelID; }
            }
            public bool Unlocked
            {
                // A finished level counts as unlocked whatever the stored flag says.
                get
                {
                    if (info.Finished)
                        return true;

                    return unlocked; 
                }
                set { unlocked = value; }
            }
            public bool Selected
            {
                get { return selected; }
                // Changes the tint: darker blue when selected, lighter blue otherwise; Draw uses
                // it only for unlocked items.
                set
                {
                    selected = value;
                    if (selected)
                        itemColor = new Color(100, 100, 200);
                    else
                        itemColor = new Color(200, 200, 255);
                }
            }
            
            /// <summary>
            /// Looks up the level's record by ID in game.LevelInfos, then calls Reload for the
            /// first medal and unlock check.
            /// </summary>
            public LevelItem(Vector2 targetPosition, string levelID, int levelNumber, LevelSelectionMenu menu)
            {
                this.levelID = levelID;
                this.levelNumber = levelNumber;
                this.menu = menu;
                TargetPosition = targetPosition;
                // Starts at the screen width so the item slides in from the right.
                position = new Vector2(HyperbolicGame.Width, targetPosition.Y);
                info = menu.game.LevelInfos[levelID];

                Reload();
            }

            /// <summary>
            /// Puts the item back off-screen so the slide-in plays again, then updates the medal
            /// texture and the unlock flag from the current records.
            /// </summary>
            public void Reload()
            {
                position.X = HyperbolicGame.Width;
                switch (info.AchievedMedal)
                {
                    case 1:
                        medalTexture = menu.bronzeMedalTexture;
                        break;
                    case 2:
                        medalTexture = menu.silverMedalTexture;
                        break;
                    case 3:
                        medalTexture = menu.goldMedalTexture;
                        break;
                }

                // The level the game marks as current is always open.
                if (levelID == menu.game.CurrentLevelID)
                    Unlocked = true;


                // Bonus levels: space01 needs at least bronze on every checked level, space02
                // silver and space03 gold.
                if (levelID == "space01")
                    if (AllMedalsAchieved(1))
                        Unlocked = true;
                if (levelID == "space02")
                    if (AllMedalsAchieved(2))
                        Unlocked = true;
                if (levelID == "space03")
                    if (AllMedalsAchieved(3))
                        Unlocked = true;
            }

            /// <summary>
            /// Checks the first 36 entries of LevelInfos.Values in enumeration order; ElementAt
            /// throws if there are fewer than 36.
            /// </summary>
            private bool AllMedalsAchieved(int medal)
            {
                for (int i = 0; i < 36; i++)
                {
                    LevelInfo info = menu.game.LevelInfos.Values.ElementAt(i);
                    if (info.AchievedMedal < medal)
                        return false;
                }

                return true;
            }
            
            public void Update(GameTime gameTime)
            {

            }

            /// <summary>
            /// Locked items get a see-through dark gray, a little stronger when selected (0.5
            /// instead of 0.3).
            /// </summary>
            public void Draw(SpriteBatch spriteBatch)
            {
                Color drawColor = itemColor;
                if (!Unlocked)
                {
                    if (Selected)
                        drawColor = Color.DarkGray * 0.5f;
                    else
                        drawColor = Color.DarkGray * 0.3f;
                }

                spriteBatch.Draw(menu.levelItemTexture, new Rectangle((int)position.X, (int)position.Y, Width, Height), drawColor);

                // The label is "world-level", so item 3 in world 2 reads "2-3".
                spriteBatch.DrawString(menu.game.fontNumbers, 
                    menu.worldNumber + "-" + levelNumber,
                    new Vector2(position.X + 45, position.Y + 50), 
                    Color.AntiqueWhite, 0, Vector2.Zero, 1f,
                    SpriteEffects.None, 1);

                // The name shows only when unlocked; the medal and best time also need the level
                // finished.
                if (Unlocked)
                {
                    spriteBatch.DrawString(menu.game.fontText,
                        info.Name,
                        new Vector2(position.X + 140, position.Y + 40),
                        Color.AntiqueWhite, 0, Vector2.Zero, 1f,
                        SpriteEffects.None, 1);
                    if (info.Finished)
                    {
                        if (medalTexture != null)
                            spriteBatch.Draw(medalTexture, new Rectangle((int)(position.X + Width - 170) , (int)position.Y + 50, 130, 130), Color.White);

                        // Shows minutes, seconds and hundredths: 1 min 5.47 s reads "01:05:47".
                        spriteBatch.DrawString(menu.game.fontText,
                            info.BestTime.ToString("mm\\:ss\\:ff"),
                            new Vector2(position.X + 140, position.Y + 90),
                            Color.AntiqueWhite, 0, Vector2.Zero, 0.6f,
                            SpriteEffects.None, 1);

                    }
                }
                else
                {
                    // Lock icon placed near the middle of the tile, at X plus Width/2 minus 40
                    // (250 px).
                    spriteBatch.Draw(menu.lockedTexture, new Rectangle((int)position.X + (Width / 2) - 40, (int)position.Y + 20, 100, 100), Color.White * 0.7f);
                    // For bonus levels, a hint goes to the right of the tile; the medal icon fills
                    // the gap in the text at X + 855 (580 + 290 − 15).
                    if (levelID == "space01"
                        || levelID == "space02"
                        || levelID == "space03")
                    {
                        Texture2D medal = null;
                        switch (levelID)
                        {
                            case "space01":
                                medal = menu.bronzeMedalTexture;
                                break;
                            case "space02":
                                medal = menu.silverMedalTexture;
                                break;
                            case "space03":
                                medal = menu.goldMedalTexture;
                                break;
                        }
                        spriteBatch.DrawString(menu.game.fontText,
                            "Beat all levels with          to unlock",
                            new Vector2(position.X + Width + 20, position.Y + 70),
                            Color.White,
                            0, Vector2.Zero, 0.7f,
                            SpriteEffects.None, 1f);

                        spriteBatch.Draw(medal, new Rectangle((int)position.X + Width + (Width / 2) - 15, (int)position.Y  + 62, 60, 60), Color.White);
                            

                    }
                }
            }
        }

        /// <summary>
        /// Item i sits in column i / 4 and row i % 4; Left and Right step by this amount.
        /// </summary>
        private const int ITEMS_PER_COLUMN = 4;
        /// <summary>
        /// Milliseconds between repeats while a navigation key is held.
        /// </summary>
        private const float INPUT_INTERVAL = 200;

        private List<LevelItem> levelItems;

        /// <summary>
        /// Protected so the nested LevelItem can read them through its menu reference.
        /// </summary>
        protected Texture2D bronzeMedalTexture;
        protected Texture2D silverMedalTexture;
        protected Texture2D goldMedalTexture;

        protected Texture2D levelItemTexture;
        protected Texture2D lockedTexture;
        private Color backgroundColor;
        private Texture2D headerTexture;
        private Texture2D footerTexture;
        private Texture2D arrowTexture;

        private Texture2D backgroundTexture1;
        private Texture2D backgroundTexture2;
        private Texture2D backgroundTexture3;
        
        /// <summary>
        /// worldIndex picks from LevelIDList and WorldInfos; worldNumber and worldName feed the
        /// header and item labels.
        /// </summary>
        protected int worldIndex;
        protected int worldNumber;
        protected string worldName;
        /// <summary>
        /// Milliseconds since input was last processed.
        /// </summary>
        private float inputTimer;
        /// <summary>
        /// Clamped to 0..Count−1 each time input is processed.
        /// </summary>
        private int selectedItemIndex;
        /// <summary>
        /// Updated only when input is processed, so both the repeat gate and the Enter press check
        /// compare against that moment.
        /// </summary>
        private KeyboardState previousKbState;
        private bool enterPressed;
        protected HyperbolicGame game;

        /// <summary>
        /// Scroll offset of the parallax layers; it falls by 100 px/s and wraps.
        /// </summary>
        float movingBackgroundPosX;

        /// <summary>
        /// While fadeOut runs, items slide left; Init follows when it ends.
        /// </summary>
        bool fadeOut;
        float fadeOutTimer;
        /// <summary>
        /// While fadeIn runs, items slide to their targets; Q/E are ignored in both fades.
        /// </summary>
        bool fadeIn;
        float fadeInTimer;

        float startingTimer;
        float startDelay = 0.5f;


        /// <summary>
        /// Loads only the UI textures shared by all worlds; backgrounds and items come from Init.
        /// </summary>
        public LevelSelectionMenu(HyperbolicGame game)
        {
            this.game = game;

            levelItemTexture = game.Content.Load<Texture2D>(@"Textures/UI/level_list_item");
            headerTexture = game.Content.Load<Texture2D>(@"Textures/UI/level_list_header");
            arrowTexture = game.Content.Load<Texture2D>(@"Textures/UI/level_list_arrow");

            bronzeMedalTexture = game.Content.Load<Texture2D>(@"Textures/UI/medal_bronze");
            silverMedalTexture = game.Content.Load<Texture2D>(@"Textures/UI/medal_silver");
            goldMedalTexture = game.Content.Load<Texture2D>(@"Textures/UI/medal_gold");

            lockedTexture = game.Content.Load<Texture2D>(@"Textures/UI/locked");

            levelItems = new List<LevelItem>();   
        }

        public void Init(int worldIndex)
        {
            this.worldIndex = worldIndex;
            // Only indices 0 to 3 load backgrounds; any other index keeps the previous textures
            // and color.
            if (worldIndex == 0)
            {
                backgroundTexture1 = game.Content.Load<Texture2D>(@"Textures/Backgrounds/skyscrapers1");
                backgroundTexture2 = game.Content.Load<Texture2D>(@"Textures/Backgrounds/skyscrapers2");
                backgroundTexture3 = game.Content.Load<Texture2D>(@"Textures/Backgrounds/skyscrapers3");
                backgroundColor = new Color(19, 37, 43);
            }
            else if (worldIndex == 1)
            {
                backgroundTexture1 = game.Content.Load<Texture2D>(@"Textures/Backgrounds/factory1");
                backgroundTexture2 = game.Content.Load<Texture2D>(@"Textures/Backgrounds/factory2");
                backgroundTexture3 = game.Content.Load<Texture2D>(@"Textures/Backgrounds/factory3");
                backgroundColor = new Color(239, 186, 71);
            }
            else if (worldIndex == 2)
            {
                backgroundTexture1 = game.Content.Load<Texture2D>(@"Textures/Backgrounds/hell1");
                backgroundTexture2 = game.Content.Load<Texture2D>(@"Textures/Backgrounds/hell4");
                backgroundTexture3 = game.Content.Load<Texture2D>(@"Textures/Backgrounds/hell3");
                backgroundColor = new Color(170, 30, 30);
            }
            else if (worldIndex == 3)
            {
                backgroundTexture1 = game.Content.Load<Texture2D>(@"Textures/Backgrounds/space1");
                backgroundTexture2 = game.Content.Load<Texture2D>(@"Textures/Backgrounds/space2");
                backgroundTexture3 = game.Content.Load<Texture2D>(@"Textures/Backgrounds/space3");
                backgroundColor = new Color(0, 0, 0);
            }

            // Item i goes to X = 50 + 630·(i/4), Y = 230 + 200·(i%4); i = 5 gives column 1, row 1,
            // so (680, 430).
            int startY = 230;
            int rowGap = 40;
            int columnGap = 50;

            // Clearing first keeps the items of the previous world out of the list.
            levelItems.Clear();
            List<string> levelIDs = game.LevelIDList[worldIndex];
            for (int i = 0; i < levelIDs.Count; i++)
            {
                levelItems.Add(
                    new LevelItem(new Vector2(
                        50 + ((LevelItem.Width + columnGap) * (i / ITEMS_PER_COLUMN)),
                        startY + ((LevelItem.Height + rowGap) * (i % ITEMS_PER_COLUMN))),
                        levelIDs[i], 
                        i + 1,
                        this));

            }

            this.worldIndex = worldIndex;
            worldNumber = game.WorldInfos[worldIndex].Number;
            worldName = game.WorldInfos[worldIndex].Name;

            // Starting with Enter counted as held means the Enter that opened the menu must be
            // released before a level can start, and the arrow keys still respond at once.
            previousKbState = new KeyboardState(new Keys[] { Keys.Enter });

            // Every new item starts at the screen width, so the slide-in plays from the beginning.
            fadeIn = true;
            fadeInTimer = 0;
            startingTimer = 0;
        }

        /// <summary>
        /// Rechecks medals and unlocks on the existing items and plays the slide-in again, without
        /// rebuilding the list or the backgrounds; the selection stays.
        /// </summary>
        public void Reload()
        {
            foreach (LevelItem item in levelItems)
            {
                item.Reload();
            }
            fadeIn = true;
            fadeInTimer = 0;
            startingTimer = 0;
        }

        /// <summary>
        /// Changes the game's world index at once; Init for that index runs only when the fade-out
        /// ends.
        /// </summary>
        private void NextWorld()
        {
            game.CurrentWorldIndex++;
            fadeOut = true;
        }

        private void PreviousWorld()
        {
            game.CurrentWorldIndex--;
            fadeOut = true;
        }


        public void Update(GameTime gameTime)
        {
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            inputTimer += seconds * 1000;
            // Input is read when 200 ms have passed or when no navigation key was held the last
            // time input was read, so a first press acts at once and a held key repeats every 200
            // ms.
            if (inputTimer > INPUT_INTERVAL
                || ( !previousKbState.IsKeyDown(Keys.Up)
                    && !previousKbState.IsKeyDown(Keys.Down)
                    && !previousKbState.IsKeyDown(Keys.Left)
                    && !previousKbState.IsKeyDown(Keys.Right)
                    && !previousKbState.IsKeyDown(Keys.Q)
                    && !previousKbState.IsKeyDown(Keys.E)))
            {
                inputTimer = 0;
                KeyboardState kbState = Keyboard.GetState();
                // Up and Down step by one across columns, so Down from index 3 goes to 4, the top
                // of the next column.
                if (kbState.IsKeyDown(Keys.Down))
                {
                    selectedItemIndex ++;
                    game.PlaySound("menu_bling", 0.5f);
                }
                else if (kbState.IsKeyDown(Keys.Up))
                {
                    selectedItemIndex --;
                    game.PlaySound("menu_bling", 0.5f);
                }

                if (kbState.IsKeyDown(Keys.Left))
                {
                    // Left moves only from the second column on.
                    if (selectedItemIndex >= ITEMS_PER_COLUMN)
                        selectedItemIndex -= ITEMS_PER_COLUMN;
                    game.PlaySound("menu_bling", 0.5f);
                }
                else if (kbState.IsKeyDown(Keys.Right))
                {
                    // Right moves only if index + 4 stays in range: with 10 items, 5 goes to 9, 6
                    // stays. The sound plays either way.
                    if (selectedItemIndex < levelItems.Count - ITEMS_PER_COLUMN)
                        selectedItemIndex += ITEMS_PER_COLUMN;
                    game.PlaySound("menu_bling", 0.5f);
                }

                // Blocking world changes during fades keeps the index from changing halfway
                // through a transition.
                if (!fadeOut && !fadeIn)
                {
                    if (kbState.IsKeyDown(Keys.E))
                    {
                        if (worldIndex < game.WorldInfos.Count - 1)
                            NextWorld();
                    }
                    else if (kbState.IsKeyDown(Keys.Q))
                    {
                        if (worldIndex > 0)
                            PreviousWorld();
                    }
                }
                if (selectedItemIndex < 0)
                    selectedItemIndex = 0;
                else if (selectedItemIndex >= levelItems.Count)
                    selectedItemIndex = levelItems.Count - 1;

                for (int i = 0; i < levelItems.Count; i++)
                {
                    levelItems[i].Selected = (i == selectedItemIndex);
                }

                enterPressed = kbState.IsKeyDown(Keys.Enter);

                // Acts only on a fresh Enter press; on a locked item the sound plays and nothing
                // else happens.
                if (enterPressed && !previousKbState.IsKeyDown(Keys.Enter))
                {
                    game.PlaySound("menu_enter", 0.5f);
                    LevelItem currItem = levelItems[selectedItemIndex];
                    if (currItem.Unlocked)
                    {
                        // Builds the level from the item's ID and the game's player, then switches
                        // GameState so the level takes over.
                        game.Level = new Level(currItem.ID, game.Player, game);
                        game.GameState = HyperbolicGame.State.Level;
                    }
                    enterPressed = false;
                }

                previousKbState = kbState;
            }
            

            // Wrapping at minus one texture width lets the repeated copies tile without a visible
            // seam.
            movingBackgroundPosX -= seconds * 100;
            if (movingBackgroundPosX < -backgroundTexture1.Width)
                movingBackgroundPosX = 0;

            // Item i starts moving after i × 0.1 s at 6000 px/s; after 1 s, Init rebuilds the
            // items for the new world, which starts the fade-in.
            if (fadeOut)
            {
                fadeOutTimer += seconds;

                for (int i = 0; i < levelItems.Count; i++)
                {
                    LevelItem item = levelItems[i];
                    if(fadeOutTimer > i * 0.1)
                        item.Position = new Vector2(item.Position.X - seconds * 6000, item.Position.Y);
                }

                if (fadeOutTimer > 1f)
                {
                    fadeOutTimer = 0;
                    fadeOut = false;
                    Init(game.CurrentWorldIndex);
                }
            }
            if (fadeIn)
            {
                // Same stagger as the fade-out at 3000 px/s; Math.Max clamps each item at its
                // target so it never overshoots.
                fadeInTimer += seconds;

                for (int i = 0; i < levelItems.Count; i++)
                {
                    LevelItem item = levelItems[i];
                    // Slide-in stops at the target X. Items with index above 14 don't start before
                    // the 1.5 s cutoff.
                    if (fadeInTimer > i * 0.1 && item.Position.X > item.TargetPosition.X)
                        item.Position = new Vector2(Math.Max(item.Position.X - seconds * 3000, item.TargetPosition.X), item.Position.Y);
                }

                // Clearing fadeIn after 1.5 s lets Q/E work again.
                if (fadeInTimer > 1.5f)
                {
                    fadeInTimer = 0;
                    fadeIn = false;
                }
            }
        }


        /// <summary>
        /// Drawn back to front: flat color, parallax layers, header, arrows with their key letters,
        /// then the items on top.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(game.blankTexture, new Rectangle(0, 0, HyperbolicGame.Width, HyperbolicGame.Height), backgroundColor);

            // Draws the screen width divided by the texture width, plus two copies, so the scroll
            // offset never shows a gap; a 1920 px screen with an 800 px texture gives 4 copies.
            int bgs = HyperbolicGame.Width / backgroundTexture1.Width;
            for (int i = 0; i < bgs + 2; i++)
            {
                
                // Each world uses its own layer order and heights, but all layers are spaced by
                // backgroundTexture1's width.
                if(worldIndex == 0 || worldIndex == 1)
                {
                    int offset = 620;
                    if(worldIndex == 0)
                        offset = 350;

                    spriteBatch.Draw(backgroundTexture3, new Vector2(movingBackgroundPosX + i * backgroundTexture1.Width, offset), Color.Gray);
                    spriteBatch.Draw(backgroundTexture2, new Vector2(movingBackgroundPosX + i * backgroundTexture1.Width, offset), Color.Gray);
                    spriteBatch.Draw(backgroundTexture1, new Vector2(movingBackgroundPosX + i * backgroundTexture1.Width, offset), Color.Gray);
                }
                else if (worldIndex == 2)
                {
                    spriteBatch.Draw(backgroundTexture3, new Vector2(movingBackgroundPosX + i * backgroundTexture1.Width, 600), Color.Gray);
                    spriteBatch.Draw(backgroundTexture1, new Vector2(movingBackgroundPosX + i * backgroundTexture1.Width, 700), Color.Gray);
                    spriteBatch.Draw(backgroundTexture2, new Vector2(movingBackgroundPosX + i * backgroundTexture1.Width, 800), Color.Gray);
                }
                else if (worldIndex == 3)
                {
                    spriteBatch.Draw(backgroundTexture3, new Vector2(movingBackgroundPosX + i * backgroundTexture1.Width, 0), Color.Gray);
                    spriteBatch.Draw(backgroundTexture2, new Vector2(movingBackgroundPosX + i * backgroundTexture1.Width, 0), Color.Gray);
                    spriteBatch.Draw(backgroundTexture1, new Vector2(movingBackgroundPosX + i * backgroundTexture1.Width, 780), Color.Gray);
                }
            }
            


            spriteBatch.Draw(headerTexture, new Rectangle(300, 20, 1300, 160), Color.White);

            // The flipped arrow on the left goes with Q; the plain arrow on the right goes with E.
            spriteBatch.Draw(arrowTexture, new Rectangle(150, 50, 100, 100), null, Color.White, 0, new Vector2(0, 0), SpriteEffects.FlipHorizontally, 0);
            spriteBatch.Draw(arrowTexture, new Rectangle(1700, 50, 100, 100), Color.White);

            spriteBatch.DrawString(game.fontNumbers, "Q", new Vector2(200, 60), Color.AntiqueWhite);
            spriteBatch.DrawString(game.fontNumbers, "E", new Vector2(1715, 60), Color.AntiqueWhite);

            string headerText = worldNumber + " - " + worldName;
            // Centers the header by taking half its measured width off the screen's midpoint.
            int headerTextX = (int)(HyperbolicGame.Width / 2 - game.fontNumbers.MeasureString(headerText).X / 2);
            spriteBatch.DrawString(game.fontNumbers, headerText, new Vector2(headerTextX, 45), Color.AntiqueWhite, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 1f);
                
            // Items come last so they sit on top of the background and header.
            foreach (LevelItem levelItem in levelItems)
            {
                levelItem.Draw(spriteBatch);
            }
        }
    }
}
