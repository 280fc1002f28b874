/*
 * Entry point: creates the game, runs it, and disposes it on exit.
 */
using System;

namespace Hyperbolic
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            using (HyperbolicGame game = new HyperbolicGame())
            {
                game.Run();
            }
        }
    }
}
