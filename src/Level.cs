/*
 * Loads one level from an XML ".lvl" file and then runs it frame by frame. The file gives the
 * level's tile grids, background layers, sprites and entry points. The constructor calls
 * LoadLevel, builds the pause and level-completed menus, and finally calls Reset to place the
 * player and rebuild the sprites from the kept XmlDocument. Update handles one mode per frame: the
 * paused menu, the opening load delay, the level-completed menu, or normal play. Draw renders the
 * world, and DrawHUD draws the overlays on top of it. Attempt counts and play time build up in
 * fields and reach the game totals through SaveStats, which runs on every Paused assignment and in
 * Finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using HyperNew.ParticleEngine;

namespace Hyperbolic
{
    /// <summary>
    /// Holds the state of the level being played and links itself to the player, so that the player
    /// and the sprites can call back into it (for example through GetCollision).
    /// </summary>
    public class Level
    {
        #region Constants

        /// <summary>
        /// Measured in milliseconds, because inputTimer is advanced with
        /// ElapsedGameTime.TotalMilliseconds.
        /// </summary>
        private const float INPUT_INTERVAL = 250;

        /// <summary>
        /// Re-exposes the Collision constants under Level.
        /// </summary>
        public const int COLLISION_EMPTY = Collision.NONE;
        public const int COLLISION_TOP = Collision.TOP;
        public const int COLLISION_BOTTOM = Collision.BOTTOM;
        public const int COLLISION_LEFT = Collision.LEFT;
        public const int COLLISION_RIGHT = Collision.RIGHT;

        #endregion
        #region Fields

        /// <summary>
        /// Serves both as the file name under Content/Levels and as the key into game.LevelInfos.
        /// </summary>
        private String levelID;

        /// <summary>
        /// Width and height of the level in tiles. These set the size of each foreground grid and
        /// the bounds GetCollision checks.
        /// </summary>
        public int sizeX;
        public int sizeY;

        private string levelName;
        /// <summary>
        /// Measured with game.fontText once at load, so DrawHUD can centre the name without
        /// measuring it again each frame.
        /// </summary>
        private Vector2 levelNameSize;
        private int levelNumber;

        /// <summary>
        /// Kept after loading so LoadSprites can rebuild every sprite from the same nodes on each
        /// Reset.
        /// </summary>
        private XmlDocument doc;

        public Player player;
        private Color backgroundColor;
        /// <summary>
        /// Always exactly four entries, created in LoadLevel. Layers without a background element
        /// keep a null Texture, and Draw skips them.
        /// </summary>
        private BackgroundLayer[] backgroundLayers;
        private ForegroundLayer[] foregroundLayers;

        private List<Sprite> sprites;
        private List<GFXEffect> gfxEffects;
        private List<ParticleEffect> particleEffects;

        private ParticleEngine particleEngine;

        /// <summary>
        /// Tile coordinates from the first path element. Reset turns them into the player's pixel
        /// spawn position.
        /// </summary>
        private Point startEntryPoint;
        /// <summary>
        /// Set only when the file has a second path element.
        /// </summary>
        private Point midEntryPoint;

        private List<Vector2> spritePositions;

        public Texture2D blendingTexture;
        /// <summary>
        /// Opacity multiplier for the full-screen overlays in DrawHUD. It starts at 1 and is
        /// lowered or raised by the fades in Update.
        /// </summary>
        private float alphaBlendingValue;

        public SpriteFont fontHUD;
        /// <summary>
        /// Top-left of the HUD timer. The attempt line is drawn 40 pixels below it.
        /// </summary>
        private Vector2 timerPosition;

        private float timerScale;
        private float medalScale;

        private Texture2D levelCompletedTexture;

        /// <summary>
        /// Milliseconds played in the current attempt. It advances only during normal play, after
        /// the load delay and before the level ends.
        /// </summary>
        private float levelTimer;

        private FallingHUDObject medalHudObject;

        /// <summary>
        /// Incremented by every Reset, including the one in the constructor, so the first try shows
        /// as attempt 1.
        /// </summary>
        private int attempts;
        /// <summary>
        /// How many of the attempts have already been added to game.TotalAttemps. SaveStats adds
        /// only the difference.
        /// </summary>
        private int savedAttempts;
        /// <summary>
        /// Milliseconds from attempts that have ended but are not yet added to game.TotalPlayTime.
        /// SaveStats zeroes it after adding.
        /// </summary>
        private float totalLevelTime;

        private float blendingSize;

        /// <summary>
        /// Milliseconds since the level started. Below 1500 play is frozen. From 1500 to 2500 play
        /// runs while the black intro overlay fades out.
        /// </summary>
        private float levelLoadingTimer;

        /// <summary>
        /// True while the red restart fade runs. Update calls Reset once levelRestartingTimer
        /// passes 500.
        /// </summary>
        public Boolean levelRestarting;
        private float levelRestartingTimer;

        /// <summary>
        /// Counted in seconds, unlike the other timers. It drives the staged reveal of the
        /// completed screen and the delay before its menu accepts input.
        /// </summary>
        private float levelEndingTimer;
        /// <summary>
        /// Empty when there is no following level. The completed menu's resume button then goes
        /// back to level selection.
        /// </summary>
        private string nextLevelID;

        private AnimatedFont levelCompletedAnimatedFont;
        public AnimatedFont powerupAnimatedFont;

        public UIButton buttonPauseResume;
        public UIButton buttonPauseQuit;
        public UIButton buttonPauseRetry;

        private UIButton buttonCompletedResume;
        private UIButton buttonCompletedRetry;
        private UIButton buttonCompletedQuit;

        /// <summary>
        /// Shared by the pause menu and the completed menu. Only one of them reads input in any
        /// frame.
        /// </summary>
        private float inputTimer;
        /// <summary>
        /// Index into whichever button list is active, clamped to that list's range each time input
        /// is read.
        /// </summary>
        private int selectedItemIndex;
        /// <summary>
        /// Updated only when a menu reads input, so Enter/A presses and held arrows are judged
        /// against the last read, not the last frame.
        /// </summary>
        private KeyboardState previousKbState;
        private GamePadState previousGpState;
        private Boolean enterPressed;
        private List<UIButton> pauseButtons;
        private List<UIButton> completedButtons;

        private Boolean paused;
        private Texture2D pauseScreenTexture;

        private AudioEngine audioEngine;
        private WaveBank waveBank;
        private Song music;
        /// <summary>
        /// Set by LoadLevel only when this world's song differs from the one already playing, so
        /// the constructor starts playback only on a change of song.
        /// </summary>
        private Boolean playMusic;

        #endregion
        #region Properties

        public HyperbolicGame game;

        public string LevelID
        {
            get { return levelID; }
        }
        public Camera Camera { get; set; }

        public string Shader { get; set; }

        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        public BackgroundLayer[] BackgroundLayers
        {
            get { return backgroundLayers; }
            set { backgroundLayers = value; }
        }

        public ForegroundLayer[] ForegroundLayers
        {
            get { return foregroundLayers; }
            set { foregroundLayers = value; }
        }

        public List<Sprite> Sprites
        {
            get { return sprites; }
            set { sprites = value; }
        }

        public List<GFXEffect> GFXEffects
        {
            get { return gfxEffects; }
            set { gfxEffects = value; }
        }

        public List<ParticleEffect> ParticleEffects
        {
            get { return particleEffects; }
            set { particleEffects = value; }
        }

        /// <summary>
        /// Sized from the number of ScantCoin sprites in the file at load time.
        /// </summary>
        public bool[] ScantCoinsCollected { get; set; }

        public Random Random { get; set; }

        public TimeSpan EndTime { get; set; }

        public Boolean LevelEnding { get; set; }

        public Boolean Paused
        {
            get { return paused; }
            // Every assignment, whether pausing or resuming, pushes the attempts and time not yet
            // counted into the game totals and writes the savegame.
            set
            {
                paused = value;
                SaveStats();
            }
        }

        public Boolean NPCDialog { get; set; }

        public Dictionary<string, SoundEffect> SoundEffects { get; set; }

        public SoundBank SoundBank { get; private set; }

        #endregion
        #region Constructor

        /// <summary>
        /// The order of steps matters. Camera must exist before LoadLevel sets its scrolling
        /// values. LoadLevel must run before Reset, which needs startEntryPoint. The player is
        /// handed over already created and is re-linked to this level.
        /// </summary>
        public Level(String id, Player player, HyperbolicGame game)
        {
            this.levelID = id;
            this.game = game;

            this.blendingTexture = game.Content.Load<Texture2D>("Textures/UI/blank_texture");
            this.fontHUD = game.Content.Load<SpriteFont>("hud_font_texture");

            this.Camera = new Camera(this);

            sprites = new List<Sprite>();
            spritePositions = new List<Vector2>();
            gfxEffects = new List<GFXEffect>();
            particleEffects = new List<ParticleEffect>();

            SoundEffects = game.SoundEffects;

            Random = new Random();

            this.player = player;
            player.Level = this;

            levelLoadingTimer = 0;

            alphaBlendingValue = 1.0f;
            timerPosition = new Vector2(20, 20);

            // Throws if the level file or a required element is missing, so a Level that fails to
            // load is never finished constructing.
            LoadLevel();

            // Looping playback starts only when LoadLevel chose a new song. Moving between levels
            // of the same world keeps the current music running.
            if (playMusic)
            {
                MediaPlayer.IsRepeating = true;
                MediaPlayer.Play(music);
            }

            pauseScreenTexture = game.Content.Load<Texture2D>("Textures/UI/pause_screen");

            // The list order (resume, retry, quit) is the order Left/Right moves through, and
            // selectedItemIndex indexes into it.
            buttonPauseResume = new UIButton(game.Content.Load<Texture2D>("Textures/UI/button_resume"), 470, 450, 250, 250);
            buttonPauseRetry = new UIButton(game.Content.Load<Texture2D>("Textures/UI/button_retry"), 740, 450, 250, 250);
            buttonPauseQuit = new UIButton(game.Content.Load<Texture2D>("Textures/UI/button_exit"), 1010, 450, 250, 250);
            pauseButtons = new List<UIButton>();
            pauseButtons.Add(buttonPauseResume);
            pauseButtons.Add(buttonPauseRetry);
            pauseButtons.Add(buttonPauseQuit);

            levelCompletedTexture = game.Content.Load<Texture2D>("Textures/UI/level_completed_screen");

            // The same three actions as the pause menu, drawn smaller inside the completed screen.
            // The list order again sets navigation and indexing.
            buttonCompletedResume = new UIButton(game.Content.Load<Texture2D>("Textures/UI/button_resume"), 720, 620, 150, 150);
            buttonCompletedRetry = new UIButton(game.Content.Load<Texture2D>("Textures/UI/button_retry"), 890, 620, 150, 150);
            buttonCompletedQuit = new UIButton(game.Content.Load<Texture2D>("Textures/UI/button_exit"), 1060, 620, 150, 150);
            completedButtons = new List<UIButton>();
            completedButtons.Add(buttonCompletedResume);
            completedButtons.Add(buttonCompletedRetry);
            completedButtons.Add(buttonCompletedQuit);

            // Places the player and rebuilds the sprites. Because attempts starts at 0, this makes
            // it 1. totalLevelTime gains nothing, since levelTimer is still 0.
            Reset();
        }

        #endregion
        #region Private Member Functions

        /// <summary>
        /// Parses the level file in one pass: size, song, shader, scrolling, background colour,
        /// background layers, the four tile layers, sprites and entry points. Elements read with
        /// [0] or by position (size_x, size_y, four layer elements, at least one path) must exist,
        /// or the parse throws.
        /// </summary>
        private void LoadLevel()
        {
            doc = new XmlDocument();
            Stream stream = new FileStream("Content/Levels/" + levelID + ".lvl", FileMode.Open);
            doc.Load(stream);

            // num tiles
            sizeX = int.Parse(doc.GetElementsByTagName("size_x")[0].InnerText);
            sizeY = int.Parse(doc.GetElementsByTagName("size_y")[0].InnerText);

            // set song
            string songName = "";
            // Each world index 0 to 3 has a fixed song. Any other index leaves the name empty.
            if (game.CurrentWorldIndex == 0)
                songName = "Violet";
            if (game.CurrentWorldIndex == 1)
                songName = "Energize";
            if (game.CurrentWorldIndex == 2)
                songName = "Last Stand";
            if (game.CurrentWorldIndex == 3)
                songName = "Supernova";

            // Comparing with game.currentSongName keeps the song running across levels of one
            // world, and records the new name so the next level can compare.
            if (game.currentSongName != songName)
            {
                music = game.Content.Load<Song>(@"Audio/BGM/" + songName);
                playMusic = true;
                game.currentSongName = songName;
            }
            else
            {
                playMusic = false;
            }

            // set shader
            var shader = doc.GetElementsByTagName("shader");
            // Shader is only assigned when the element exists and has text. Otherwise the property
            // keeps its current value.
            if (shader.Count > 0 && shader[0].InnerText.Length > 0)
            {
                Shader = shader[0].InnerText;
            }

            // setup layers
            backgroundLayers = new BackgroundLayer[4];
            backgroundLayers[0] = new BackgroundLayer();
            backgroundLayers[1] = new BackgroundLayer();
            backgroundLayers[2] = new BackgroundLayer();
            backgroundLayers[3] = new BackgroundLayer();

            foregroundLayers = new ForegroundLayer[4];
            // Each foreground layer holds a sizeX by sizeY grid indexed as objects[x, y]. Tile
            // coordinates in the file must fall inside it.
            foregroundLayers[0] = new ForegroundLayer(sizeX, sizeY);
            foregroundLayers[1] = new ForegroundLayer(sizeX, sizeY);
            foregroundLayers[2] = new ForegroundLayer(sizeX, sizeY);
            foregroundLayers[3] = new ForegroundLayer(sizeX, sizeY);

            // level name
            levelName = game.LevelInfos[levelID].Name;
            levelNameSize = game.fontText.MeasureString(levelName);

            levelNumber = game.LevelInfos[levelID].Number;

            // scroll settings
            Camera.ScrollingSpeed = 300;

            var scrollingSpeed = doc.GetElementsByTagName("scroll_speed");
            if (scrollingSpeed.Count > 0 && scrollingSpeed[0].InnerText.Length > 0)
            {
                Camera.ScrollingSpeed = float.Parse(scrollingSpeed[0].InnerText);
            }

            // Any non-empty text enables vertical scrolling. The value itself is never read.
            var scrollDirection = doc.GetElementsByTagName("scroll_direction");
            if (scrollDirection.Count > 0 && scrollDirection[0].InnerText.Length > 0)
            {
                Camera.VerticalScrolling = true;
            }

            // background color
            var backcolor = doc.GetElementsByTagName("bgcolor");
            if (backcolor.Count > 0)
            {
                var atts = backcolor[0].Attributes;
                // The r, g and b attributes are parsed as integers and are all required once a
                // bgcolor element exists.
                backgroundColor = new Color(int.Parse(atts["r"].InnerText), int.Parse(atts["g"].InnerText), int.Parse(atts["b"].InnerText));
            }

            // load background
            var backgrounds = doc.GetElementsByTagName("background");

            // The i-th background element fills slot i, so the file may hold at most four of them.
            // An element with no children leaves its slot empty.
            for (int i = 0; i < backgrounds.Count; i++)
            {
                if (backgrounds[i].HasChildNodes)
                {
                    // Children are read by position, not by name: texture, offsetX, offsetY,
                    // repeatX, repeatY, scrolling, autoScroll, speed. The file must keep exactly
                    // that order.
                    var items = backgrounds[i].ChildNodes;

                    backgroundLayers[i].Texture = game.Content.Load<Texture2D>("Textures/Backgrounds/" + items[0].InnerText);
                    backgroundLayers[i].OffsetX = int.Parse(items[1].InnerText);
                    backgroundLayers[i].OffsetY = int.Parse(items[2].InnerText);
                    backgroundLayers[i].RepeatX = bool.Parse(items[3].InnerText);
                    backgroundLayers[i].RepeatY = bool.Parse(items[4].InnerText);
                    backgroundLayers[i].Scrolling = bool.Parse(items[5].InnerText);
                    backgroundLayers[i].AutoScroll = bool.Parse(items[6].InnerText);
                    backgroundLayers[i].ScrollingSpeed = float.Parse(items[7].InnerText);

                    // adjust offset  
                    if (game.CurrentWorldIndex == 0)
                    {
                        if (i == 1 || i == 2)
                        {
                            backgroundLayers[i].OffsetY += 200;
                        }

                        backgroundLayers[i].OffsetY += 20;
                    }
                    else if (game.CurrentWorldIndex == 1)
                    {
                        backgroundLayers[i].OffsetY += 300;
                    }
                    else if (game.CurrentWorldIndex == 2)
                    {
                        backgroundLayers[i].OffsetY += 300;
                    }
                    else if (game.CurrentWorldIndex == 3)
                    {
                        if (i == 3)
                        {
                            backgroundLayers[i].OffsetY += 400;
                        }
                    }
                }
            }

            // load objects
            var layers = doc.GetElementsByTagName("layer");

            // Exactly the first four layer elements are read. With fewer, the indexer returns null
            // and reading ChildNodes throws.
            for (int li = 0; li < 4; li++)
            {
                var layerNode = layers[li];

                var objects = layerNode.ChildNodes;

                foreach (XmlNode obj in objects)
                {
                    // A plain tile: t is its type, o its on-touch value, x and y its cell, and the
                    // optional ts its tileset (default 0). A later element for the same cell
                    // replaces an earlier one.
                    if (obj.Name == "obj")
                    {
                        var atts = obj.Attributes;
                        var type = int.Parse(atts["t"].Value);
                        var ontouch = int.Parse(atts["o"].Value);
                        var x = int.Parse(atts["x"].Value);
                        var y = int.Parse(atts["y"].Value);

                        var tilesetIndex = 0;
                        if (atts["ts"] != null)
                        {
                            tilesetIndex = int.Parse(atts["ts"].Value);
                        }

                        foregroundLayers[li].objects[x, y] = new GameObject(type, ontouch, tilesetIndex);
                    }
                    else if (obj.Name == "aobj")
                    {
                        var atts = obj.Attributes;

                        var types = obj.ChildNodes[0];
                        var typeslist = types.InnerText.Split(';');
                        int[] typeintlist = new int[typeslist.Length];
                        for (int i = 0; i < typeslist.Length; i++)
                        {
                            typeintlist[i] = int.Parse(typeslist[i]);
                        }

                        var options = obj.ChildNodes[1];
                        var optionslist = options.InnerText.Split(';');
                        int[] optionsintlist = new int[optionslist.Length];
                        for (int i = 0; i < optionslist.Length; i++)
                        {
                            optionsintlist[i] = int.Parse(optionslist[i]);
                        }

                        var x = int.Parse(atts["x"].Value);
                        var y = int.Parse(atts["y"].Value);

                        var tilesetIndex = 0;
                        if (atts["ts"] != null)
                        {
                            tilesetIndex = int.Parse(atts["ts"].Value);
                        }

                        foregroundLayers[li].objects[x, y] = new ActionObject(typeintlist, optionsintlist, tilesetIndex);
                    }
                }
            }

            // load sprites
            LoadSprites();
            ScantCoinsCollected = new bool[sprites.OfType<ScantCoin>().Count()];

            var paths = doc.GetElementsByTagName("path");

            // The first path element is required and gives the start tile. Reset turns it into
            // pixels.
            startEntryPoint = new Point(int.Parse(paths[0].Attributes["xpos"].Value), int.Parse(paths[0].Attributes["ypos"].Value));

            if (paths.Count > 1)
                midEntryPoint = new Point(int.Parse(paths[1].Attributes["xpos"].Value), int.Parse(paths[1].Attributes["ypos"].Value));

            // The stream is closed only after every element has been read.
            stream.Close();
        }

        /// <summary>
        /// Clears and rebuilds every sprite from the kept document, so each Reset brings back
        /// collected or destroyed sprites in their starting state. x and y are tile coordinates,
        /// turned into pixels by multiplying with HyperbolicGame.Tilesize.
        /// </summary>
        private void LoadSprites()
        {
            sprites.Clear();

            var nodes = doc.GetElementsByTagName("sprite");

            foreach (XmlNode node in nodes)
            {
                var atts = node.Attributes;
                int x = int.Parse(atts["x"].Value) * HyperbolicGame.Tilesize;
                int y = int.Parse(atts["y"].Value) * HyperbolicGame.Tilesize;
                String t = atts["t"].Value;

                Vector2 position = new Vector2(x, y);
                spritePositions.Add(position);

                // Sprite types not listed here are ignored without error.
                switch (t)
                {
                    case "Powerup":
                        // The powerup kind is read from the first child node.
                        int powerupType = int.Parse(node.ChildNodes[0].InnerText);
                        sprites.Add(new Powerup(powerupType, position, this));
                        break;
                    case "MovingPlatform":
                        // Both movingDir and movingInterval are required for a moving platform. A
                        // missing one makes SelectSingleNode return null and the parse throws.
                        int moveDir = int.Parse(node.SelectSingleNode("movingDir").InnerText);
                        int moveInterval = int.Parse(node.SelectSingleNode("movingInterval").InnerText);
                        sprites.Add(new MovingPlatform(position, moveDir, moveInterval, game.Content.Load<Texture2D>("Textures/Sprites/falling_block"), 4, this));
                        break;
                    case "GoalPoint":
                        sprites.Add(new GoalPoint(position, this));
                        break;
                    case "FallingBlock":
                        sprites.Add(new FallingBlock(position, this));
                        break;
                    case "DeathCircle":
                        // Optional child nodes fall back to these defaults.
                        int distanceBlocks = 4;
                        bool counterClockWise = false;
                        XmlNode distance = node.SelectSingleNode("distance");
                        XmlNode ccw = node.SelectSingleNode("ccw");
                        if (distance != null)
                        {
                            distanceBlocks = int.Parse(distance.InnerText);
                        }
                        if (ccw != null)
                        {
                            counterClockWise = bool.Parse(ccw.InnerText);
                        }
                        sprites.Add(new DeathCircle(position, distanceBlocks, counterClockWise, this));
                        break;
                    case "BounceBall":
                        sprites.Add(new BounceBall(position, this));
                        break;
                    case "HorizontalBall":
                        // Each optional child node falls back to the default here: speed 35 and
                        // direction 1.
                        int speed = 35;
                        int direction = 1;
                        XmlNode speedNode = node.SelectSingleNode("speed");
                        XmlNode directionNode = node.SelectSingleNode("direction");
                        if (speedNode != null)
                        {
                            speed = int.Parse(speedNode.InnerText);
                        }
                        if (directionNode != null)
                        {
                            direction = int.Parse(directionNode.InnerText);
                        }
                        sprites.Add(new HorizontalBall(position, speed, direction, this));
                        break;
                    case "FireBlast":
                        // A fire blast without child nodes gets no delay, upright orientation and
                        // a 500 fire interval.
                        int delay = 0;
                        bool isUpsideDown = false;
                        int fireInterval = 500;
                        XmlNode delayNode = node.SelectSingleNode("delay");
                        XmlNode upsideDownNode = node.SelectSingleNode("upsideDown");
                        XmlNode fireIntervalNode = node.SelectSingleNode("fireInterval");
                        if (delayNode != null)
                        {
                            delay = int.Parse(delayNode.InnerText);
                        }
                        if (upsideDownNode != null)
                        {
                            isUpsideDown = bool.Parse(upsideDownNode.InnerText);
                        }
                        if (fireIntervalNode != null)
                        {
                            fireInterval = int.Parse(fireIntervalNode.InnerText);
                        }
                        sprites.Add(new FireBlast(position, delay, isUpsideDown, fireInterval, this));
                        break;
                    case "Star":
                        sprites.Add(new Star(position, this));
                        break;
                    case "ScantCoin":
                        // The coin index is read from the first child node.
                        int coinIndex = int.Parse(node.ChildNodes[0].InnerText);
                        sprites.Add(new ScantCoin(position, coinIndex, this));
                        break;
                }
            }
        }

        #endregion
        #region Public Member Functions

        /// <summary>
        /// Names are relative to the Textures content folder, so "UI/medal_gold" loads
        /// "Textures/UI/medal_gold".
        /// </summary>
        public Texture2D LoadTexture(String name)
        {
            return game.Content.Load<Texture2D>("Textures/" + name);
        }

        /// <summary>
        /// Starts a new attempt. The player is spawned 100 pixels above the start tile: start tile
        /// (2, 10) gives (2·Tilesize, 10·Tilesize − 100). The camera is reset and the sprites are
        /// rebuilt. The time of the attempt that just ended moves into totalLevelTime before
        /// levelTimer is cleared. The graphics and particle effect lists are not cleared here.
        /// </summary>
        public void Reset()
        {
            Vector2 newpos = new Vector2(startEntryPoint.X * HyperbolicGame.Tilesize, (startEntryPoint.Y * HyperbolicGame.Tilesize) - 100);
            player.Init();
            player.Position = newpos;

            Camera.Reset();
            LoadSprites();

            totalLevelTime += levelTimer;
            levelTimer = 0;
            attempts++;
        }

        /// <summary>
        /// Starts the red restart fade at 0.7 opacity. Update lowers it, and once
        /// levelRestartingTimer passes 500 ms it calls Reset, so the fade ends near 0.2.
        /// </summary>
        public void Cancel()
        {
            levelRestarting = true;
            alphaBlendingValue = 0.7f;
        }

        /// <summary>
        /// Presetting the timer to 500 means the next play frame with any elapsed time pushes it
        /// past 500. Reset then happens at once instead of after a fade. Callers must clear Paused
        /// and LevelEnding first, because Update reaches the restart step only during normal play.
        /// </summary>
        public void Retry()
        {
            levelRestartingTimer = 500;
            Cancel();
        }

        /// <summary>
        /// Clearing the sprites first stops all sprite updates and collisions for the rest of the
        /// level. EndTime is the attempt's time. A BestTime of zero counts as no record yet, so any
        /// finish replaces it.
        /// </summary>
        public void Finish()
        {
            sprites.Clear();

            EndTime = TimeSpan.FromMilliseconds(levelTimer);

            LevelEnding = true;
            player.Controllable = false;

            game.PlaySound("level_finished", 0.8f);

            LevelInfo levelInfo = game.LevelInfos[levelID];
            levelInfo.Finished = true;

            if (levelInfo.BestTime == TimeSpan.Zero || EndTime < levelInfo.BestTime)
            {
                levelInfo.BestTime = EndTime;
            }

            // save attempts, totalplaytime
            totalLevelTime += levelTimer;
            SaveStats();

            // This level switches straight to the game-finished screen. Setting Paused saves stats
            // once more and stops Update from running the completed menu. The rest of Finish still
            // runs.
            if (levelID == "space03")
            {
                Paused = true;
                MediaPlayer.Pause();
                game.GameState = HyperbolicGame.State.GameFinishedScreen;
                game.GameFinishedScreen.Init();
            }

            // find next level
            List<string> currentLevelIdList = game.LevelIDList[game.CurrentWorldIndex];
            // The index after the current one within the world's list. If levelID is missing from
            // the list, IndexOf returns −1 and this gives 0, the first level.
            int levelIndex = currentLevelIdList.IndexOf(levelID) + 1;

            // World index 3 never has a following level.
            if (game.CurrentWorldIndex == 3)
            {
                nextLevelID = "";
            }
            else if (levelIndex < currentLevelIdList.Count) // next level inside subworld
            {
                nextLevelID = currentLevelIdList[levelIndex];
            }
            else if (game.CurrentWorldIndex + 1 < game.WorldInfos.Count) // next subworld
            {
                // The world index is advanced now, before the player picks anything. The next
                // Level built from nextLevelID then loads that world's song and background
                // offsets.
                game.CurrentWorldIndex++;
                game.LevelSelectionMenu.Init(game.CurrentWorldIndex);
                currentLevelIdList = game.LevelIDList[game.CurrentWorldIndex];
                nextLevelID = currentLevelIdList[0];
            }
            else
            {
                nextLevelID = "";
            }

            // Update saved nextLevelID
            game.CurrentLevelID = nextLevelID;
            game.UpdateSavegame();

            levelCompletedAnimatedFont = new AnimatedFont(fontHUD, "LEVEL COMPLETED", Color.White, new Vector2(800, 800), new Vector2(570, 280), 2.0f, 0.0f, this);

            String filename = "";
            // AchievedMedal values 1, 2 and 3 map to bronze, silver and gold.
            switch (levelInfo.AchievedMedal)
            {
                case 1:
                    filename = "medal_bronze";
                    break;
                case 2:
                    filename = "medal_silver";
                    break;
                case 3:
                    filename = "medal_gold";
                    break;
            }

            // Starts at y −1200, well above the screen. Update begins moving it only after the
            // completed screen has been shown for one second.
            medalHudObject = new FallingHUDObject(new Vector2(680, -1200), 320, LoadTexture("UI/" + filename), 250, 250, this);
        }

        /// <summary>
        /// Adds only what has not been counted yet. With attempts 5 and savedAttempts 3 it adds 2,
        /// then records 5. totalLevelTime is zeroed after being added, so repeated calls never
        /// count anything twice. The running attempt's levelTimer is not included, because it
        /// reaches totalLevelTime only through Reset or Finish.
        /// </summary>
        private void SaveStats()
        {
            game.TotalAttemps += attempts - savedAttempts;
            savedAttempts = attempts;
            game.TotalPlayTime += TimeSpan.FromMilliseconds(totalLevelTime);
            totalLevelTime = 0;

            game.UpdateSavegame();
        }

        /// <summary>
        /// Takes tile coordinates. Anything outside the level to the left or right returns the Left
        /// value, and anything above returns Top. Below the level, up to two rows down returns Top.
        /// Further down it flags the player as falling to death and returns Bottom: with sizeY 20,
        /// row 22 gives Top and row 23 gives Bottom.
        /// </summary>
        public int GetCollision(int xpos, int ypos)
        {
            if (xpos < 0 || xpos >= sizeX)
                return (int)CollisionSide.Left;

            if (ypos < 0)
                return (int)CollisionSide.Top;

            if (ypos >= sizeY)
            {
                if (ypos - sizeY > 2)
                {
                    player.isFallingIntoDeath = true;
                    return (int)CollisionSide.Bottom;
                } else
                {
                    return (int)CollisionSide.Top;
                }
                    
            }
                

            // The layers are checked in order 0 to 3. The first tile that is present and whose
            // OnTouch is not the Top value wins. Layer 3's tile is returned whatever its value. If
            // all four cells are empty the result is Top.
            GameObject tile = foregroundLayers[0].objects[xpos, ypos];

            if (tile == null || tile.OnTouch == (int)CollisionSide.Top)
            {
                tile = foregroundLayers[1].objects[xpos, ypos];
                if (tile == null || tile.OnTouch == (int)CollisionSide.Top)
                {
                    tile = foregroundLayers[2].objects[xpos, ypos];
                    if (tile == null || tile.OnTouch == (int)CollisionSide.Top)
                    {
                        tile = foregroundLayers[3].objects[xpos, ypos];
                        if (tile == null)
                            return (int)CollisionSide.Top;
                    }
                }
            }

            return tile.OnTouch;
        }

        #endregion
        #region Update

        /// <summary>
        /// Only one mode runs per frame: paused menu, load delay, level-completed menu or normal
        /// play. Paused is checked first, so the load delay and the level timer do not advance
        /// while paused.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float gameTimeMilliseconds = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            float gameTimeSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (Paused)
            {
                inputTimer += gameTimeMilliseconds;
                // A held Left or Right (keyboard or D-pad) repeats every INPUT_INTERVAL, which is
                // 250 ms. A fresh press is read on the next frame.
                if (inputTimer > INPUT_INTERVAL
                    || (!previousKbState.IsKeyDown(Keys.Left) && !previousKbState.IsKeyDown(Keys.Right)
                        && !previousGpState.IsButtonDown(Buttons.DPadLeft) && !previousGpState.IsButtonDown(Buttons.DPadRight)))
                {
                    inputTimer = 0;
                    KeyboardState kbState = Keyboard.GetState();
                    GamePadState gpState = GamePad.GetState(PlayerIndex.One);
                    if (kbState.IsKeyDown(Keys.Right) || gpState.IsButtonDown(Buttons.DPadRight))
                    {
                        // Moving past either end does not wrap. The clamp below holds the
                        // selection on the first or last button.
                        selectedItemIndex++;
                        game.PlaySound("menu_bling", 0.5f);
                    }
                    else if (kbState.IsKeyDown(Keys.Left) || gpState.IsButtonDown(Buttons.DPadLeft))
                    {
                        selectedItemIndex--;
                        game.PlaySound("menu_bling", 0.5f);
                    }

                    if (selectedItemIndex < 0)
                    {
                        selectedItemIndex = 0;
                    }
                    else if (selectedItemIndex >= pauseButtons.Count)
                    {
                        selectedItemIndex = pauseButtons.Count - 1;
                    }

                    for (int i = 0; i < pauseButtons.Count; i++)
                    {
                        pauseButtons[i].Selected = i == selectedItemIndex;
                    }

                    // confirm selection
                    enterPressed = kbState.IsKeyDown(Keys.Enter) || gpState.IsButtonDown(Buttons.A);
                    // Enter and A are edge-detected against the previous read, so holding either
                    // confirms only once.
                    if (enterPressed && !previousKbState.IsKeyDown(Keys.Enter) && !previousGpState.IsButtonDown(Buttons.A))
                    {
                        game.PlaySound("menu_enter", 0.5f);
                        UIButton selectedButton = pauseButtons[selectedItemIndex];
                        if (selectedButton == buttonPauseResume)
                        {
                            // Assigning Paused runs SaveStats as well, so resuming also writes the
                            // savegame.
                            Paused = false;
                        }
                        else if (selectedButton == buttonPauseRetry)
                        {
                            // LevelEnding is cleared before Retry so that Update reaches the
                            // restart step during normal play.
                            Paused = false;
                            LevelEnding = false;
                            Retry();
                        }
                        else if (selectedButton == buttonPauseQuit)
                        {
                            // Quitting switches the game state but leaves this level paused. The
                            // menu music starts right away and its name is recorded so the next
                            // level's song check starts its music again.
                            MediaPlayer.Play(game.menuSong);
                            game.currentSongName = "Menu Melancholy";
                            game.LevelSelectionMenu.Reload();
                            game.GameState = HyperbolicGame.State.LevelSelection;
                        }
                        enterPressed = false;
                    }

                    // Stored only inside the input gate, so the edge checks above compare against
                    // the last time input was actually read.
                    previousKbState = kbState;
                    previousGpState = gpState;
                }

                // The buttons are updated every paused frame, even on frames where input is not
                // read.
                foreach (UIButton button in pauseButtons)
                {
                    button.Update(gameTime);
                }

                return;
            }

            // During the first 1500 ms nothing moves, not even the player, and levelTimer does not
            // run. The black intro overlay stays fully opaque until the fade below takes over.
            if (levelLoadingTimer < 1500)
            {
                levelLoadingTimer += gameTimeMilliseconds;
                return;
            }

            // The player keeps updating during the completed screen, after Finish made it
            // uncontrollable.
            player.Update(gameTime);

            if (LevelEnding)
            {
                levelEndingTimer += gameTimeSeconds;
                levelCompletedAnimatedFont.Update(gameTime);
                // The staged timing matches DrawHUD: the medal starts falling after one second,
                // and the menu accepts input after two seconds, when the last button appears.
                if (levelEndingTimer > 1.0f)
                {
                    medalHudObject.Update(gameTime);
                }

                if (levelEndingTimer > 2.0f)
                {
                    inputTimer += (float) gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (inputTimer > INPUT_INTERVAL
                        || (!previousKbState.IsKeyDown(Keys.Left) && !previousKbState.IsKeyDown(Keys.Right)
                            && !previousGpState.IsButtonDown(Buttons.DPadLeft) && !previousGpState.IsButtonDown(Buttons.DPadRight)))
                    {
                        inputTimer = 0;
                        KeyboardState kbState = Keyboard.GetState();
                        GamePadState gpState = GamePad.GetState(PlayerIndex.One);
                        if (kbState.IsKeyDown(Keys.Right) || gpState.IsButtonDown(Buttons.DPadRight))
                        {
                            selectedItemIndex++;
                            game.PlaySound("menu_bling", 0.5f);
                        }
                        else if (kbState.IsKeyDown(Keys.Left) || gpState.IsButtonDown(Buttons.DPadLeft))
                        {
                            selectedItemIndex--;
                            game.PlaySound("menu_bling", 0.5f);
                        }

                        if (selectedItemIndex < 0)
                        {
                            selectedItemIndex = 0;
                        }
                        else if (selectedItemIndex >= completedButtons.Count)
                        {
                            selectedItemIndex = completedButtons.Count - 1;
                        }

                        for (int i = 0; i < completedButtons.Count; i++)
                        {
                            completedButtons[i].Selected = i == selectedItemIndex;
                        }


                        // confirm selection
                        enterPressed = kbState.IsKeyDown(Keys.Enter) || gpState.IsButtonDown(Buttons.A);
                        if (enterPressed && !previousKbState.IsKeyDown(Keys.Enter) && !previousGpState.IsButtonDown(Buttons.A))
                        {
                            game.PlaySound("menu_enter", 0.5f);
                            UIButton selectedButton = completedButtons[selectedItemIndex];
                            if (selectedButton == buttonCompletedResume)
                            {
                                // continue to next level if possible
                                if (game.LevelInfos.ContainsKey(nextLevelID))
                                {
                                    List<string> levelIdList = game.LevelIDList[game.CurrentWorldIndex];
                                    game.Level = new Level(nextLevelID, player, game);
                                }
                                // otherwise back to menu
                                else
                                {
                                    MediaPlayer.Play(game.menuSong);
                                    game.currentSongName = "Menu Melancholy";
                                    game.LevelSelectionMenu.Reload();

                                    game.GameState = HyperbolicGame.State.LevelSelection;
                                }
                            }
                            else if (selectedButton == buttonCompletedRetry)
                            {
                                LevelEnding = false;
                                // Finish already counted this attempt's time.
                                levelTimer = 0;
                                levelEndingTimer = 0;
                                Retry();
                            }
                            else if (selectedButton == buttonCompletedQuit)
                            {
                                MediaPlayer.Play(game.menuSong);
                                game.currentSongName = "Menu Melancholy";
                                game.LevelSelectionMenu.Reload();

                                game.GameState = HyperbolicGame.State.LevelSelection;
                            }
                            enterPressed = false;
                        }

                        previousKbState = kbState;
                        previousGpState = gpState;
                    }

                    foreach (UIButton button in completedButtons)
                    {
                        button.Update(gameTime);
                    }
                }

                // After three seconds the black overlay rises by about 1.0 per second. It stops
                // once it reaches 0.9 or more, so it can pass 0.9 by one frame's worth.
                if (levelEndingTimer > 3.0f && alphaBlendingValue < 0.9f)
                {
                    alphaBlendingValue += gameTimeSeconds;
                }

                return;
            }


            // increase timer
            levelTimer += gameTimeMilliseconds;

            Camera.Update(gameTime);

            // Cleared before the sprite loop on every frame, so it stays false unless something
            // during this frame sets it again.
            player.Standing = false;

            // update and check for overlapping sprites
            for (int i = 0; i < sprites.Count; i++)
            {
                Sprite sprite = sprites[i];

                sprite.Update(gameTime);

                for (int j = i + 1; j < sprites.Count; j++)
                {
                    Sprite sprite2 = sprites[j];
                    int result = sprite.Collides(sprite2.Rect);
                    if (result != (int)CollisionSide.Free)
                    {
                        sprite.OnSpriteCollision(result, sprite2);
                        sprite2.OnSpriteCollision(result, sprite);
                    }
                }

                // remove collected items
                if (sprite is ICollectable && ((ICollectable)sprite).Collected)
                {
                    sprites.Remove(sprite);
                    i--;
                }
            }

            if (powerupAnimatedFont != null)
                powerupAnimatedFont.Update(gameTime);

            for (int i = 0; i < gfxEffects.Count; i++)
            {
                GFXEffect gfxEffect = gfxEffects[i];

                gfxEffect.Update(gameTime);

                // remove gfxEffect if done
                if (gfxEffect.Done)
                {
                    gfxEffects.Remove(gfxEffect);
                }
            }

            // animate the particle effects
            for (int i = 0; i < particleEffects.Count; i++)
            {
                ParticleEffect particleEffect = particleEffects[i];

                particleEffect.Update(gameTime);

                // remove particleEffect if done
                if (particleEffect.IsDead)
                {
                    particleEffects.Remove(particleEffect);
                }
            }

            // fade from level start
            if (levelLoadingTimer < 2500)
            {
                levelLoadingTimer += gameTimeMilliseconds;
                alphaBlendingValue -= gameTimeSeconds;
            }

            // fade for restart
            if (levelRestarting)
            {
                levelRestartingTimer += gameTimeMilliseconds;
                alphaBlendingValue -= gameTimeSeconds;
                if (levelRestartingTimer > 500)
                {
                    levelRestarting = false;
                    levelRestartingTimer = 0;
                    Reset();
                }
            }
        }

        #endregion
        #region Draw

        /// <summary>
        /// Uses the absolute camera position as the view's top-left corner. A positive camera X is
        /// clamped to 0. The first visible tile is that offset divided by DrawingTilesize: an
        /// offset of 1000 with a tile size of 50 starts at column 20.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            int offsetX = (int)Math.Abs(Camera.Position.X);
            int offsetY = (int)Math.Abs(Camera.Position.Y);
            if (Camera.Position.X > 0)
                offsetX = 0;

            int firstTileX = offsetX / HyperbolicGame.DrawingTilesize;
            int firstTileY = offsetY / HyperbolicGame.DrawingTilesize;

            // backgrounds
            foreach (BackgroundLayer backgroundLayer in backgroundLayers)
            {
                if (backgroundLayer.Texture != null)
                {
                    // Enough copies to cover the screen width plus two more, and the height plus
                    // one. If Width were 1920 and the texture 800 wide, that gives 2 + 2 = 4
                    // columns.
                    int tileCountX = (HyperbolicGame.Width / backgroundLayer.Texture.Width) + 2;
                    int tileCountY = (HyperbolicGame.Height / backgroundLayer.Texture.Height) + 1;
                    int iStart = (int)(offsetX / backgroundLayer.Texture.Width);

                    if (backgroundLayer.RepeatX)
                    {
                        // Row copies start one texture width to the left (i = −1) and are drawn at
                        // scale 1.2. Extra rows below (j from 1) are drawn at scale 1.
                        for (int i = -1; i < iStart + tileCountX; i++)
                        {
                            spriteBatch.Draw(backgroundLayer.Texture, new Vector2(offsetX + backgroundLayer.OffsetX + i * backgroundLayer.Texture.Width, offsetY + backgroundLayer.OffsetY), null, Color.White, 0, Vector2.Zero, 1.2f, SpriteEffects.None, 0);
                        }
                    }
                    else
                    {
                        spriteBatch.Draw(backgroundLayer.Texture, new Vector2(offsetX + backgroundLayer.OffsetX, offsetY + backgroundLayer.OffsetY), Color.White);
                    }

                    if (backgroundLayer.RepeatY)
                    {
                        if (backgroundLayer.RepeatX)
                        {
                            for (int i = 0; i < iStart + tileCountX; i++)
                            {
                                for (int j = 1; j < tileCountY; j++)
                                {
                                    spriteBatch.Draw(backgroundLayer.Texture, new Vector2(offsetX + backgroundLayer.OffsetX + i * backgroundLayer.Texture.Width, offsetY + backgroundLayer.OffsetY + j * backgroundLayer.Texture.Height), Color.White);
                                }
                            }
                        }
                        else
                        {
                            for (int j = 1; j < tileCountY; j++)
                            {
                                spriteBatch.Draw(backgroundLayer.Texture, new Vector2(offsetX + backgroundLayer.OffsetX, offsetY + backgroundLayer.OffsetY + j * backgroundLayer.Texture.Height), Color.White);
                            }
                        }
                    }
                }
            }

            // foregrounds

            for (int h = 0; h < 4; h++)
            {
                // Only cells inside the level and inside the visible area plus a two-tile margin
                // are drawn. The layers are drawn in order 0 to 3, so later layers cover earlier
                // ones.
                for (int i = firstTileX; i < sizeX && i < firstTileX + (HyperbolicGame.Width / HyperbolicGame.DrawingTilesize) + 2; i++)
                {
                    for (int j = firstTileY; j < sizeY && j < firstTileY + (HyperbolicGame.Height / HyperbolicGame.DrawingTilesize) + 2; j++)
                    {
                        GameObject tile = foregroundLayers[h].objects[i, j];
                        if (tile == null)
                            continue;

                        Texture2D tilesetTexture = game.TilesetTextures[tile.TilesetIndex];
                        // The tileset is a grid of 64×64 cells with (texture width / 64) columns.
                        // In a 512-wide tileset, Tile 19 is column 3, row 2, giving the source
                        // (192, 128). Each cell is scaled to DrawingTilesize.
                        spriteBatch.Draw(tilesetTexture, new Rectangle(i * HyperbolicGame.DrawingTilesize, j * HyperbolicGame.DrawingTilesize, HyperbolicGame.DrawingTilesize, HyperbolicGame.DrawingTilesize), new Rectangle(tile.Tile % (tilesetTexture.Width / 64) * 64, tile.Tile / (tilesetTexture.Width / 64) * 64, 64, 64), Color.White, 0, new Vector2(0.0f, 0.0f), SpriteEffects.None, 0);
                    }
                }
            }

            // Sprites report their own visibility from the first visible tile. Effects and
            // particles are drawn after them, and the player last, so the player is drawn over
            // everything else.
            foreach (Sprite sprite in sprites)
            {
                if (sprite.isOnScreen(firstTileX, firstTileY))
                {
                    sprite.Draw(spriteBatch);
                }
            }

            // draw all gfxEffects
            foreach (GFXEffect gfxEffect in gfxEffects)
            {
                gfxEffect.Draw(spriteBatch);
            }

            // draw all particleEffects
            foreach (ParticleEffect effect in particleEffects)
            {
                effect.Draw(spriteBatch);
            }

            player.Draw(spriteBatch);
        }

        public void DrawHUD(SpriteBatch spriteBatch)
        {
            // Formats the attempt time as minutes, seconds and hundredths: 83450 ms shows as
            // "01:23.45".
            FontHelper.DrawStringWithOutline(spriteBatch, game.fontText, TimeSpan.FromMilliseconds(levelTimer).ToString(@"mm\:ss\.ff"), timerPosition, Color.Black, Color.LightBlue, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 4.0f);
            FontHelper.DrawStringWithOutline(spriteBatch, game.fontText, "Attempt " + attempts, new Vector2(timerPosition.X, timerPosition.Y + 40), Color.Black, Color.LightBlue, 0, Vector2.Zero, 0.60f, SpriteEffects.None, 4.0f);

            if (powerupAnimatedFont != null)
                powerupAnimatedFont.Draw(spriteBatch);

            // Blending
            if (levelLoadingTimer < 2500)
            {
                spriteBatch.Draw(blendingTexture, new Rectangle(0, 0, HyperbolicGame.Width, HyperbolicGame.Height),
                            Color.Black * alphaBlendingValue);
                spriteBatch.DrawString(game.fontText, levelName, (new Vector2(HyperbolicGame.Width, HyperbolicGame.Height) - levelNameSize) / 2, Color.White * alphaBlendingValue);
                spriteBatch.DrawString(game.fontText, (game.CurrentWorldIndex + 1) + "-" + levelNumber, new Vector2(HyperbolicGame.Width / 2 - 25, HyperbolicGame.Height / 2 - levelNameSize.Y), Color.White * alphaBlendingValue, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 1f);
            }

            // The red restart overlay uses the opacity that Cancel set and Update lowers.
            if (levelRestarting)
            {
                spriteBatch.Draw(blendingTexture, new Rectangle(0, 0, HyperbolicGame.Width, HyperbolicGame.Height),
                            Color.DarkRed * alphaBlendingValue);
            }

            // Drawn from the moment Finish runs. The time appears after 0.5 s, the attempt count
            // after 1 s, and the three buttons after 1.5, 1.75 and 2 s. levelTimer still holds the
            // finished attempt's time, because Finish does not clear it.
            if (LevelEnding)
            {
                spriteBatch.Draw(blendingTexture, new Rectangle(0, 0, HyperbolicGame.Width, HyperbolicGame.Height),
                            Color.Black * alphaBlendingValue);
                spriteBatch.Draw(levelCompletedTexture, new Rectangle(560, 250, 800, 550), Color.White);
                levelCompletedAnimatedFont.Draw(spriteBatch);

                medalHudObject.Draw(spriteBatch);

                if (levelEndingTimer > 0.5f)
                {
                    spriteBatch.DrawString(game.fontNumbers, TimeSpan.FromMilliseconds(levelTimer).ToString(@"mm\:ss\.ff"), new Vector2(1050, 440), Color.Black);
                }

                if (levelEndingTimer > 1)
                {
                    spriteBatch.DrawString(game.fontNumbers, attempts.ToString(), new Vector2(1050, 505), Color.Black);
                }

                if (levelEndingTimer > 1.5f)
                {
                    buttonCompletedResume.Draw(spriteBatch);
                }
                if (levelEndingTimer > 1.75f)
                {
                    buttonCompletedRetry.Draw(spriteBatch);
                }
                if (levelEndingTimer > 2.0f)
                {
                    buttonCompletedQuit.Draw(spriteBatch);
                }
            }

            // Pause
            if (Paused)
            {
                spriteBatch.Draw(pauseScreenTexture, new Rectangle(400, 300, 1000, 500), Color.White);
                buttonPauseResume.Draw(spriteBatch);
                buttonPauseQuit.Draw(spriteBatch);
                buttonPauseRetry.Draw(spriteBatch);
            }
        }
        #endregion
    }
}
