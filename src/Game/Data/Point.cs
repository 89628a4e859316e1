using System;
using System.Collections.Generic;

namespace Game.Data {
    /// <summary>
    /// 地图上的一个格子坐标，按值比较
    /// </summary>
    [Serializable]
    public class Point : IEquatable<Point> {
        public Point(int x, int y) {
            X = x;
            Y = y;
        }

        public int X { get; private set; }

        public int Y { get; private set; }

        /// <summary>
        /// Each read returns a new instance.
        /// </summary>
        public static Point Zero { get { return new Point(0, 0); } }

        /// <summary>
        /// Y 越大越靠下
        /// </summary>
        public static Point Up { get { return new Point(0, -1); } }

        /// <summary>
        /// Positive Y points down, matching Up at (0, -1).
        /// </summary>
        public static Point Down { get { return new Point(0, 1); } }

        public static Point Left { get { return new Point(-1, 0); } }

        public static Point Right { get { return new Point(1, 0); } }

        /// <summary>
        /// 曼哈顿距离：横竖步数之和
        /// </summary>
        public static int Distance(Point a, Point b) {
            // From (1,2) to (4,6) is 3 + 4 = 7.
            return Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y);
        }

        /// <summary>
        /// 切比雪夫距离：横竖中较大的一个
        /// </summary>
        public static int Range(Point a, Point b) {
            // From (1,2) to (4,6) is max(3, 4) = 4.
            return Math.Max(Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y));
        }

        public static Point Center(Point a, Point b) {
            // Integer division truncates toward zero: the center of (0,0) and (3,0) is (1,0).
            return new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2);
        }

        /// <summary>
        /// 曼哈顿距离 range 以内的所有点，包括中心，不裁剪地图边界
        /// </summary>
        public Point[] GetAroundPoints(int range) {
            // Range 1 gives 5 points and range 2 gives 13; a negative range gives none.
            var points = new List<Point>();
            for (int x = -range; x <= range; x++) {
                for (int y = -range; y <= range; y++) {
                    if (Math.Abs(x) + Math.Abs(y) <= range) {
                        points.Add(new Point(X + x, Y + y));
                    }
                }
            }
            return points.ToArray();
        }

        public static Point operator +(Point a, Point b) {
            return new Point(a.X + b.X, a.Y + b.Y);
        }

        public static Point operator -(Point a, Point b) {
            return new Point(a.X - b.X, a.Y - b.Y);
        }

        public static Point operator *(Point a, int times) {
            return new Point(a.X * times, a.Y * times);
        }

        public static bool operator ==(Point a, Point b) {
            // Same reference, including both null, counts as equal.
            if (ReferenceEquals(a, b)) {
                return true;
            }
            // Exactly one null is unequal; this check keeps Equals from being called on null.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) {
                return false;
            }
            return a.Equals(b);
        }

        public static bool operator !=(Point a, Point b) {
            return !(a == b);
        }

        public bool Equals(Point other) {
            return !ReferenceEquals(other, null) && X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj) {
            return Equals(obj as Point);
        }

        public override int GetHashCode() {
            // Equal coordinates always hash the same, keeping the hash consistent with Equals.
            return X * 397 ^ Y;
        }
    }
}
