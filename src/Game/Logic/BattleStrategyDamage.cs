/*
 * Records the effect of one strategy on one receiving army: army, stamina and food reductions, the
 * caster's own army loss, betrayal and stopped turns. Positive army, stamina and food reductions
 * are scaled by the caster general's Army divided by 1000. That rate is fixed when the object is
 * built.
 */
using Game.Data;

namespace Game.Logic
{
    class BattleStrategyDamage
    {
        private float damageRate;
        public BattleStrategyDamage(BattleArmy caster, BattleArmy receiver, bool main)
        {
            this.Caster = caster;
            this.Reciever = receiver;
            this.IsMainTarget = main;
            // Example: a caster general with Army 500 gives a rate of 0.5, so an ArmyReduce set to
            // 200 reads back as 100.
            this.damageRate = caster.General.Army / 1000f;

            // Every reduction starts at -1. The getters return zero and negative values unscaled,
            // so -1 reads back as -1.
            this.SelfArmyReduce = -1;
            this.ArmyReduce = -1;
            this.StaminaReduce = -1;
            this.FoodReduce = -1;
            this.Betray = false;
            this.StopTurn = 0;
        }

        public BattleArmy Reciever { get; private set; }
        public BattleArmy Caster { get; private set; }
        /// <summary>
        /// Unlike the three reductions below, SelfArmyReduce is stored and read without scaling.
        /// </summary>
        public int SelfArmyReduce { get; set; }
        private int _armyReduce;
        private int _staminaReduce;
        private int _foodReduce;

        public int ArmyReduce
        {
            get
            {
                // Only positive values are multiplied by the rate and passed through GameMath.Int;
                // the same rule holds for stamina and food.
                return this._armyReduce > 0 ? GameMath.Int(this._armyReduce * this.damageRate) : this._armyReduce;
            }

            set
            {
                this._armyReduce = value;
            }
        }

        public int StaminaReduce
        {
            get
            {
                return this._staminaReduce > 0 ? GameMath.Int(this._staminaReduce * this.damageRate) : this._staminaReduce;
            }

            set
            {
                this._staminaReduce = value;
            }
        }

        public int FoodReduce
        {
            get
            {
                return this._foodReduce > 0 ? GameMath.Int(this._foodReduce * this.damageRate) : this._foodReduce;
            }

            set
            {
                this._foodReduce = value;
            }
        }


        public bool Betray { get; set; }

        public int StopTurn { get; set; }


        public bool IsMainTarget { get; private set; }

    }
}
