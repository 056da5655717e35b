/*
 * Returns a uniformly chosen value from the given enum options using one shared System.Random;
 * calling it with no options throws.
 */
using System;

namespace NewbornTraining.Common.Models.BusinessLogic
{
    public static class Randomness
    {
        private static readonly Random Random = new Random();

        public static T PickRandomOption<T>(params T[] options) where T : Enum
        {
            var indexToPick = Random.Next(options.Length);
            return options[indexToPick];
        }
    }
}
