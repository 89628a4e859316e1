/*
 * Represents one general's unit on the battle map. It ties the general to the BattleCorps whose
 * list holds it. It also carries the map location, a status that Flee, Dismiss, Die and Capture
 * set, and the AI orders and targets for that unit. Equality depends on the general alone, and
 * List.Remove in BattleCorps and the duplicate checks in BattleFieldLogic rely on this.
 */
using System;
using Game.Data;

namespace Game.Logic {
    public class BattleArmy:IEquatable<BattleArmy> {
        public BattleArmy(BattleCorps corps, General general, bool isLeader) {
            this.Corps = corps;
            this.General = general;
            this.Status = ArmyStatus.Active;
            this.FleeCity = null;
            this.IsLeader = isLeader;
            this.Selected = false;
            this.Marked = false;
            // Snapshot of general.Army at creation; nothing here updates it afterwards.
            this.OriginalArmy = general.Army;
            // The leader starts with a Forward order and every other army with Defence.
            this.AICommand = isLeader ? BattleAICommand.Forward : BattleAICommand.Defence;
        }

        #region Properties
        public BattleCorps Corps { get; private set; }

        public ArmyStatus Status { get; set; }

        public General General { get; private set; }

        public City FleeCity { get; private set; }

        public bool IsLeader { get; private set; }

        public Point Location { get; set; }

        public bool Selected { get; set; }

        public bool Marked { get; set; }

        public BattleAICommand AICommand { get; set; }

        public BattleAIStatus AIStatus { get; set; }

        public BattleStrategy AIStrategy { get; set; }

        public BattleDelayStrategy DelayStrategy { get; set; }

        public BattleArmy TargetArmy { get; set; }

        public PathSpot Destination { get; set; }

        public int OriginalArmy { get; set; }
        #endregion

        #region Methods
        public void Flee(City city) {
            this.FleeCity = city;
            this.Status = ArmyStatus.Flee;
        }

        public void Dismiss() {
            this.Status = ArmyStatus.Dismiss;
        }

        public void Die() {
            this.Status = ArmyStatus.Dead;
        }

        public void Capture() {
            this.Status = ArmyStatus.Captured;
        }

        /// <summary>
        /// The army leaves the old corps' list before it joins the new one, and Corps is repointed
        /// only after both, so removal searches the old list.
        /// </summary>
        public void ChangeCorps(BattleCorps corps) {
            Corps.RemoveBattleArmy(this);
            corps.AddBattleArmy(this);
            Corps = corps;
        }
        #endregion
        
        #region Equals
        public bool Equals(BattleArmy other) {
            return this.General.Equals(other.General);
        }

        #endregion

    }
}
