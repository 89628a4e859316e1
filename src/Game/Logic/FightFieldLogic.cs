/*
 * Grid queries for unit movement and targeting on the fight field. FindTowardLocation builds an
 * ordered list of candidate neighbour cells for a unit heading to a target and returns the first
 * one accepted by IsValidFightFieldLocation. A cell is accepted when it lies inside the field, is
 * not a no-pass cell, is not a terrain-restricted cell unless the general adapts, and holds no
 * active unit. FindBestTarget and FindAttackingEnemies search along the same row or column within
 * attack range. All of these read the fight through FightLogic.CurrentFight, which must already be
 * set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Game.Data;

namespace Game.Logic
{
    static class FightFieldLogic
    {
        /// <summary>
        /// A horizontal difference wins over a vertical one; identical points give Middle.
        /// </summary>
        public static FightUnitDirection GetDirection(Point current, Point target)
        {
            if (target.X > current.X) { return FightUnitDirection.Right; }
            if (target.X < current.X) { return FightUnitDirection.Left; }
            if (target.Y > current.Y) { return FightUnitDirection.Down; }
            if (target.Y < current.Y) { return FightUnitDirection.Up; }
            return FightUnitDirection.Middle;
        }

        private static bool IsInsideFightFieldLocation(Point fieldPoint)
        {
            // Bounds are half-open, from 0 up to but not including the field width and height.
            return fieldPoint.X >= 0 && fieldPoint.X < GameParams.FIGHT_FIELD_WIDTH && fieldPoint.Y >= 0 && fieldPoint.Y < GameParams.FIGHT_FIELD_HEIGHT;
        }

        private static bool IsValidFightFieldLocation(FightUnit unit, Point fieldPoint)
        {
            // The no-pass and fit-pass lists are checked against the point unchanged when the
            // player attacks, and against X mirrored as 15 - X when the player defends. The bounds
            // and occupancy checks always use the unmirrored point.
            Point mirroredPoint = FightLogic.CurrentFight.PlayerSide == FightSide.Attacker ? fieldPoint : new Point(15 - fieldPoint.X, fieldPoint.Y);
            bool isGeneralAdaptTerrain = GeneralLogic.AdaptFight(unit.FightArmy.BattleArmy.General, FightLogic.CurrentFight.Terrain);
            return  IsInsideFightFieldLocation(fieldPoint) &&
                    IsValidFightFieldLocation(mirroredPoint) &&                             // Pass the no-pass locations
                    (isGeneralAdaptTerrain || !FightLogic.CurrentFight.Field.FitPassLocations.Contains(mirroredPoint)) &&       // Special pass locations
                    GetUnitByLocation(fieldPoint) == null;                                  // Not have other unit in that location
        }

        private static bool IsValidFightFieldLocation(Point checkPoint)
        {
            return !FightLogic.CurrentFight.Field.NoPassLocations.Contains(checkPoint);
        }

        public static Point[] GetSquarePoints(Point center)
        {
            List<Point> result = new List<Point>();
            // Collects the 3x3 block around center, center included, then drops cells outside the
            // field. A corner therefore yields 4 points and an edge 6.
            for (int x = -1; x <= 1; x++ )
            {
                for (int y = -1; y <= 1; y++ )
                {
                    result.Add(new Point(center.X + x, center.Y + y));
                }
            }
            return result.Where(IsInsideFightFieldLocation).ToArray();
        }

        public static FightUnit GetUnitByLocation(Point fieldPoint)
        {
            // Only active units occupy a cell, so dead or fled units never block movement.
            return (from u in FightLogic.GetAllActiveUnits() where u.Location.Equals(fieldPoint) select u).FirstOrDefault();
        }

        public static Point FindTowardLocation(FightUnit unit, Point target, FightUnitDirection preferDirection)
        {
            // Candidates are tried in the order they are added. The first one that differs from
            // the current cell and passes IsValidFightFieldLocation is returned, or null if none
            // does.
            List<Point> goTo = new List<Point>();
            Point current = unit.Location;
            // lr and ud are unit steps toward the target on each axis, and Zero when already
            // aligned on that axis. prefer is Left only for a Left preference and Right otherwise.
            Point lr = (current.X < target.X) ? Point.Right : Point.Left;
            if (current.X == target.X) { lr = Point.Zero; }
            Point ud = (current.Y < target.Y) ? Point.Down : Point.Up;
            if (current.Y == target.Y) { ud = Point.Zero; }
            Point prefer = (preferDirection == FightUnitDirection.Left) ? Point.Left : Point.Right;
            // If at same point
            if (current == target)
            {
                // Null means there is no move, the same result as when no candidate is valid.
                return null;
            }
            // If in range
            if (Point.Range(current, target) == 1)
            {
                // Add moveable point
                if (Point.Distance(current, target) == 1)
                {
                    // At Distance 1 the target cell itself is the first candidate; it only passes
                    // validation once no active unit stands there.
                    goTo.Add(target);
                }
                else
                {
                    // In range but not at Distance 1: the vertical step toward the target is tried
                    // before the horizontal one.
                    goTo.Add(current + ud);
                    goTo.Add(current + lr);
                }

                // Avoid the unit if fighting
                Point stopPoint = target + prefer;
                // The cell beside the target on the preferred side is also offered, stepped onto
                // directly if adjacent, otherwise approached by one step in the preferred
                // direction.
                if (IsValidFightFieldLocation(unit, stopPoint))
                {
                    if (Point.Distance(current, stopPoint) == 1)
                    {
                        goTo.Add(stopPoint);
                    }
                    else
                    {
                        goTo.Add(current + prefer);
                    }
                }
            }
            else if (current.X != target.X)
            {
                // Other unit
                if (unit.Type != FightUnitType.gongbing)
                {
                    // Different height
                    // Move left or right
                    if (lr != prefer)
                    {
                        // When the horizontal direction toward the target differs from the
                        // preferred one, the vertical step is tried before the horizontal one.
                        goTo.Add(current + ud);
                    }
                    goTo.Add(current + lr);

                    // Not said same height, move up or down
                    Point upLr = current + Point.Up + lr;
                    // Looks at the cells one row up and one row down in the target's horizontal
                    // direction; the free ones decide which vertical side-step is tried.
                    bool isUpLrValid = IsValidFightFieldLocation(unit, upLr);
                    Point downLr = current + Point.Down + lr;
                    bool isDownLrValid = IsValidFightFieldLocation(unit, downLr);
                    if (isUpLrValid && isDownLrValid)
                    {
                        // Move to the same height, if no way left or right
                        bool isMoveUp = (current.Y == target.Y) ? GameMath.Percentage(0.5f) : current.Y > target.Y;

                        // Both are free: step toward the target's row first, with a coin flip when
                        // already on it, and keep the opposite vertical step as a fallback.
                        goTo.Add(current + (isMoveUp ? Point.Up : Point.Down));
                        goTo.Add(current + (isMoveUp ? Point.Down : Point.Up));
                    }
                    else if (isUpLrValid || isDownLrValid)
                    {
                        // Only one is free: step vertically toward that side first, then the other
                        // way.
                        goTo.Add(current + (isUpLrValid ? Point.Up : Point.Down));
                        goTo.Add(current + (isUpLrValid ? Point.Down : Point.Up));
                    }
                    else if (current.Y != target.Y)
                    {
                        // Neither is free: only step toward the target's row, and only when not
                        // already on it.
                        goTo.Add(current + ud);
                    }
                }
                else
                {
                    // A gongbing unit within one row of the target keeps the horizontal step
                    // first, then adds a vertical one, chosen at random when on the same row.
                    // Farther away, it closes the row gap first.
                    if (GameMath.Abs(current.Y - target.Y) <= 1)
                    {
                        goTo.Add(current + lr);
                        if (current.Y == target.Y) 
                        {
                            goTo.Add(current + (GameMath.Percentage(0.5f) ? Point.Up : Point.Down));
                        } 
                        else 
                        {
                            goTo.Add(current + ud);
                        }
                    }
                    else
                    {
                        goTo.Add(current + ud);
                        goTo.Add(current + lr);
                    }
                }
            }
            // Move vertical
            else
            {
                // Same column: step vertically toward the target, then sideways to the preferred
                // side, then to the other side.
                goTo.Add(current + ud);
                goTo.Add(current + prefer);
                goTo.Add(current - prefer);
            }

            // Find the first point ready to move
            return goTo.Where(p => p != current && IsValidFightFieldLocation(unit, p)).FirstOrDefault();
        }

        public static FightUnit FindBestTarget(FightUnit current, bool excludeGeneral = false, int addRange = 0)
        {
            FightUnit target = null;
            FightArmy enemyArmy = current.FightArmy.Side == FightSide.Attacker ? FightLogic.CurrentFight.Defender : FightLogic.CurrentFight.Attacker;
            IEnumerable<FightUnit> units = from u in enemyArmy.Units where u.Status != FightUnitStatus.Dead && u.Status != FightUnitStatus.Flee select u;
            if (excludeGeneral) { units = units.Where(u => u.Type != FightUnitType.zhujiang); }
            // addRange is added on top of the unit's own attack range.
            int range = current.AttackRange + addRange;

            List<FightUnit> filteredList = new List<FightUnit>();

            // For each of the four directions along the row and column, only the nearest living,
            // non-fled enemy within range is kept, so enemies behind it in that direction are
            // ignored.
            FightUnit unit = (from u in units where u.Location.X == current.Location.X && u.Location.Y < current.Location.Y && (current.Location.Y - u.Location.Y <= range) select u).OrderByDescending(u => u.Location.Y).FirstOrDefault();
            if (unit != null) { filteredList.Add(unit); }
            unit = (from u in units where u.Location.X == current.Location.X && u.Location.Y > current.Location.Y && (u.Location.Y - current.Location.Y <= range) select u).OrderBy(u => u.Location.Y).FirstOrDefault();
            if (unit != null) { filteredList.Add(unit); }
            unit = (from u in units where u.Location.Y == current.Location.Y && u.Location.X < current.Location.X && (current.Location.X - u.Location.X <= range) select u).OrderByDescending(u => u.Location.X).FirstOrDefault();
            if (unit != null) { filteredList.Add(unit); }
            unit = (from u in units where u.Location.Y == current.Location.Y && u.Location.X > current.Location.X && (u.Location.X - current.Location.X <= range) select u).OrderBy(u => u.Location.X).FirstOrDefault();
            if (unit != null) { filteredList.Add(unit); }

            if (filteredList.Count > 0)
            {
                // Among the up to four candidates, the lowest FightUnitType value wins. OrderBy is
                // stable, so ties keep the order above, below, left, right. Returns null when
                // there is no candidate.
                target = filteredList.OrderBy(u => u.Type).FirstOrDefault();
            }

            return target;
        }

        public static FightUnit[] FindAttackingEnemies(FightUnit current)
        {
            FightArmy enemyArmy = current.FightArmy.Side == FightSide.Attacker ? FightLogic.CurrentFight.Defender : FightLogic.CurrentFight.Attacker;
            // Uses each enemy's own AttackRange, so this returns active enemies on the same row or
            // column that can reach current, not the ones current can reach.
            return (from u in enemyArmy.Units where u.Status != FightUnitStatus.Dead && u.Status != FightUnitStatus.Flee && (u.Location.X == current.Location.X || u.Location.Y == current.Location.Y) && Point.Range(u.Location, current.Location) <= u.AttackRange select u).ToArray();
        }
    }
}
