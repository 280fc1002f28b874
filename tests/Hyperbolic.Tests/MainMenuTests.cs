/*
 * Drives the main menu through GameDriver: each test starts a game, feeds it keyboard taps or held
 * gamepad buttons, and checks the game state, the menu selection position, the audio flags and the
 * savegame. Tests that check saving run two game instances one after the other on the same fresh
 * save directory, so the second one at start reads what the first one wrote. Buttons are reached
 * by counting arrow taps from the starting selection: two Lefts reach the music button, one Left
 * the sound button, one Right the help button and two Rights the quit button.
 */
using System;
using System.IO;
using Hyperbolic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Hyperbolic.Tests
{
    public class MainMenuTests
    {
        [Fact]
        public void StartOpensTheMainMenuFullscreenWithAFirstSavegame()
        {
            // Start with no directory still writes a savegame at once, holding the defaults
            // checked below: intro01 as the current level, with music and sound effects on.
            using (HyperbolicGame game = GameDriver.Start())
            {
                Assert.Equal(HyperbolicGame.State.MainMenu, game.GameState);
                Assert.True(game.GraphicsDevice.PresentationParameters.IsFullScreen);
                Assert.Equal(HyperbolicGame.Width, game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                // One list of level IDs per world; the game has four worlds.
                Assert.Equal(4, game.LevelIDList.Count);
                Assert.NotNull(game.fontText);
                Assert.NotNull(game.menuSong);

                Assert.True(File.Exists(HyperbolicGame.SavegamePath));
                Assert.Equal("intro01", game.CurrentLevelID);
                Assert.True(game.PlayMusic);
                Assert.True(game.PlaySFX);
            }
        }

        [Fact]
        public void ArrowsMoveTheSelectionAndStopAtTheEnds()
        {
            using (HyperbolicGame game = GameDriver.Start())
            {
                // One Right from the starting item reaches the help button at (1300, 50).
                game.Tap(Keys.Right);
                Assert.Equal(new Vector2(1300, 50), game.Menu.SelectedItemPosition);
                game.Tap(Keys.Right);
                game.Tap(Keys.Right);
                // Two more steps would pass the last item, quit at (1300, 210), so the third tap
                // shows the selection stops at the right end.
                Assert.Equal(new Vector2(1300, 210), game.Menu.SelectedItemPosition);
                // From quit, four Lefts pass help, the starting item and sound to reach music at
                // (350, 50); the fifth shows the selection also stops at the left end.
                for (int i = 0; i < 5; i++)
                    game.Tap(Keys.Left);
                Assert.Equal(new Vector2(350, 50), game.Menu.SelectedItemPosition);
            }
        }

        [Fact]
        public void HeldPadButtonsActOnce()
        {
            using (HyperbolicGame game = GameDriver.Start())
            {
                game.Tap(Keys.Left);
                game.Tap(Keys.Left);
                IntPtr pad = game.ConnectPad();
                // A is held for 10 frames; music ending off means it toggled an odd number of
                // times, and one toggle is the expected case.
                game.HoldPad(pad, 10, GameDriver.PadA);
                Assert.False(game.PlayMusic);
                // Held for 10 frames, Right moves just one step, from music at (350, 50) to sound
                // at (350, 210).
                game.HoldPad(pad, 10, GameDriver.PadRight);
                Assert.Equal(new Vector2(350, 210), game.Menu.SelectedItemPosition);
            }
        }

        [Fact]
        public void MusicButtonMutesAndRestoresTheMusicAndSaves()
        {
            string dir = GameDriver.NewSaveDir();
            using (HyperbolicGame game = GameDriver.Start(dir))
            {
                game.Tap(Keys.Left);
                game.Tap(Keys.Left);
                game.Tap(Keys.Enter);
                Assert.False(game.PlayMusic);
                // Muting also sets the player volume to 0, not just the flag.
                Assert.Equal(0, MediaPlayer.Volume);
            }
            // The second instance starts on the same directory, so the muted setting must come
            // from the savegame written by the first.
            using (HyperbolicGame game = GameDriver.Start(dir))
            {
                Assert.False(game.PlayMusic);
                game.Tap(Keys.Left);
                game.Tap(Keys.Left);
                game.Tap(Keys.Enter);
                Assert.True(game.PlayMusic);
                // Turning music back on restores HyperbolicGame.MusicVolume rather than full
                // volume.
                Assert.Equal(HyperbolicGame.MusicVolume, MediaPlayer.Volume);
            }
        }

        [Fact]
        public void SoundButtonTurnsSoundEffectsOffAndSaves()
        {
            string dir = GameDriver.NewSaveDir();
            using (HyperbolicGame game = GameDriver.Start(dir))
            {
                game.Tap(Keys.Left);
                game.Tap(Keys.Enter);
                Assert.False(game.PlaySFX);
                // The sound button must leave the music flag alone.
                Assert.True(game.PlayMusic);
            }
            using (HyperbolicGame game = GameDriver.Start(dir))
            {
                Assert.False(game.PlaySFX);
            }
        }

        [Fact]
        public void HelpButtonShowsAndHidesTheCredits()
        {
            using (HyperbolicGame game = GameDriver.Start())
            {
                game.Tap(Keys.Right);
                game.Tap(Keys.Enter);
                // showInfo is read by name through GameDriver.Field, so renaming that member
                // breaks this test at run time, not at compile time.
                Assert.True(GameDriver.Field<bool>(game.Menu, "showInfo"));
                game.Tap(Keys.Enter);
                Assert.False(GameDriver.Field<bool>(game.Menu, "showInfo"));
            }
        }

        [Theory]
        [InlineData(Keys.Escape, 0)]
        [InlineData(Keys.Enter, 2)]
        public void QuitButtonOrEscapeClosesTheGame(Keys key, int stepsRight)
        {
            using (HyperbolicGame game = GameDriver.Start())
            {
                bool exiting = false;
                // The handler is attached before any tap, so an exit caused by the navigation taps
                // would also be caught by the check after the loop.
                game.Exiting += (sender, args) => exiting = true;
                // Escape needs no moves; Enter needs two Rights to land on the quit button.
                for (int i = 0; i < stepsRight; i++)
                    game.Tap(Keys.Right);
                Assert.False(exiting);
                game.Tap(key);
                Assert.True(exiting);
            }
        }
    }
}
