using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Hyperbolic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hyperbolic.Tests
{
    /// <summary>
    /// Starts the real game with its savegame in a folder of the test's own, and presses keys the way
    /// SDL hands them to MonoGame's keyboard state.
    /// </summary>
    public static class GameDriver
    {
        static readonly MethodInfo setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);

        public static string NewSaveDir()
        {
            return Path.Combine(Path.GetTempPath(), "hyperbolic-" + Guid.NewGuid().ToString("N"));
        }

        public static HyperbolicGame Start(string saveDir = null)
        {
            Press();
            HyperbolicGame game = new HyperbolicGame();
            // One update of exactly one target step per frame, however slow the machine is.
            game.MaxElapsedTime = game.TargetElapsedTime;
            UseSaveDir(saveDir ?? NewSaveDir());
            game.RunOneFrame();
            return game;
        }

        // Kept apart from Start: HyperbolicGame's statics may only be touched once its window exists.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void UseSaveDir(string dir)
        {
            HyperbolicGame.AppDataDir = dir;
            HyperbolicGame.SavegamePath = Path.Combine(dir, "savegame.dat");
        }

        public static void Press(params Keys[] keys)
        {
            setKeys.Invoke(null, new object[] { new List<Keys>(keys) });
        }

        public static void Frames(this HyperbolicGame game, int count)
        {
            for (int i = 0; i < count; i++)
                game.RunOneFrame();
        }

        /// <summary>Holds the keys for one frame, then lets the menus' repeat interval pass.</summary>
        public static void Tap(this HyperbolicGame game, params Keys[] keys)
        {
            Press(keys);
            game.RunOneFrame();
            Press();
            game.Frames(16);
        }

        public static void Hold(this HyperbolicGame game, int frames, params Keys[] keys)
        {
            Press(keys);
            game.Frames(frames);
            Press();
        }

        /// <summary>The level selection's items, in grid order.</summary>
        public static IList Items(this HyperbolicGame game)
        {
            return Field<IList>(game.LevelSelectionMenu, "levelItems");
        }

        /// <summary>Puts the player's hitbox onto the sprite and runs one frame.</summary>
        public static void Touch(this HyperbolicGame game, Sprite sprite)
        {
            game.Player.Position = new Vector2(sprite.Rect.Center.X - 52, sprite.Rect.Center.Y - 74);
            game.RunOneFrame();
        }

        /// <summary>Loads a level the way the level selection does, without waiting for its title card.</summary>
        public static Level Open(this HyperbolicGame game, string levelID)
        {
            game.CurrentWorldIndex = game.LevelIDList.FindIndex(list => list.Contains(levelID));
            game.Level = new Level(levelID, game.Player, game);
            game.GameState = HyperbolicGame.State.Level;
            return game.Level;
        }

        /// <summary>Play, then Enter on the selected level, then waits out the level's title card.</summary>
        public static HyperbolicGame StartLevel(string levelID, string saveDir = null)
        {
            HyperbolicGame game = Start(saveDir);
            game.CurrentWorldIndex = game.LevelIDList.FindIndex(list => list.Contains(levelID));
            game.CurrentLevelID = levelID;
            game.Tap(Keys.Enter);
            for (int i = game.LevelIDList[game.CurrentWorldIndex].IndexOf(levelID); i > 0; i--)
                game.Tap(Keys.Down);
            game.Tap(Keys.Enter);
            Assert.Equal(levelID, game.Level.LevelID);
            game.Frames(95);
            return game;
        }

        public static T Prop<T>(object owner, string name)
        {
            return (T)owner.GetType().GetProperty(name).GetValue(owner);
        }

        public static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
                type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
