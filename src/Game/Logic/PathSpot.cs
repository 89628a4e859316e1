/*
 * A searched cell with its accumulated move cost and the cell it was reached from.
 */
using Game.Data;

namespace Game.Logic {
    public class PathSpot {
        public PathSpot() { }
        public PathSpot ParentPathSpot { get; set; }
        public Point SpotPoint { get; set; }
        public int Cost { get; set; }
    }
}
