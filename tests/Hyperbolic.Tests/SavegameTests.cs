/*
 * Checks the savegame from both ends: values set on one game instance and written with
 * UpdateSavegame are read by a second instance started on the same directory. They also check that
 * the file reads as neither UTF-8 nor UTF-16 text and that a hand-built save stops loading at an
 * unknown level. The level list is checked for the world sizes, the level numbers, names and medal
 * times it gives.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Hyperbolic;
using Xunit;

namespace Hyperbolic.Tests
{
    public class SavegameTests
    {
        [Fact]
        public void SavegameIsReadBackAtTheNextStart()
        {
            string dir = GameDriver.NewSaveDir();
            using (HyperbolicGame game = GameDriver.Start(dir))
            {
                game.CurrentLevelID = "factory03";
                game.PlayMusic = false;
                game.PlaySFX = false;
                game.TotalAttemps = 42;
                game.TotalPlayTime = new TimeSpan(0, 1, 2, 3, 500);
                game.LevelInfos["intro01"].Finished = true;
                game.LevelInfos["intro01"].BestTime = TimeSpan.FromMilliseconds(12345);
                game.LevelInfos["factory02"].Finished = true;
                game.LevelInfos["factory02"].BestTime = TimeSpan.FromSeconds(25);
                // Written explicitly before the instance is disposed, so the next Start reads
                // exactly these values.
                game.UpdateSavegame();
            }
            using (HyperbolicGame game = GameDriver.Start(dir))
            {
                Assert.Equal("factory03", game.CurrentLevelID);
                Assert.False(game.PlayMusic);
                Assert.False(game.PlaySFX);
                Assert.Equal(42, game.TotalAttemps);
                Assert.Equal(new TimeSpan(0, 1, 2, 3, 500), game.TotalPlayTime);
                Assert.Equal(TimeSpan.FromMilliseconds(12345), game.LevelInfos["intro01"].BestTime);
                // For factory02's saved 25-second best time the medal value read back must be 2.
                Assert.Equal(2, game.LevelInfos["factory02"].AchievedMedal);
                // Only the two levels set above come back finished, in LevelInfos order.
                Assert.Equal(new[] { "intro01", "factory02" }, game.LevelInfos.Where(entry => entry.Value.Finished).Select(entry => entry.Key));
            }
        }

        [Fact]
        public void SavegameFileHoldsNoPlainText()
        {
            using (HyperbolicGame game = GameDriver.Start())
            {
                game.LevelInfos["city02"].Finished = true;
                game.UpdateSavegame();
                byte[] data = File.ReadAllBytes(HyperbolicGame.SavegamePath);
                // The text is decoded both as UTF-8 and as UTF-16, so level IDs or flags stored
                // plainly in either encoding would fail the test.
                foreach (Encoding encoding in new[] { Encoding.UTF8, Encoding.Unicode })
                {
                    string text = encoding.GetString(data);
                    Assert.DoesNotContain("intro01", text);
                    Assert.DoesNotContain("city02", text);
                    Assert.DoesNotContain("True", text);
                }
            }
        }

        [Fact]
        public void UnknownLevelInTheSavegameKeepsWhatWasReadBeforeIt()
        {
            string dir = GameDriver.NewSaveDir();
            // The directory must exist before the file is written, since no game has been started
            // on it yet.
            Directory.CreateDirectory(dir);
            // Lines hold the current level, music flag, sound flag, attempts and total play time,
            // then one "level;best time" line per finished level; "nowhere" is no known level.
            string save = "city02\nTrue\nFalse\n3\n00:01:00\nintro01;00:00:10\nnowhere;00:00:05\ncity02;00:00:09\n";
            File.WriteAllBytes(Path.Combine(dir, "savegame.dat"), StringHelper.GetBytes(StringHelper.CesarEncrypt(save)));
            using (HyperbolicGame game = GameDriver.Start(dir))
            {
                Assert.Equal("city02", game.CurrentLevelID);
                Assert.False(game.PlaySFX);
                Assert.Equal(3, game.TotalAttemps);
                // intro01 comes before the unknown entry, so its 10-second best time is kept.
                Assert.Equal(TimeSpan.FromSeconds(10), game.LevelInfos["intro01"].BestTime);
                // city02 comes after the unknown entry, so it stays unfinished although the save
                // lists it.
                Assert.False(game.LevelInfos["city02"].Finished);
            }
        }

        [Fact]
        public void LevelListGivesWorldsLevelNumbersAndTimes()
        {
            using (HyperbolicGame game = GameDriver.Start())
            {
                // World sizes are 12, 12, 12 and 3 levels.
                Assert.Equal(new[] { 12, 12, 12, 3 }, game.LevelIDList.Select(world => world.Count));
                Assert.Equal("intro01", game.LevelIDList[0][0]);
                Assert.Equal(new[] { "space01", "space02", "space03" }, game.LevelIDList[3]);
                // Number is the level's 1-based place within its world, taken from the two-digit
                // suffix, so factory01 is 1, hell12 is 12 and space03 is 3.
                Assert.Equal(1, game.LevelInfos["factory01"].Number);
                Assert.Equal(12, game.LevelInfos["hell12"].Number);
                Assert.Equal(3, game.LevelInfos["space03"].Number);
                Assert.Equal("Intro", game.LevelInfos["intro01"].Name);
                // intro01 needs 30 seconds or less for silver and 20 for gold.
                Assert.Equal(TimeSpan.FromSeconds(30), game.LevelInfos["intro01"].TimeForSilver);
                Assert.Equal(TimeSpan.FromSeconds(20), game.LevelInfos["intro01"].TimeForGold);
            }
        }
    }
}
