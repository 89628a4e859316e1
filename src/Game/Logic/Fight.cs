/*
 * Holds the state of one fight between two battle armies. It wraps each side in a FightArmy and
 * records which side the player controls, based on the attacker's corps IsAI flag. It takes the
 * terrain from the defender's location on the current battle field and loads the matching field
 * layout.
 */
using Game.Core;
using Game.Data;

namespace Game.Logic
{
    public class Fight
    {
        public Fight(BattleArmy attacker, BattleArmy defender)
        {
            Attacker = new FightArmy(this, attacker, FightSide.Attacker);
            Defender = new FightArmy(this, defender, FightSide.Defender);
            // PlayerSide and AiSide are always opposite: an AI attacker means the player defends,
            // and in every other case the player attacks.
            PlayerSide = attacker.Corps.IsAI ? FightSide.Defender : FightSide.Attacker;
            AiSide = attacker.Corps.IsAI ? FightSide.Attacker : FightSide.Defender;
            Terrain = BattleFieldLogic.GetTerrainByPoint(BattleLogic.CurrentBattle.BattleField, defender.Location);
            Field = GameData.GetFightFieldByTerrain(Terrain);
            Status = FightStatus.Prepare;
            Turn = 0;
        }

        public FightSide PlayerSide { get; private set; }

        public FightSide AiSide { get; private set; }

        public FightArmy Attacker { get; private set; }

        public FightArmy Defender { get; private set; }

        public TerrainType Terrain { get; private set; }

        public FightField Field { get; private set; }

        public FightStatus Status { get; set; }

        public float Time { get; set; }

        public int Turn { get; set; }

        public FightArmy PlayerArmy 
        {
            // Resolves the player's army from PlayerSide alone; AIArmy returns the other
            // FightArmy.
            get { return PlayerSide == FightSide.Attacker ? Attacker : Defender; }
        }

        public FightArmy AIArmy
        {
            get { return PlayerSide == FightSide.Attacker ? Defender : Attacker; }
        }

        public bool InCastle { get { return Terrain == TerrainType.Castle; } }
    }
}
