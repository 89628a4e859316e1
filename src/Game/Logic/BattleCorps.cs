/*
 * One side of a battle: it builds a BattleArmy for each given general and holds the side's food,
 * gold and action points, along with totals derived from its armies. Battle must be assigned after
 * construction, because IsAI and Flee read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Data;

namespace Game.Logic {
    /// <summary>
    /// 阵营:表示战斗双方某一方的阵营
    /// </summary>
    public class BattleCorps {
        List<BattleArmy> _battleArmies;

        public BattleCorps(BattleSide side, int food, int gold, General leader, General[] generals) {
            this.Side = side;
            this.Food = food;
            this.Gold = gold;
            this.ActionPoint = 0;
            _battleArmies = new List<BattleArmy>();
            foreach (var general in generals) {
                // The leader flag comes from general equality, so leader must be among the
                // generals for Leader to work.
                AddBattleArmy(new BattleArmy(this, general, general.Equals(leader)));
            }
        }

        public void AddBattleArmy(BattleArmy army) {
            _battleArmies.Add(army);
        }

        public void RemoveBattleArmy(BattleArmy army) {
            _battleArmies.Remove(army);
        }

        #region Property
        public Battle Battle { get; set; }

        public int Food { get; set; }

        public int Gold { get; set; }

        public BattleArmy Leader {
            get {
                // Throws InvalidOperationException if no army is flagged as leader; if several are
                // flagged, the first in list order wins.
                return _battleArmies.Where(a => a.IsLeader).First();
            }
        }

        public BattleArmy[] AllArmies {
            get {
                // Returns a fresh array on each call, so callers can iterate it while armies
                // change corps.
                return _battleArmies.ToArray();
            }
        }

        public BattleArmy[] ActiveArmies {
            get {
                return _battleArmies.Where(a => a.Status == ArmyStatus.Active).ToArray();
            }
        }

        public int ActionPoint { get; set; }

        public BattleSide Side { get; private set; }

        public bool IsAI {
            get {
                return Side == Battle.AISide;
                
            }
        }

        public int TotalArmy {
            get {
                // Counts every army whatever its status, whereas LeftForce below counts only
                // active ones.
                return AllArmies.Sum(g => g.General.Army);
            }
        }

        public int LeftForce {
            get {
                return ActiveArmies.Sum(g => g.General.ForceScore);
            }
        }

        public General[] Generals {
            get {
                return _battleArmies.Select(a => a.General).ToArray();
            }
        }
        #endregion

        #region Method
        public void Flee(City city = null) {
            foreach (var army in _battleArmies) {
                if (army.Status == ArmyStatus.Active) {
                    army.Flee(city);
                }
            }
            // Fleeing concedes: the other side is recorded as winner and the battle moves to its
            // Finalize stage. A null city is passed to each army as it is.
            Battle.WinSide = Side == BattleSide.Attack ? BattleSide.Defence : BattleSide.Attack;
            Battle.CurrentStage = BattleStage.Finalize;
        }

        /// <summary>
        /// Unlike Flee, this only changes statuses and sets no winner or stage.
        /// </summary>
        public void Dismiss() {
            foreach (var army in _battleArmies) {
                if (army.Status == ArmyStatus.Active) {
                    army.Dismiss();
                }
            }
        }
        #endregion
    }
}
