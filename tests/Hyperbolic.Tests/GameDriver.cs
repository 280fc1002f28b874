using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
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

        /// <summary>The virtual pad's buttons, as ConnectPad maps them.</summary>
        public const int PadA = 0, PadRight = 14;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int AttachVirtual(int type, int axes, int buttons, int hats);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate Guid DeviceGuid(int index);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void GuidString(Guid guid, byte[] text, int size);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int AddMapping([MarshalAs(UnmanagedType.LPUTF8Str)] string mapping);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr OpenJoystick(int index);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int SetVirtualButton(IntPtr joystick, int button, byte value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void UpdateJoysticks();

        /// <summary>A function of the SDL library that MonoGame itself has loaded.</summary>
        static T Sdl<T>(string name)
        {
            IntPtr library = (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null);
            return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));
        }

        /// <summary>Plugs a virtual SDL game controller into the running game as player one's pad.</summary>
        public static IntPtr ConnectPad(this HyperbolicGame game)
        {
            int index = Sdl<AttachVirtual>("SDL_JoystickAttachVirtual")(2, 0, 15, 0);
            byte[] guid = new byte[33];
            Sdl<GuidString>("SDL_JoystickGetGUIDString")(Sdl<DeviceGuid>("SDL_JoystickGetDeviceGUID")(index), guid, guid.Length);
            Sdl<AddMapping>("SDL_GameControllerAddMapping")(Encoding.ASCII.GetString(guid, 0, 32) + ",Virtual pad,a:b0,dpright:b14,platform:Linux,");
            // MonoGame opens a pad when its event loop sees it arrive, and RunOneFrame runs no event loop.
            typeof(GamePad).GetMethod("AddDevice", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { index });
            return Sdl<OpenJoystick>("SDL_JoystickOpen")(index);
        }

        static void PressPad(IntPtr pad, params int[] buttons)
        {
            for (int button = 0; button < 15; button++)
                Sdl<SetVirtualButton>("SDL_JoystickSetVirtualButton")(pad, button, (byte)(Array.IndexOf(buttons, button) >= 0 ? 1 : 0));
            Sdl<UpdateJoysticks>("SDL_JoystickUpdate")();
        }

        /// <summary>Holds the pad buttons for the frames, then lets the menus' repeat interval pass.</summary>
        public static void HoldPad(this HyperbolicGame game, IntPtr pad, int frames, params int[] buttons)
        {
            PressPad(pad, buttons);
            game.Frames(frames);
            PressPad(pad);
            game.Frames(16);
        }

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
