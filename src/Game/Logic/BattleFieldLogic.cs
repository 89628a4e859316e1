/*
 * Grid queries for the battle in BattleLogic.CurrentBattle, which must be set before any method
 * here that reads it. They cover terrain lookup, neighbour and range searches, flood fills over
 * adjacent friendly armies or same-terrain cells, and movement search. FindPathForRange explores
 * recursively from the army's cell. It keeps one PathSpot per cell, holding the cheapest cost
 * found and a link to the cell it came from. FindPathForTarget follows those links to choose a
 * single next step toward a point.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Game.Data;
using Game.Core;

namespace Game.Logic {
    public static class BattleFieldLogic {
        public static BattleArmy GetArmyByPoint(Point point) {
            // Returns the first active army that stands on the point, or null when the cell is
            // empty.
            return BattleLogic.CurrentBattle.AllActiveArmies.Where(b => b.Location == point).FirstOrDefault();
        }

        public static Point[] GetAttackLocations(this BattleField field, City attackCity) {
            // Keyed by city Id. An attacker with no entry of its own takes whichever entry the
            // dictionary enumerates first, and an empty dictionary makes First throw.
            if (field.AttackLocations.ContainsKey(attackCity.Id)) {
                return field.AttackLocations[attackCity.Id];
            } else {
                return field.AttackLocations.Values.First(); // Attack from already captured citie
            }
        }

        public static TerrainType GetTerrainByPoint(this BattleField field, Point pos) {
            // Terrain is a flat row-major array: on the 32-wide map, (3, 2) reads index 2 * 32 + 3
            // = 67.
            return (TerrainType)field.Terrain[pos.Y * BattleField.WIDTH + pos.X];
        }

        public static BattleArmy[] GetDistanceEnemyAmies(BattleArmy army, int range) {
            // Matches every enemy within range by Point.Distance, not only adjacent ones.
            return BattleLogic.CurrentBattle.AllActiveArmies.Where(b => b.Corps.Side != army.Corps.Side && Point.Distance(b.Location, army.Location) <= range).ToArray();
        }

        public static Point[] GetRangePoints(this Point point, int range) {
            var rangePoints = new List<Point>();
            // Scans the square of side 2 * range + 1 around the point. It skips the centre and any
            // off-map cell and keeps the cells within range by Point.Distance, so range 0 yields
            // an empty array.
            for (int x = -range; x <= range; x++) {
                for (int y = -range; y <= range; y++) {
                    if (x == 0 && y == 0) {
                        continue;
                    }
                    var newX = point.X + x;
                    var newY = point.Y + y;
                    var newPoint = new Point(newX, newY);
                    if (newX >= 0 && newX < BattleField.WIDTH && newY >= 0 && newY < BattleField.HEIGHT && Point.Distance(point, newPoint) <= range) {
                        rangePoints.Add(newPoint);
                    }
                }
            }
            return rangePoints.ToArray();
        }

        public static BattleArmy[] GetAroundEnemyAmies(BattleArmy army) {
            // Neighbours are the up to four orthogonal cells, so enemies on a diagonal are not
            // counted.
            var aroundPoints = GetAroundPoints(army.Location);
            return BattleLogic.CurrentBattle.AllActiveArmies.Where(b => b.Corps.Side != army.Corps.Side && aroundPoints.Contains(b.Location)).ToArray();
        }

        public static BattleArmy[] GetAroundFriendAmies(BattleArmy army) {
            var aroundPoints = GetAroundPoints(army.Location);
            return BattleLogic.CurrentBattle.AllActiveArmies.Where(b => b.Corps.Side == army.Corps.Side && aroundPoints.Contains(b.Location)).ToArray();
        }

        public static BattleArmy[] GetConnectFriendAmies(BattleArmy army, TerrainType[] filterTerrains, bool includeOrExclude) {
            var connectArmies = new List<BattleArmy>();
            // The starting army is seeded here so the recursion never adds it again; it is removed
            // from index 0 before returning.
            connectArmies.Add(army);
            _getConnectionFriendAmies(army, connectArmies, filterTerrains, includeOrExclude);
            connectArmies.RemoveAt(0);
            return connectArmies.ToArray();
        }

        private static void _getConnectionFriendAmies(BattleArmy centerArmy, List<BattleArmy> connectArmies, TerrainType[] filterTerrains, bool includeOrExclude) {
            var aroundArmies = GetAroundFriendAmies(centerArmy);
            foreach (var aroundArmy in aroundArmies) {
                if (connectArmies.Count(a => a.Equals(aroundArmy)) > 0) {
                    continue;
                }
                var terrain = GetTerrainByPoint(BattleLogic.CurrentBattle.BattleField, aroundArmy.Location);
                var contain = filterTerrains.Contains(terrain);
                // An army is kept when its terrain's membership in filterTerrains equals
                // includeOrExclude. True keeps armies on those terrains and false keeps those off
                // them. The search spreads only through kept armies, so a rejected army breaks the
                // chain.
                if (includeOrExclude != contain) {
                    continue;
                }
                connectArmies.Add(aroundArmy);
                _getConnectionFriendAmies(aroundArmy, connectArmies, filterTerrains, includeOrExclude);
            }
        }

        public static Point[] GetAroundPoints(Point point) {
            var aroundPoints = new List<Point>();
            if (point.X > 0) {
                aroundPoints.Add(new Point(point.X - 1, point.Y));
            }
            // 31 and 19 are the last column and row of the 32 by 20 battle map, so a corner cell
            // gets two neighbours and an inner cell four.
            if (point.X < 31) {
                aroundPoints.Add(new Point(point.X + 1, point.Y));
            }
            if (point.Y > 0) {
                aroundPoints.Add(new Point(point.X, point.Y - 1));
            }
            if (point.Y < 19) {
                aroundPoints.Add(new Point(point.X, point.Y + 1));
            }
            return aroundPoints.ToArray();
        }

        public static Point[] GetForwardPoints(Point current, Point target) {
            var aroundPoints = GetAroundPoints(current);
            int xOffset = Math.Sign(target.X - current.X);
            int yOffset = Math.Sign(target.Y - current.Y);
            // Keeps neighbours that step toward the target on either axis: from (5, 5) toward (8,
            // 3) it keeps (6, 5) and (5, 4). When the target equals the current cell, none are
            // kept.
            return aroundPoints.Where(p => (xOffset != 0 && current.X + xOffset == p.X) || (yOffset != 0 && current.Y + yOffset == p.Y)).ToArray();
        }

        public static Point[] GetConnectTerrainPoints(Point point) {
            var connectPoints = new List<Point>();
            connectPoints.Add(point);
            // Flood-fills orthogonally from the point over cells that share its terrain, with the
            // start cell first in the result.
            _getConnectTerrainPoints(point, connectPoints, GetTerrainByPoint(BattleLogic.CurrentBattle.BattleField, point));
            return connectPoints.ToArray();
        }

        private static void _getConnectTerrainPoints(Point center, List<Point> connectPoints, TerrainType terrain) {
            var aroundPoints = GetAroundPoints(center);
            foreach (var aroundPoint in aroundPoints) {
                if (connectPoints.Contains(aroundPoint) || GetTerrainByPoint(BattleLogic.CurrentBattle.BattleField, aroundPoint) != terrain) {
                    continue;
                }
                connectPoints.Add(aroundPoint);
                _getConnectTerrainPoints(aroundPoint, connectPoints, terrain);
            }
        }

        /// <summary>
        /// 根据开始位置和军团行动力，返回还未放置武将的有效落脚点
        /// </summary>
        /// <returns>可到达的点的列表</returns>
        public static PathSpot[] FindPathForRange(BattleArmy battleArmy, bool useArmyActionPoint = true, FindPathOption option = FindPathOption.NeverIgnoreArmy) {
            var field = BattleLogic.CurrentBattle.BattleField;
            // 如果是进行战斗路径查找则使用武将行动力，如果是摆兵则使用最大行动力值
            int totalActionPoint = useArmyActionPoint ? battleArmy.Corps.ActionPoint : 30;
            var pathSpotList = new List<PathSpot>();
            BattleArmy[] generalSpots = new BattleArmy[]{};
            // NeverIgnoreArmy blocks every active army except one on this army's own cell, and
            // IgnoreFriendArmy blocks only enemies. IgnoreAllArmy leaves the array empty, so
            // nothing blocks or halts movement.
            if (option == FindPathOption.NeverIgnoreArmy) {
                generalSpots = BattleLogic.CurrentBattle.AllActiveArmies.Where(b => b.Location != battleArmy.Location).ToArray();
            } else if (option == FindPathOption.IgnoreFriendArmy) {
                generalSpots = BattleLogic.CurrentBattle.AllActiveArmies.Where(a => a.Corps.Side != battleArmy.Corps.Side).ToArray();
            }
            _findingPathForRange(field, generalSpots, totalActionPoint, battleArmy, battleArmy.Location, null, pathSpotList);
            // The recursion records the start cell first at cost 0; dropping it leaves only the
            // cells the army could move to.
            pathSpotList.RemoveAt(0);
            return pathSpotList.ToArray();
        }

        public static PathSpot FindPathForTarget(BattleArmy battleArmy, Point target) {
            PathSpot result = null;
            // Passes false, so the search uses the fixed budget of 30 instead of the corps'
            // current action points.
            var pathSpotArray = FindPathForRange(battleArmy, false);
            var forwardPoints = GetForwardPoints(battleArmy.Location, target);
            // First choice is a reachable neighbour that steps toward the target, cheapest first,
            // with a random -1 to 1 added to each cost to vary ties.
            result = pathSpotArray.Where(p => forwardPoints.Contains(p.SpotPoint)).OrderBy(p => p.Cost + GameMath.Rand(-1, 1)).FirstOrDefault();
            if (result == null) {
                // Fallback: the reachable cell nearest the target that is strictly nearer than the
                // current location. Distance is weighted by 1000, so cost only breaks ties.
                var pathSpot = pathSpotArray.Where(p => Point.Distance(p.SpotPoint, target) < Point.Distance(battleArmy.Location, target)).OrderBy(p => Point.Distance(p.SpotPoint, target) * 1000 + p.Cost).FirstOrDefault();
                // Walks parent links back until the next one is the start spot, so result becomes
                // the first step of that path; if no cell is nearer, null is returned.
                while (pathSpot != null && pathSpot.ParentPathSpot != null) {
                    result = pathSpot;
                    pathSpot = pathSpot.ParentPathSpot;
                }
            }
            return result;
        }

        private static void _findingPathForRange(BattleField battleField, BattleArmy[] generalSpots, int totalActionPoint, BattleArmy army, Point currentPoint, PathSpot parentPathSpot, List<PathSpot> pathSpotList) {
            // A cell that holds a blocking army is neither recorded nor expanded.
            if (generalSpots.Count(g => g.Location == currentPoint) > 0) {
                return;
            }
            var terrain = BattleFieldLogic.GetTerrainByPoint(battleField, currentPoint);
            // Cost adds the move cost for the general's ArmyType on each entered cell's terrain;
            // the start cell costs 0.
            var currentCost = parentPathSpot != null ? parentPathSpot.Cost + CoreMethod.Battle_MoveActionPoint(army.General.ArmyType, terrain) : 0;
            if (currentCost > totalActionPoint) {
                return;
            }
            var pathSpotUsed = pathSpotList.Where(p => p.SpotPoint.Equals(currentPoint)).FirstOrDefault();
            if (pathSpotUsed != null) {
                // A cell already recorded is replaced only when it is reached more cheaply;
                // otherwise this branch ends, which stops the recursion from looping.
                if (currentCost < pathSpotUsed.Cost) {
                    pathSpotList.Remove(pathSpotUsed);
                } else {
                    return;
                }
            }
            var pathSpot = new PathSpot { Cost = currentCost, ParentPathSpot = parentPathSpot, SpotPoint = currentPoint };
            pathSpotList.Add(pathSpot);

            var aroundPoints = GetAroundPoints(currentPoint);
            // A cell next to an enemy, other than the start, is recorded but not expanded, so
            // movement halts on making contact.
            if (currentPoint != army.Location && generalSpots.Count(g => aroundPoints.Contains(g.Location) && g.Corps.Side != army.Corps.Side) > 0) {
                return;
            }
            foreach (var aroundPoint in aroundPoints) {
                // Skipping the cell just left avoids an immediate step back; the cost check
                // settles any other revisit.
                if (parentPathSpot != null && aroundPoint.Equals(parentPathSpot.SpotPoint)) {
                    continue;
                }
                _findingPathForRange(battleField, generalSpots, totalActionPoint, army, aroundPoint, pathSpot, pathSpotList);
            }
        }

        public enum FindPathOption { NeverIgnoreArmy, IgnoreFriendArmy, IgnoreAllArmy };
    }


}
