/*
 * Central tuning values, all public compile-time constants grouped by name prefix: AI, CITY,
 * GENERAL, BATTLE, FIGHT and KINGDOM settings. Because they are const, each value is copied into
 * the code that uses it when that code is compiled, so code in another assembly sees a change only
 * after it is rebuilt. Nothing here reads, combines or checks them.
 */
namespace Game {
    public class GameParams {
        public const float AI_KINGDOM_WAIT_TIME = 0.6f;

        public const int AI_CITY_RESOURCE_HIGHT_LEVEL = 2000;
        /// <summary>
        /// Three ascending resource baselines: 100, 200 and 500.
        /// </summary>
        public const int AI_CITY_RESOURCE_BASELINE_LOW = 100;
        public const int AI_CITY_RESOURCE_BASELINE = 200;
        public const int AI_CITY_RESOURCE_BASELINE_HIGH = 500;
        public const int AI_CITY_GENERAL_REWARD_LOW = 10;
        public const int AI_CITY_GENERAL_REWARD_HIGH = 100;
        public const float AI_CITY_DEFENCE_ENDURE = 0.8f;
        public const float AI_CITY_DEFENCE_ADDRATE = 1.3f;
        public const float AI_CITY_ATTACK_ENDURE = 0.8f;
        public const float AI_PLAYERCITY_ATTACK_ENDURE = 0.8f;
        public const int AI_CITY_ARRACK_MIN_ARMY = 500;
        public const int AI_CITY_DEVELOPMENT_LEVEL = 200;
        /// <summary>
        /// This float division is folded at compile time to about 0.667; written as 2 / 3 it would
        /// be integer division and become 0.
        /// </summary>
        public const float AI_BATTLE_FOOD_ENDURE = 2.0f / 3.0f;
        public const int AI_BATTLE_MIN_GOLD = 200;
        public const int AI_BATTLE_MAX_GOLD = 2000;
        public const float AI_BATTLE_INTERNAL = 0.333f;
        /// <summary>
        /// High and low settings of 50 and 30 for the same kind of value.
        /// </summary>
        public const int AI_BATTLE_STRATEGY_SUCCESS_RATE_HIGH = 50;
        public const int AI_BATTLE_STRATEGY_SUCCESS_RATE_LOW = 30;

        public const float AI_KINGDOM_ATTACKOTHERCITY_DESIRE = 0.5f;
        public const float AI_KINGDOM_ATTACKPLAYERCITY_DESIRE = 0.4f;
        public const float AI_KINGDOM_ATTACKEMPTYCITY_DESIRE = 0.6f;
        public const int AI_BATTLE_MIN_ATTACK_RANGE = 6;
        public const int AI_BATTLE_DEFENCE_CHECK_RANGE = 16;
        public const int AI_BATTLE_ATTACK_CHECK_RANGE = 10;
        public const int AI_BATTLE_FIREARROW_MIN_FOOD = 500;
        public const int AI_GENERAL_PROPERTY_BIG_GAP = 20;
        public const int AI_BATTLE_MAX_GENERAL = 12;
        public const int AI_BATTLE_ADD_ACTIONPOINT = 10;

        public const float CITY_GOLD_GAIN_RATE = 0.375f;
        public const float CITY_FOOD_GAIN_RATE = 0.5f;
        public const float CITY_DISASTER_RATE = 0.006f;
        public const float CITY_RIOT_LOSSRATE = 0.1f;
        public const float CITY_EXTRA_LOSSRATE = 0.1f;

        public const int GENERAL_UNIT_AMOUNT = 100;
        /// <summary>
        /// Ten times GENERAL_UNIT_AMOUNT.
        /// </summary>
        public const int GENERAL_MAX_ARMY = 1000;
        public const int GENERAL_DANGER_LOYAL = 90;
        public const int GENERAL_BETRAY_LOYAL = 30;
        /// <summary>
        /// Two property caps, 150 and 100; the code that reads them decides which one applies.
        /// </summary>
        public const int GENERAL_MAX_PROPERTY_HIGH = 150;
        public const int GENERAL_MAX_PROPERTY_LOW = 100;
        public const int GENERAL_MAX_EXPERIENCE = 99900;
        public const int GENERAL_MAX_LEVEL = 12;
        public const int GENERAL_CANSTUDY_INTELLIGENCE = 70;
        public const int GENERAL_CANREWARD_LOYAL = 100;
        public const int GENERAL_CANIMPROVE_MORALITY = 80;
        public const int GENERAL_AWARD_MAX_GOLD = 1000;
        public const int GENERAL_AWARD_MAX_TREASURE = 10;

        /// <summary>
        /// City caps: development up to 999, rule and anti-disaster up to 99.
        /// </summary>
        public const int CITY_MAX_DEVELOPMENT = 999;
        public const int CITY_MAX_RULE = 99;
        public const int CITY_MAX_ANTIDISASTER = 99;


        public const int CITY_MAX_RESOURCE = 9999;
        /// <summary>
        /// Larger than GameMath.Clamp's default ceiling of 99999, so a Clamp that is meant to stop
        /// here must pass this value as max explicitly.
        /// </summary>
        public const int CITY_MAX_POPULATION = 999900;
        public const float CITY_ARMY_FORCE_RATE = 0.005f;

        public const int BATTLE_MAX_GENERAL = 10;
        public const int BATTLE_MAX_DAY = 30;

        /// <summary>
        /// Typed float although written as 2, so expressions that use it are computed in floating
        /// point.
        /// </summary>
        public const float BATTLE_STRATEGY_SUCCESS_INTELLIGENCE_FIX = 2;
        /// <summary>
        /// Together with BATTLE_STRATEGY_MIN_SUCCESS it spans 5 to 95.
        /// </summary>
        public const int BATTLE_STRATEGY_MAX_SUCCESS = 95;
        public const int BATTLE_STRATEGY_MIN_SUCCESS = 5;
        /// <summary>
        /// Together with the maximum below, this gives a span of 6 to 8.
        /// </summary>
        public const int BATTLE_STRATEGY_MIN_RANGE = 6;
        public const int BATTLE_STRATEGY_MAX_RANGE = 8;

        public const float BATTLE_MAP_MOVE_SPEED = 400f;
        public const float BATTLE_MAP_MOVE_INTERVAL = 0.1f;

        public const int BATTLE_ATTACK_COST = 2;

        /// <summary>
        /// The AI gap time is a fifth of the player's.
        /// </summary>
        public const float FIGHT_UNIT_GAP_TIME_PLAYER = 0.5f;
        public const float FIGHT_UNIT_GAP_TIME_AI = 0.1f;
        public const float FIGHT_UNIT_MOVE_SPEED = 120;
        public const float FIGHT_UNIT_FIRE_TIME = 1;

        public const int FIGHT_MAX_UNIT = 10;
        /// <summary>
        /// The fight field is 16 by 10 cells, unlike the 32 by 20 battle map (BattleField.WIDTH and
        /// HEIGHT).
        /// </summary>
        public const int FIGHT_FIELD_WIDTH = 16;
        public const int FIGHT_FIELD_HEIGHT = 10;

        public const int FIGHT_CAVERY_ACTION_COUNT = 2;
        public const int FIGHT_ARCHER_RANGE = 4;
        public const int FIGHT_ARCHER_LONGBOW_RANGE = 2;

        public const int FIGHT_FLEE_STAMINA = 10;
        public const int FIGHT_FLEE_TURNS = 6;

        public const int FIGHT_STRATEGY_TURNS_HIGH = 5;
        public const int FIGHT_STRATEGY_TURNS_LOW = 3;

        public const int FIGHT_BOMB_INTERLLIGENCE = 93;

        public const int FIGHT_ARROW_GOLD = 1;

        public const float FIGHT_STOP_POSSIBILITY = 0.7f;

        public const int KINGDOM_MAX_NUMBER = 20;

        /// <summary>
        /// Declared short, unlike the other integer constants here.
        /// </summary>
        public const short KINGDOM_PLAYER_AMBITIOUS = 70;
    }
}
