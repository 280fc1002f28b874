/*
 * Runs a full-screen XNA-style game that moves between a main menu, level selection, a playing
 * level and a finished screen, sending each frame's Update and Draw to the object for the current
 * GameState. LoadContent reads the level list into per-world ID lists and a LevelInfo dictionary.
 * It then overlays progress from an encrypted savegame, which UpdateSavegame writes back in the
 * same line order. Each state draws into an offscreen render target that is then stretched over
 * the back buffer at the desktop resolution. A level adds a camera transform, an optional
 * per-level shader technique and a second HUD pass without the camera.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;

namespace Hyperbolic
{
    /// <summary>
    /// Holds the shared data (level infos, sound effects, fonts, tileset textures) that the menu,
    /// level-selection, finished-screen and player objects reach through the game reference passed
    /// to their constructors.
    /// </summary>
    public class HyperbolicGame : Game
    {
        public const string SavegameCipher = "Hyp05-x!";

        /// <summary>
        /// Filled from the display mode in Initialize and used as the destination rectangle when a
        /// render target is stretched onto the screen.
        /// </summary>
        public static Point Resolution = new Point();

        /// <summary>
        /// Static initializers read the display mode once, when the type is first used, so Width
        /// and Height are the desktop size; they size the render targets and scale the shader's
        /// player position.
        /// </summary>
        public static int Width = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
        public static int Height = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
        public static int Tilesize = 64;
        /// <summary>
        /// Scale relative to a 900-pixel-high screen: on a 1080-pixel display it is 1080 / 900 =
        /// 1.2, and at 900 it is 1.0.
        /// </summary>
        public static float SizeRelation = Height / 900.0f;
        public static int DrawingTilesize = Tilesize;

        /// <summary>
        /// DoNotVerify returns the path even when the folder does not exist yet; UpdateSavegame
        /// creates it before writing.
        /// </summary>
        public static string AppDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify) + "/Hyperbolic";
        public static string SavegamePath = AppDataDir + "/savegame.dat";

        /// <summary>
        /// Possible game states
        /// </summary>
        public enum State { Level, LevelSelection, MainMenu, GameFinishedScreen }

        /// <summary>
        /// Update and Draw both dispatch on this value, and the constructor starts it at MainMenu.
        /// </summary>
        public State GameState { get; set; }        //Current state of the Game

        // Options menu options
        public static float MusicVolume = 0.7f;     //[0.0f, 1.0f]
        /// <summary>
        /// When set, the next Update reloads the level selection and switches to it before the
        /// state dispatch.
        /// </summary>
        private bool backToMenu = false;

        private Player player;                      //player object
        private Level level;                        //level object
        private MainMenu menu;
        /// <summary>
        /// Keyed by the first field of each level_list.txt line; savegame entries are looked up
        /// here by the same ID.
        /// </summary>
        private Dictionary<string, LevelInfo> levelInfos;
        
        // Fonts
        public SpriteFont fontText;                 //Level font
        public SpriteFont fontNumbers;
        public SpriteFont fontNumbersBig;
        // Input
        private KeyboardState previousKbState;      // For checking button presses
        // Textures
        public Texture2D blankTexture;              // Empty white texture. Can be tinted
        // Audio
        bool playMusic;
        public Song menuSong;
        public string currentSongName = null;

        // Rendering
        GraphicsDeviceManager graphics;             // Reference to graphics object
        SpriteBatch spriteBatch;                    // SpriteBatch object, with which can be drawn in Draw method    

        // Shaders
        private Effect shader;
        /// <summary>
        /// Offscreen target that every state draws into before it is stretched onto the back
        /// buffer.
        /// </summary>
        private RenderTarget2D renderTarget;
        RenderTarget2D renderTargetHUD; 

        public Player Player
        {
            get { return player; }
            set { player = value; }
        }

        public Level Level
        {
            get { return level; }
            set { level = value; }
        }

        public MainMenu Menu
        {
            get
            {
                return menu;
            }
            set
            {
                menu = value;
            }
        }

        public LevelSelectionMenu LevelSelectionMenu { get; set; }
        public GameFinishedScreen GameFinishedScreen { get; set; }

        public Dictionary<string, LevelInfo> LevelInfos
        {
            get { return levelInfos; }
        }

        /// <summary>
        /// A List, containing all levels, sorted by worlds
        /// </summary>
        public List<List<string>> LevelIDList { get; set; }

        /// <summary>
        /// Written as the first savegame line; a new savegame starts it at "intro01".
        /// </summary>
        public string CurrentLevelID { get; set; }

        public List<WorldInfo> WorldInfos { get; set; }

        public int CurrentWorldIndex { get; set; }

        //Statistics
        public int TotalAttemps { get; set; }

        public TimeSpan TotalPlayTime { get; set; }

        public List<Texture2D> TilesetTextures { get; set; }

        public bool PlayMusic
        {
            get { return playMusic; }
            set
            {
                playMusic = value; 
                // Muting works through MediaPlayer.Volume, not by stopping playback, so a later
                // change to MusicVolume only reaches the player when this property is set again.
                if (value)
                    MediaPlayer.Volume = HyperbolicGame.MusicVolume;
                else
                    MediaPlayer.Volume = 0;
            }
        }

        public bool PlaySFX { get; set; }

        /// <summary>
        /// Contains all loaded sound effects
        /// </summary>
        public Dictionary<string, SoundEffect> SoundEffects { get; set; }

        /// <summary>
        /// SoundEffect.MasterVolume is global, so every effect played through PlaySound is scaled
        /// by 0.1 on top of its own volume.
        /// </summary>
        public HyperbolicGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            GameState = State.MainMenu;

            // Turn down SFX a bit
            SoundEffect.MasterVolume = 0.1f;
        }

        /// <summary>
        /// The back buffer is set to the desktop size in full screen, and ApplyChanges runs before
        /// base.Initialize, which then calls LoadContent with the device in that mode.
        /// </summary>
        protected override void Initialize()
        {
            Resolution.X = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            Resolution.Y = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;

            // Fullscreen
            graphics.PreferredBackBufferWidth = Resolution.X;
            graphics.PreferredBackBufferHeight = Resolution.Y;
            graphics.IsFullScreen = true;
            graphics.ApplyChanges();

            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Create dictionary for accessing the levels easily
            levelInfos = new Dictionary<string, LevelInfo>();
            LevelIDList = new List<List<string>>();
            // Load Level list data files and create LevelInfo Objects
            Stream stream = TitleContainer.OpenStream("Content/Levels/level_list.txt");
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                int worldIndex = -1;
                // Level numbers are 1-based within each world: for #WORLD, a, b, #WORLD, c the
                // numbers are 1, 2, 1.
                int levelIndex = 1;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith("#WORLD"))
                    {
                        worldIndex++;
                        levelIndex = 1;
                        LevelIDList.Add(new List<string>());
                        // Consumes the header so that the following level line is parsed in this
                        // same iteration; a header on the last line leaves line null for Split.
                        line = reader.ReadLine();
                    }
                    string[] levelData = line.Split(';');
                    LevelIDList[worldIndex].Add(levelData[0]);
                    // Create LevelInfo Object and add it to the dict
                    levelInfos.Add(levelData[0], new LevelInfo()
                                                    {
                                                        Name = levelData[1],
                                                        Number = levelIndex,
                                                        TimeForSilver = TimeSpan.Parse(levelData[2]),
                                                        TimeForGold = TimeSpan.Parse(levelData[3])
                                                    }
                                   );
                    levelIndex++;
                }

            }
            stream.Close();

            // Load Savegame
            if (File.Exists(SavegamePath))
            {
                string decryptedData;
                using (FileStream fs = new FileStream(SavegamePath, FileMode.Open))
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    // The whole file is read into memory, turned into a string and decrypted by
                    // StringHelper before any line is parsed.
                    byte[] encryptedData = reader.ReadBytes(Convert.ToInt32(fs.Length));
                    decryptedData = StringHelper.CesarDecrypt(StringHelper.GetString(encryptedData));
                }
                using (StringReader strReader = new StringReader(decryptedData))
                {
                    // Line order must match UpdateSavegame: current level ID, music flag, SFX
                    // flag, attempts, play time, then one id;bestTime line per finished level.
                    try
                    {
                        CurrentLevelID = strReader.ReadLine();
                        // Setting PlayMusic here also applies the music volume to MediaPlayer.
                        PlayMusic = bool.Parse(strReader.ReadLine());
                        PlaySFX = bool.Parse(strReader.ReadLine());
                        TotalAttemps = int.Parse(strReader.ReadLine());
                        TotalPlayTime = TimeSpan.Parse(strReader.ReadLine());

                        string line;
                        // Level entries end at the end of input or at the first empty line.
                        while ((line = strReader.ReadLine()) != null && line != "")
                        {
                            string[] data = line.Split(';');
                            string levelID = data[0];
                            // An ID that is not in levelInfos throws here; the catch then ends
                            // loading, so later entries are skipped while those already applied
                            // stay.
                            LevelInfo info = levelInfos[levelID];
                            info.Finished = true;
                            info.BestTime = TimeSpan.Parse(data[1]);
                        }
                    }
                    catch (Exception)
                    {
                        // A parse failure is only logged: fields read before the failing line keep
                        // their values and the rest keep their defaults.
                        Console.WriteLine("Error reading Savegame file.");
                    }
                }
            }
            else  // Savegame file doesnt exist... create initial Savegame file
            {
                // Without a savegame, play starts at intro01 with music and SFX on, and the file
                // is written at once so the next launch takes the loading path.
                CurrentLevelID = "intro01";
                PlayMusic = true;
                PlaySFX = true;
                UpdateSavegame();
            }

            // Worlds numbered 1 to 4; TilesetTextures below is filled in the same order.
            WorldInfos = new List<WorldInfo>()
                                  {
                                      new WorldInfo() { Number = 1, Name = "Downtown"},
                                      new WorldInfo() { Number = 2, Name = "Factory"},
                                      new WorldInfo() { Number = 3, Name = "Hell" },
                                      new WorldInfo() { Number = 4, Name = "Outer Space"}
                                  };

            // Fonts
            fontText = Content.Load<SpriteFont>("moire");
            fontNumbers = Content.Load<SpriteFont>("haettenschweiler");
            fontNumbersBig = Content.Load<SpriteFont>("haettenschweiler_big");
            blankTexture = Content.Load<Texture2D>("Textures/UI/blank_texture");

            // Load Sound Effect objects
            SoundEffects = new Dictionary<string, SoundEffect>();
            // These keys are the names that PlaySound looks up.
            SoundEffects.Add("menu_bling", Content.Load<SoundEffect>("Audio/SFX/menu_bling"));
            SoundEffects.Add("menu_enter", Content.Load<SoundEffect>("Audio/SFX/menu_enter"));
            SoundEffects.Add("victory_fanfare", Content.Load<SoundEffect>("Audio/SFX/victory_fanfare"));
            SoundEffects.Add("player_jump", Content.Load<SoundEffect>("Audio/SFX/player_jump"));
            SoundEffects.Add("player_landing", Content.Load<SoundEffect>("Audio/SFX/player_landing"));
            SoundEffects.Add("level_finished", Content.Load<SoundEffect>("Audio/SFX/level_finished"));
            SoundEffects.Add("powerup_collected", Content.Load<SoundEffect>("Audio/SFX/powerup_collected"));
            SoundEffects.Add("player_death", Content.Load<SoundEffect>("Audio/SFX/player_death"));
            SoundEffects.Add("collect_star", Content.Load<SoundEffect>("Audio/SFX/collect_star"));


            // Load song
            menuSong = Content.Load<Song>("Audio/BGM/Menu Melancholy");
           
            // create spritebatch
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // create Objects:
            Menu = new MainMenu(this);
            LevelSelectionMenu = new LevelSelectionMenu(this);
            GameFinishedScreen = new GameFinishedScreen(this);
            Player = new Player(Level, this);

            // Shader
            shader = Content.Load<Effect>("shaders");
            
            // Texture templates
            TilesetTextures = new List<Texture2D>();
            TilesetTextures.Add(Content.Load<Texture2D>("Textures/blocks"));
            TilesetTextures.Add(Content.Load<Texture2D>("Textures/factory"));
            TilesetTextures.Add(Content.Load<Texture2D>("Textures/hell"));
            TilesetTextures.Add(Content.Load<Texture2D>("Textures/space"));

            // Both targets use the desktop Width and Height captured at type initialization.
            renderTarget = new RenderTarget2D(GraphicsDevice, Width, Height);
            renderTargetHUD = new RenderTarget2D(GraphicsDevice, HyperbolicGame.Width, HyperbolicGame.Height);
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Serializes progress as plain lines in the order LoadContent reads them, encrypts the
        /// text with StringHelper and rewrites the file. Only levels with Finished set produce an
        /// entry, for example intro01;00:00:42.5000000. Booleans are written as True or False,
        /// which bool.Parse reads back.
        /// </summary>
        public void UpdateSavegame()
        {
            StringWriter writer = new StringWriter();
            writer.WriteLine(CurrentLevelID);
            writer.WriteLine(PlayMusic);
            writer.WriteLine(PlaySFX);
            writer.WriteLine(TotalAttemps);
            writer.WriteLine(TotalPlayTime);
            foreach (KeyValuePair<string, LevelInfo> entry in levelInfos)
            {
                //Level Name / Key
                LevelInfo levelInfo = entry.Value;
                if (levelInfo.Finished)
                {
                    writer.WriteLine(entry.Key + ";" + levelInfo.BestTime);
                }
            }
            writer.Close();

            string encryptedData = StringHelper.CesarEncrypt(writer.ToString());
            byte[] binaryData = StringHelper.GetBytes(encryptedData);

            if (!Directory.Exists(AppDataDir))
                Directory.CreateDirectory(AppDataDir);

            // FileMode.Create truncates an existing file, so each call replaces the whole
            // savegame.
            using (FileStream fs = new FileStream(SavegamePath, FileMode.Create))
            using (BinaryWriter binWriter = new BinaryWriter(fs))
            {
                binWriter.Write(binaryData);
            }
        }

        /// <summary>
        /// Does nothing while PlaySFX is off. A name not among the loaded keys throws
        /// KeyNotFoundException, and the volume is passed on with zero pitch and pan.
        /// </summary>
        public void PlaySound(string sfxName, float volume)
        {
            if (PlaySFX)
                SoundEffects[sfxName].Play(volume, 0.0f, 0.0f);
        }

        protected override void Update(GameTime gameTime)
        {
            // The order is base.Update, then the backToMenu switch, then the handler for the
            // current state, then Escape handling, so a state change made by Escape reaches the
            // handlers on the next frame.
            base.Update(gameTime);
            KeyboardState kb = Keyboard.GetState();

            if (backToMenu)
            {
                LevelSelectionMenu.Reload();
                GameState = State.LevelSelection;
                backToMenu = false;
            }

            if (GameState == State.Level) 
            {
                Level.Update(gameTime);
            }
            else if (GameState == State.LevelSelection)
            {
                LevelSelectionMenu.Update(gameTime);
            }
            else if (GameState == State.MainMenu)
            {
                Menu.Update(gameTime);
            }
            else if (GameState == State.GameFinishedScreen)
            {
                GameFinishedScreen.Update(gameTime);
            }

            

            // Edge detection against the state saved at the end of the previous Update: the action
            // fires only on the frame Escape goes down, so holding the key does not repeat it.
            if (kb.IsKeyDown(Keys.Escape) && !previousKbState.IsKeyDown(Keys.Escape))
            {
                if (GameState == State.MainMenu)
                {
                    this.Exit();
                }
                else if (GameState == State.LevelSelection)
                {
                    GameState = State.MainMenu;
                }
                else if (GameState == State.GameFinishedScreen)
                {
                    GameState = State.MainMenu;
                }
                else if (GameState == State.Level)
                {
                    // Inside a level, Escape toggles pause instead of leaving.
                    Level.Paused = !Level.Paused;
                }

            }

            previousKbState = kb;
        }

        /// <summary>
        /// Each branch draws into renderTarget, switches back to the back buffer with
        /// SetRenderTarget(null), and stretches the target over the full Resolution.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // Draw game + HUD
            if (GameState == State.Level)
            {
                // The world batch uses the camera matrix and, when the level names a shader
                // technique, the shared effect.
                GraphicsDevice.SetRenderTarget(renderTarget);
                GraphicsDevice.Clear(Level.BackgroundColor);

                // Normal level rendering
                spriteBatch.Begin(
                    effect: level.Shader != null ? shader : null, transformMatrix: Level.Camera.GetMatrix());
                
                // Shader if it is set in the level file. Only pass it the player position
                if (level.Shader != null)
                {
                    shader.CurrentTechnique = shader.Techniques[level.Shader];
                    // Player position plus camera offset is divided by the desktop size to give a
                    // fraction of the screen: with X 960, camera X 0 and Width 1920 the shader
                    // gets 0.5.
                    shader.Parameters["playerPosition"].SetValue(new Vector2(((Player.Position.X + Level.Camera.Position.X) / Width), ((Player.Position.Y + Level.Camera.Position.Y) / Height)));

                    foreach (EffectPass pass in shader.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                    }
                }
                
                Level.Draw(spriteBatch);

                spriteBatch.End();

                // The HUD gets its own batch without the camera matrix, so it stays fixed on
                // screen while going into the same target.
                spriteBatch.Begin();
                Level.DrawHUD(spriteBatch);
                spriteBatch.End();

                GraphicsDevice.SetRenderTarget(null);
                
                // Draw renderTarget (world) on screen.
                spriteBatch.Begin(SpriteSortMode.Immediate);
                
                if (Level.LevelID == "space02")
                {
                    // Weird bug in the space02 level. Flip texture vertically.
                    spriteBatch.Draw(renderTarget, new Rectangle(0, 0, HyperbolicGame.Resolution.X, HyperbolicGame.Resolution.Y), null, Color.White, 0, Vector2.Zero, SpriteEffects.FlipVertically, 1.0f);
                }
                else
                {
                    spriteBatch.Draw(renderTarget, new Rectangle(0, 0, HyperbolicGame.Resolution.X, HyperbolicGame.Resolution.Y), Color.White);
                }
               
                spriteBatch.End();
            }

            // Draw Levelselection
            else if (GameState == State.LevelSelection)
            {
                // render into target
                GraphicsDevice.SetRenderTarget(renderTarget);
                
                // NonPremultiplied blending is used here and on the finished screen, while the
                // main menu batch keeps the default blend state.
                spriteBatch.Begin(blendState: BlendState.NonPremultiplied);
                LevelSelectionMenu.Draw(spriteBatch);
                spriteBatch.End();
                
                // Draw target on screen
                GraphicsDevice.SetRenderTarget(null);
                spriteBatch.Begin();
                spriteBatch.Draw(renderTarget, new Rectangle(0, 0, HyperbolicGame.Resolution.X, HyperbolicGame.Resolution.Y), Color.White);
                spriteBatch.End();
            }
            // Draw Menu
            else if (GameState == State.MainMenu)
            {
                // render into target
                GraphicsDevice.SetRenderTarget(renderTarget);
                GraphicsDevice.Clear(Color.BlueViolet);

                spriteBatch.Begin();

                // Shader for highlighting
                shader.CurrentTechnique = shader.Techniques["menu_highlight"];
                foreach (EffectPass pass in shader.CurrentTechnique.Passes)
                {
                    pass.Apply();
                }

                Menu.Draw(spriteBatch);

                spriteBatch.End();

                // Draw target on screen
                GraphicsDevice.SetRenderTarget(null);
                spriteBatch.Begin();
                spriteBatch.Draw(renderTarget, new Rectangle(0, 0, HyperbolicGame.Resolution.X, HyperbolicGame.Resolution.Y), Color.White);
                spriteBatch.End();
            }
            else if (GameState == State.GameFinishedScreen)
            {
                // render into target
                GraphicsDevice.SetRenderTarget(renderTarget);
                GraphicsDevice.Clear(Color.Black);

                spriteBatch.Begin(blendState: BlendState.NonPremultiplied);

                GameFinishedScreen.Draw(spriteBatch);
                
                spriteBatch.End();

                // Draw target on screen
                GraphicsDevice.SetRenderTarget(null);
                spriteBatch.Begin();
                spriteBatch.Draw(renderTarget, new Rectangle(0, 0, HyperbolicGame.Resolution.X, HyperbolicGame.Resolution.Y), Color.White);
                spriteBatch.End();

            }
            // base.Draw runs after the frame has been drawn to the back buffer.
            base.Draw(gameTime);
        }
    }
}
