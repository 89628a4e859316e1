/*
 * Small static helpers used across the game: clamping, random rolls, chance tests, weighted picks,
 * threshold lookups and a tiered score for property values. Every random helper draws from one
 * shared static Random, so its sequence depends on the order of calls across the whole program.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Game {
    /// <summary>
    /// 有关数学的一些方法，包括最大值、最小值、随机数等
    /// </summary>
    public class GameMath {
        /// <summary>
        /// Default upper bound for both Clamp overloads, so Clamp with only a value limits it to
        /// 0..99999.
        /// </summary>
        private const int INFINITE = 99999;

        private static readonly Random _random = new Random();

        public static int Max(params int[] values) {
            return values.Max();
        }

        public static int Min(params int[] values) {
            return values.Min();
        }

        public static int Clamp(int value, int min = 0, int max = INFINITE) {
            if (value < min) { return min; }
            if (value > max) { return max; }
            return value;
        }

        public static float Clamp(float value, float min = 0, float max = INFINITE) {
            if (value < min) { return min; }
            if (value > max) { return max; }
            return value;
        }

        public static int Int(float value) {
            return (int)value;
        }

        public static int Abs(int value) {
            return Math.Abs(value);
        }

        /// <summary>
        /// Returns how much was actually taken away, not what remains: original 50, reduce 80, min
        /// 0 gives after 0 and a result of 50, while original 50, reduce 20 gives 20.
        /// </summary>
        public static int Cut(int original, int reduce, int min = 0) {
            int after = Clamp(original - reduce, min, INFINITE);
            return original - after;
        }

        /// <summary>
        /// ranges[0] holds thresholds scanned in order and ranges[1] the matching values; the first
        /// threshold at or above check wins, and a check past all of them gets the last value. With
        /// thresholds {10, 20} and values {1, 2, 3}, check 15 gives 2 and check 25 gives 3.
        /// </summary>
        public static int Lookup(int[][] ranges, int check) {
            int result = ranges[1].LastOrDefault();
            for (int i = 0; i < ranges[0].Length; i++) {
                if (check <= ranges[0][i]) {
                    result = ranges[1][i];
                    break;
                }
            }
            return result;
        }

        public static T RandomItem<T>(IEnumerable<T> list) {
            int count = list.Count();
            if (count == 0) {
                return default(T);
            }
            if (count == 1) {
                return list.First();
            }

            return list.ToArray()[Rand(0, count - 1)];
        }

        public static int Rand(int min, int max) {
            // The bounds may come in either order, and the upper one is included: Rand(3, 1)
            // returns 1, 2 or 3.
            return _random.Next(Math.Min(min, max), Math.Max(min, max) + 1);
        }

        public static float Rand(float min, float max) {
            var _min = Math.Min(min, max);
            var _max = Math.Max(min, max);
            return (float)_random.NextDouble() * (_max - _min) + _min;
        }

        /// <summary>
        /// Turns key out of range into a fraction, so Rate(30, 100) passes about 30 percent of the
        /// time; a negative key or a range of zero or less always fails.
        /// </summary>
        public static bool Rate(int key, int range) {
            return (key >= 0 && range > 0 && Percentage((float)key / range));
        }

        public static bool Percentage(float percentage) {
            // The roll lies in [0, 1) and passes when at or below the argument, so 1 or more
            // always passes and anything below 0 never does.
            return Rand() <= percentage;
        }

        /// <summary>
        /// Picks an index with chance proportional to its weight: the roll runs from 0 to the total
        /// less one. Negative weights are zeroed in the caller's array, but only after the sum was
        /// taken with them.
        /// </summary>
        public static int Possibility(params int[] rates) {
            int count = rates.Sum();
            // If no slot catches the roll, the last index is returned.
            int result = rates.Length - 1;
            int currentSum = 0;
            int rand = Rand(0, count - 1);
            for (int i = 0; i < rates.Length; i++) {
                if (rates[i] < 0) {
                    rates[i] = 0;
                }
                if (rand >= currentSum && rand < (currentSum + rates[i])) {
                    result = i;
                    break;
                } else {
                    currentSum += rates[i];
                }
            }
            return result;
        }

        // Return float between 0.0 and 1.0
        public static float Rand() {
            return (float)_random.NextDouble();
        }

        /// <summary>
        /// Weights each point by band: 10 per point from 90 up, 7 in 80..89, 4 in 70..79, 2 in
        /// 50..69 and 1 below 50. For 95 this gives 60 + 70 + 40 + 40 + 49 = 259.
        /// </summary>
        public static int ScoreProperty(int property) {
            int score = 0;
            if (property >= 90) {
                score += (property - (90 - 1)) * 10;
                property = 89;
            }

            if (property >= 80) {
                score += (property - (80 - 1)) * 7;
                property = 79;
            }

            if (property >= 70) {
                score += (property - (70 - 1)) * 4;
                property = 69;
            }

            if (property >= 50) {
                score += (property - (50 - 1)) * 2;
                property = 49;
            }

            score += property;
            return score;
        }
    }
}
