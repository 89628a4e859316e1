/*
 * A plain settable record that groups a battle strategy with its caster, a map point, a damage
 * value, two turn counters and a stop flag.
 */
using Game.Data;

namespace Game.Logic
{
    public class BattleDelayStrategy
    {
        public BattleDelayStrategy()
        {
        }

        public string Id { get; set; }
        public Point Location { get; set; }
        public BattleArmy Caster { get; set; }
        public int Damage { get; set; }
        public int Turn { get; set; }
        public int AffectTurn { get; set; }
        public bool Stop { get; set; }
        public BattleStrategy Strategy { get; set; }
    }
}
