/*
 * Thin wrapper over System.Random, seeded from the clock, that returns integers in a range and
 * true/false draws with a given probability.
 */
using System;

namespace Common.Helpers
{
    public class RandomProvider
    {
        private readonly Random random;
        
        public RandomProvider(int seed)
        {
            random = new Random((int)DateTime.Now.Ticks * seed);
        }

        public RandomProvider()
        {
            random = new Random((int)DateTime.Now.Ticks);
        }

        public int Range(int low, int high)
        {
            // high is exclusive: Range(1, 7) gives 1 to 6.
            return random.Next(low, high);
        }
        
        public bool Chance(double probability)
        {
            return random.NextDouble() <= probability;
        }
    }
}
