/*
 * Holds the state of one battle between an attacking corps from a source city and an optional
 * defending corps at a target city. The constructor links each corps back to this battle and
 * starts it at turn zero, in the Deployment stage, with no winner. It also charges the source city
 * for the attack. The remaining members work out the player and AI sides and corps from
 * PlayerSide, a day count from Turn, and army lists from both corps.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Data;

namespace Game.Logic
{
    public class Battle
    {
        private List<BattleCorps> _corps;
        public Battle(City sourceCity, City targetCity, BattleCorps attackCorps, BattleCorps defendCorps, BattleSide playerSide = BattleSide.None)
        {
            this.Turn = 0;

            this.SourceCity = sourceCity;
            this.SourceKingdom = this.SourceCity.GetKingdom();

            this.TargetCity = targetCity;
            this.TargetKingdom = this.TargetCity.GetKingdom();
            this.PlayerSide = playerSide;

            this.AttackCorps = attackCorps;
            attackCorps.Battle = this;

            this._corps = new List<BattleCorps>();
            this._corps.Add(attackCorps);

            // A battle may have no defending corps. In that case DefendCorps stays null, _corps
            // holds only the attacker, and AllArmies returns the attacker's armies alone.
            if (defendCorps != null)
            {
                defendCorps.Battle = this;
                this.DefendCorps = defendCorps;
                this._corps.Add(defendCorps);
            }
            
            this.WinSide = BattleSide.None;
            this.CurrentStage = BattleStage.Deployment;

            // The attacking corps' gold and food are taken from the source city as soon as the
            // battle is created. FinalizeBattle gives the corps' remaining amounts to a retreat
            // city when the defence wins.
            CityResource resourceCost = new CityResource()
            {
                Gold = attackCorps.Gold,
                Food = attackCorps.Food
            };

            CityLogic.RemoveResource(sourceCity, resourceCost);

            this.BattleField = GameData.GetBattleFieldByCity(targetCity);
        }

        public BattleStage CurrentStage { set; get; }
        public BattleField BattleField { get; private set; }

        //奇数回合对应攻击方 偶数回合对应防守方
        public int Turn { set; get; }

        public Kingdom SourceKingdom { get; private set; }
        public Kingdom TargetKingdom { get; private set; }
        public City SourceCity { get; private set; }
        public City TargetCity { get; private set; }
        public BattleSide WinSide { set; get; }


        public int Date
        {
            // Two turns make one day: Turn 0 gives Date 0, Turns 1 and 2 give Date 1, and Turns 3
            // and 4 give Date 2.
            get { return (this.Turn + 1) / 2; }
        }

        public BattleSide PlayerSide { get; private set; }
        public BattleSide AISide
        {
            // Any PlayerSide other than Attack, None included, makes Attack the AI side.
            get { return this.PlayerSide == BattleSide.Attack ? BattleSide.Defence : BattleSide.Attack; }
        }

        public BattleCorps PlayerCorps
        {
            get
            {
                // With PlayerSide None, PlayerCorps is DefendCorps and AICorps is AttackCorps.
                return this.PlayerSide == BattleSide.Attack ? this.AttackCorps : this.DefendCorps;
            }
        }
        public BattleCorps AICorps
        {
            get
            {
                return this.PlayerSide == BattleSide.Attack ? this.DefendCorps : this.AttackCorps;
            }
        }

	    public BattleCorps  AttackCorps{get;private set;}
        public BattleCorps  DefendCorps{get;private set;}

        public BattleArmy[] AllArmies
        {
            get
            {
                // Union drops armies that compare equal, so an army held by both corps appears
                // only once.
                return this.DefendCorps == null ? this.AttackCorps.AllArmies : 
                    this.AttackCorps.AllArmies.Union(this.DefendCorps.AllArmies).ToArray();
            }
        }

        public BattleArmy[] AllActiveArmies
        {
            get
            {
                return (from a in this.AllArmies 
                        where a.Status == ArmyStatus.Active
                        select a).ToArray();
            }
        }
        public BattleCorps GetCorpsBySide(BattleSide side)
        {
            // Any side other than Attack, None included, gives DefendCorps, which can be null.
            return side == BattleSide.Attack ? this.AttackCorps : this.DefendCorps;
        }
    }
}
