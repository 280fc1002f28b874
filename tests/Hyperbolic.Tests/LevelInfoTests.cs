/*
 * With limits of 30 s for silver and 20 s for gold, a zero best time earns no medal, 40 s earns
 * medal 1, and exactly 30 s or 20 s already earns silver or gold.
 */
using System;
using Hyperbolic;
using Xunit;

namespace Hyperbolic.Tests
{
    public class LevelInfoTests
    {
        [Theory]
        [InlineData(0, 0)]
        [InlineData(40, 1)]
        [InlineData(30, 2)]
        [InlineData(20, 3)]
        public void AchievedMedalFollowsTheTimeLimits(int seconds, int medal)
        {
            LevelInfo info = new LevelInfo
            {
                BestTime = TimeSpan.FromSeconds(seconds),
                TimeForSilver = TimeSpan.FromSeconds(30),
                TimeForGold = TimeSpan.FromSeconds(20)
            };

            Assert.Equal(medal, info.AchievedMedal);
        }
    }
}
