/*
 * Holds one level's saved record (name, number, finished flag, best time) and works out its medal
 * rank from the best time and the silver and gold thresholds.
 */
using System;

namespace Hyperbolic
{
    public class LevelInfo
    {
        public string Name { get; set; }
        public int Number { get; set; }
        public bool Finished { get; set; }
        public int AchievedMedal
        {
            get
            {
                // A zero best time gives 0, otherwise 1, then 2 at or under silver, then 3 if also
                // at or under gold: silver 0:45, gold 0:30, best 0:40 gives 2.
                int result = 0;
                if (BestTime != TimeSpan.Zero)
                {
                    result = 1;

                    if (BestTime <= TimeForSilver)
                    {
                        result = 2;
                        if (BestTime <= TimeForGold)
                            result = 3;
                    }
                }

                return result;
            }
        }
        public TimeSpan BestTime { get; set; }
        public TimeSpan TimeForSilver { get; set; }
        public TimeSpan TimeForGold { get; set; }
    }
}
