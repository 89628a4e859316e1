/*
 * Gathers the game's number rules as static helpers, several of them extension methods on Kingdom,
 * General and BattleStrategy, grouped into AI, siege battle, city, duel, monthly event, field
 * fight, general and kingdom rules. Each method reads the game objects it is given, GameParams
 * constants and GameData lookups, then returns a number, a chance roll or a choice. Only
 * Battle_CityRuin, General_DeepStudy, General_AddMorality, General_GetExperience and
 * Fight_FleeDamage write back into their arguments. Randomness comes from GameMath, so repeated
 * calls with the same inputs can differ. Several rules build on one another: City_AntiDisaster and
 * City_AddPopuliation reuse City_Develop, the food rules reuse Battle_DailyArmyFood, and the duel
 * and field damage rules share the weapon and armour helpers.
 */
using System;
using System.Linq;

using Game.Data;
using Game.Logic;

namespace Game.Core {
    /// <summary>
    /// 核心公式：内政、事件、战役、野战、单挑、武将与王国的数值规则。
    /// Callers clamp and check their own values (city setters, loyalty caps, gold checks), so the
    /// rules here only work out the numbers.
    /// </summary>
    public static class CoreMethod {
        #region AI

        /// <summary>
        /// AI 行动判定：概率按野心缩放，野心 50 为原值，每高 10 点多一成
        /// </summary>
        public static bool AI_Kingdom_Posible(this Kingdom kingdom, float possibility) {
            // The factor is 0.5 plus ambition/100, so ambition 50 keeps the chance as given, and
            // ambition 70 with possibility 0.4 gives 0.4 x 1.2 = 0.48; the scaled value is not
            // clamped before the roll.
            return GameMath.Percentage(possibility * (0.5f + kingdom.Ambitious / 100f));
        }

        /// <summary>
        /// AI 战力加成：游戏难度每级 +10%，王国难度（1 友好 .. 4 疯狂）每级 ±5%，玩家王国不加成
        /// </summary>
        public static float AI_Kingdom_AdjustRate(this Kingdom kingdom, int rate) {
            // The player's kingdom and a null kingdom get the rate back unchanged, only widened to
            // float.
            if (!_isAIKingdom(kingdom)) { return rate; }
            // Example: game difficulty 3 and kingdom difficulty 4 give 0.2 + 0.1 = 0.3, so a rate
            // of 100 becomes 130 if the upper clamp allows it; difficulty 1 with kingdom
            // difficulty 1 gives -0.05.
            float bonus = (_gameDifficulty() - 1) * 0.1f + (_kingdomDifficulty(kingdom) - 2) * 0.05f;
            // The multiplier is held between 0.5 and AI_CITY_DEFENCE_ADDRATE, so a large bonus
            // stops at that cap.
            return rate * GameMath.Clamp(1 + bonus, 0.5f, GameParams.AI_CITY_DEFENCE_ADDRATE);
        }

        /// <summary>
        /// AI 需求折减：难度越高，AI 出兵所需的余力、粮食越少
        /// </summary>
        public static float AI_Kingdom_ReduceRate(this Kingdom kingdom, int rate) {
            if (!_isAIKingdom(kingdom)) { return rate; }
            // Half the steps of AI_Kingdom_AdjustRate: game difficulty 3 and kingdom difficulty 4
            // give 0.1 + 0.05 = 0.15, so a need of 100 falls to 85; easy settings make the
            // reduction negative and raise the need instead.
            float reduce = (_gameDifficulty() - 1) * 0.05f + (_kingdomDifficulty(kingdom) - 2) * 0.025f;
            return rate * GameMath.Clamp(1 - reduce, 0.5f, 1.5f);
        }

        /// <summary>
        /// With no game play loaded, every non-null kingdom counts as AI.
        /// </summary>
        static bool _isAIKingdom(Kingdom kingdom) {
            GamePlay play = GameData.GetGamePlay();
            return kingdom != null && (play == null || kingdom != play.PlayerKingdom);
        }

        /// <summary>
        /// Falls back to NORMAL when no game play exists, so the AI rates still work outside a
        /// running game.
        /// </summary>
        static int _gameDifficulty() {
            GamePlay play = GameData.GetGamePlay();
            return play == null ? (int)GameDifficulty.NORMAL : play.GetDifficulty;
        }

        /// <summary>
        /// Treating random realms as 2 makes the kingdom term in both the bonus and the reduction
        /// zero.
        /// </summary>
        static int _kingdomDifficulty(Kingdom kingdom) {
            // Difficulty 0 marks a random realm; it counts as the middle setting.
            return kingdom.IsRandom ? 2 : kingdom.Difficulty;
        }

        #endregion

        #region Battle

        /// <summary>
        /// 新回合行动力：剩余行动力加上按兵力补充的点数（每 500 兵 1 点，基础 10），最多 30
        /// </summary>
        public static int Battle_ActionPoint(int actionPoint, int totalArmy) {
            // Integer division drops the remainder: 1200 soldiers add 2, so 5 left + 10 + 2 = 17;
            // anything above 30 is lost to the clamp.
            return GameMath.Clamp(actionPoint + 10 + totalArmy / 500, 0, 30);
        }

        /// <summary>
        /// 战后城池受损：战斗每持续一天，农业、商业、人口与治安各损 1%
        /// </summary>
        public static void Battle_CityRuin(Battle battle) {
            City city = battle.TargetCity;
            // The day count is clamped to 0..BATTLE_MAX_DAY, so an overlong battle costs no more
            // than the cap; 12 days give a rate of 0.12.
            float rate = GameMath.Clamp(battle.Date, 0, GameParams.BATTLE_MAX_DAY) / 100f;
            // Each loss is truncated toward zero, so a small value such as a farm of 5 after 12
            // days loses nothing.
            city.Farm -= (int)(city.Farm * rate);
            city.Commerce -= (int)(city.Commerce * rate);
            // Population is worked in hundreds so it stays a multiple of 100: 45,000 people after
            // 12 days lose (int)(450 x 0.12) x 100 = 5,400.
            city.Population -= (int)(city.Population / 100 * rate) * 100;
            city.Rule -= (int)(city.Rule * rate);
        }

        /// <summary>
        /// 每日军粮：每 100 兵（不足 100 按 100 计）每天 1 粮
        /// </summary>
        public static int Battle_DailyArmyFood(int army) {
            // Ceiling division: if GENERAL_UNIT_AMOUNT is 100, 150 soldiers need (150 + 99) / 100
            // = 2 food a day and 0 soldiers need 0.
            return (GameMath.Clamp(army) + GameParams.GENERAL_UNIT_AMOUNT - 1) / GameParams.GENERAL_UNIT_AMOUNT;
        }

        /// <summary>
        /// 一个月（即一场战役最长天数）的军粮
        /// </summary>
        public static int Battle_MonthlyArmyFood(int army) {
            return Battle_DailyArmyFood(army) * GameParams.BATTLE_MAX_DAY;
        }

        /// <summary>
        /// 撤退城池：优先相邻的本国最强城池，其次相邻的空城；都没有则为 null（就地解散）
        /// </summary>
        public static City Battle_GetBestRetreatCity(City city) {
            City[] connected = city.GetConnectedCities().Where(c => c != null && c != city).ToArray();
            // A city with KingdomId 0 has no realm, so it never counts neighbours as its own even
            // when they also have id 0; ties keep the first in neighbour order.
            City own = connected.Where(c => city.KingdomId != 0 && c.KingdomId == city.KingdomId)
                .OrderByDescending(c => c.ForceScore).FirstOrDefault();
            if (own != null) { return own; }
            // Neighbours held by another realm are never chosen; an empty candidate list yields
            // null.
            return connected.Where(c => c.KingdomId == 0).OrderByDescending(c => c.DevelopmentScore).FirstOrDefault();
        }

        /// <summary>
        /// 武将会用的计策：计策越强所需智力越高（火计 20 起，每级 +5，奇门遁甲 95），每级等级折 2 点智力
        /// </summary>
        public static BattleStrategy[] Battle_GetStrategiesByGeneral(General general) {
            // Intelligence 70 at level 3 gives 76, enough for every strategy whose value s meets
            // 15 + 5s <= 76, that is s <= 12.
            int wisdom = general.Intelligence + general.Level * 2;
            // Strategies come back in enum order, and None is excluded whatever its value.
            return Enum.GetValues(typeof(BattleStrategy)).Cast<BattleStrategy>()
                .Where(s => s != BattleStrategy.None && wisdom >= 15 + (int)s * 5).ToArray();
        }

        /// <summary>
        /// 计策施放距离：智力 75 起每 15 点加 1，在 6 到 8 之间
        /// </summary>
        public static int Battle_GetStrategyCastRange(this General general) {
            // Intelligence 90 gives the minimum plus 30/15 = 2; anything below 75 yields a term of
            // 0 or less and lands on the minimum.
            return GameMath.Clamp(GameParams.BATTLE_STRATEGY_MIN_RANGE + (general.Intelligence - 60) / 15,
                GameParams.BATTLE_STRATEGY_MIN_RANGE, GameParams.BATTLE_STRATEGY_MAX_RANGE);
        }

        /// <summary>
        /// 计策消耗行动力：火计 4 点，越强的计策越贵，奇门遁甲 12 点
        /// </summary>
        public static int Battle_GetStrategyCost(this BattleStrategy strategy) {
            // Integer division pairs adjacent values: strategies 2 and 3 both cost 5.
            return 4 + (int)strategy / 2;
        }

        /// <summary>
        /// 移动一格的行动力：平地 2；山、林、河对不适应的兵种更贵（山军走山、水军走河、平军走林都只要 2）
        /// </summary>
        public static int Battle_MoveActionPoint(ArmyType armyType, TerrainType terrain) {
            switch (terrain) {
                case TerrainType.Forest:
                    return armyType == ArmyType.Navy ? 4 : (armyType == ArmyType.Mountain ? 3 : 2);
                case TerrainType.Mounain:
                    return armyType == ArmyType.Mountain ? 2 : (armyType == ArmyType.Plain ? 4 : 6);
                case TerrainType.River:
                    return armyType == ArmyType.Navy ? 2 : 5;
                default:
                    return armyType == ArmyType.Navy ? 3 : 2;
            }
        }

        /// <summary>
        /// 缺粮：余粮撑不到战役结束
        /// </summary>
        public static bool Battle_ShortOfFood(BattleCorps corps) {
            // A corps outside any battle counts as day 0 and must cover the full length.
            int date = corps.Battle == null ? 0 : corps.Battle.Date;
            // At least one day is always left, so a corps on or past the last day still needs one
            // day of food.
            int leftDays = GameMath.Clamp(GameParams.BATTLE_MAX_DAY - date, 1, GameParams.BATTLE_MAX_DAY);
            // Strict comparison: food exactly equal to the need is enough.
            return corps.Food < Battle_DailyArmyFood(corps.TotalArmy) * leftDays;
        }

        /// <summary>
        /// 计策成功率（百分比）：基础 50，智力差每点 2%，等级差每级 1%，越强的计策越难；
        /// 笼络还看对方忠诚。限定在 5% 到 95%
        /// </summary>
        public static int Battle_StrategySuccessRate(BattleArmy caster, BattleArmy target, BattleStrategy strategy) {
            General c = caster.General;
            General t = target.General;
            // The strategy's enum value is subtracted as percentage points, so later entries are
            // harder; each level of difference counts 1 point.
            float rate = 50 + (c.Intelligence - t.Intelligence) * GameParams.BATTLE_STRATEGY_SUCCESS_INTELLIGENCE_FIX
                + (c.Level - t.Level) - (int)strategy;
            if (strategy == BattleStrategy.Befriend) {
                // Loyalty above 50 lowers the chance by half the excess; a target with loyalty 30
                // makes befriending 10 points easier.
                rate -= (t.Loyal - 50) / 2f;
            }
            // The value is rounded through GameMath.Int before the success bounds apply.
            return GameMath.Clamp(GameMath.Int(rate), GameParams.BATTLE_STRATEGY_MIN_SUCCESS, GameParams.BATTLE_STRATEGY_MAX_SUCCESS);
        }

        #endregion

        #region City

        /// <summary>
        /// 开发费用：26 金起，政治每 10 点加 1 金（政治越高花得越多、成效也越大）
        /// </summary>
        public static int City_DevelopmentFee(General operater) {
            // Morality 75 gives 26 + 7 = 33 gold; a null operator pays the base 26.
            return 26 + (operater == null ? 0 : operater.Morality / 10);
        }

        /// <summary>
        /// 农业/商业开发值：费用 x (政治 + 0~20) / 100，至少 1
        /// </summary>
        public static int City_Develop(General operater, int fee) {
            int morality = operater == null ? 0 : operater.Morality;
            // Example: fee 33, morality 75 and a roll of 10 give 33 x 85 / 100 = 28; a null
            // operator still develops from the roll alone.
            return GameMath.Max(1, fee * (morality + GameMath.Rand(0, 20)) / 100);
        }

        /// <summary>
        /// 防灾开发值：开发值的四分之一（防灾上限只有 99），至少 1
        /// </summary>
        public static int City_AntiDisaster(General operater, int fee) {
            // Calls City_Develop itself, so it draws its own roll; a develop value of 28 gives 7.
            return GameMath.Max(1, City_Develop(operater, fee) / 4);
        }

        /// <summary>
        /// 人口增长：开发值 x 30 人，按整百计，至少 100 人
        /// </summary>
        public static int City_AddPopuliation(General operater, int fee) {
            // Rounds down to hundreds: a develop value of 28 gives 840, then /100 x 100 = 800
            // people.
            return GameMath.Max(100, City_Develop(operater, fee) * 30 / 100 * 100);
        }

        /// <summary>
        /// 赈济提升的治安：折算的金（粮按半价）x (政治 + 50) / 3000，100 金约 4 点
        /// </summary>
        public static int City_AddRule(General administrator, CityResource resource) {
            // A null administrator counts as morality 50.
            int morality = administrator == null ? 50 : administrator.Morality;
            int value = GameMath.Clamp(resource.Gold) + GameMath.Clamp(resource.Food) / 2;
            // Example: 100 gold with morality 70 gives 100 x 120 / 3000 = 4; 50 gold with morality
            // 10 gives 1, and smaller relief can give 0.
            return value * (morality + 50) / 3000;
        }

        /// <summary>
        /// 金钱可募兵数：一金五兵，按整百计
        /// </summary>
        public static int City_RecruitArmy(int gold) {
            // Rounds down to whole units: 130 gold gives 650 soldiers, which becomes 600 with a
            // unit of 100.
            return GameMath.Clamp(gold) * 5 / GameParams.GENERAL_UNIT_AMOUNT * GameParams.GENERAL_UNIT_AMOUNT;
        }

        /// <summary>
        /// 募兵费用：一金五兵
        /// </summary>
        public static int City_RecruitFee(int army) {
            // Truncates, so 604 soldiers cost 120 gold.
            return army / 5;
        }

        /// <summary>
        /// 搜索：以政治 + 智力为才能，先看能否寻到在野武将（才能/400），否则可能得到金、粮或宝物
        /// （才能/600），都没有则为 Resource.Empty
        /// </summary>
        public static Resource City_Search(City city, General searcher) {
            // Without a searcher nothing is found and no roll is made.
            if (searcher == null) { return Resource.Empty; }
            int talent = searcher.Morality + searcher.Intelligence;

            General[] candidates = GetCitySearchGeneral(city);
            // The general roll comes first and a found general ends the search, so a resource is
            // possible only when there is no candidate or that roll fails.
            if (candidates.Length > 0 && GameMath.Rate(talent, 400)) {
                General found = GameMath.RandomItem(candidates);
                // The fee depends on the searcher and only on whether the found general is
                // IsSuper.
                return new GeneralResource { General = found, RecruitmentFee = _recruitmentFee(found, searcher) };
            }

            if (GameMath.Rate(talent, 600)) {
                // The switch reads the result as the index of the chosen weight: gold and food
                // each about 45 in a hundred, treasure about 10.
                switch (GameMath.Possibility(45, 45, 10)) {
                    case 0:
                        // The upper bound grows with morality: morality 80 allows 20 to 130 gold.
                        return new CityResource { Gold = GameMath.Rand(20, 50 + searcher.Morality) };
                    case 1:
                        // Morality counts double for food: morality 80 allows 50 to 260.
                        return new CityResource { Food = GameMath.Rand(50, 100 + searcher.Morality * 2) };
                    default:
                        return new CityResource { Treasure = GameMath.Rand(1, 2) };
                }
            }
            return Resource.Empty;
        }

        /// <summary>
        /// 名将（武力或智力 90 以上）出仕要金：(150 - 搜索者政治) x 5，按十计；其他人不要钱
        /// </summary>
        static int _recruitmentFee(General found, General searcher) {
            if (!found.IsSuper) { return 0; }
            // Morality 83 gives 67 x 5 = 335, then /10 x 10 = 330.
            return GameMath.Clamp(150 - searcher.Morality) * 5 / 10 * 10;
        }

        /// <summary>
        /// 城中可被搜到的武将：在野（NotEmployed）或已下野（Dismissed）的武将；
        /// 在野者还要符合出场方式：加盟(+)只投指定王国，说服(@)须由关联武将所在的王国来寻
        /// </summary>
        public static General[] GetCitySearchGeneral(City city) {
            // A city with no realm gives a null kingdom, and then only dismissed generals and
            // NotEmployed ones with a default start method qualify.
            Kingdom kingdom = city.GetKingdom();
            return GameData.GetAllGenerals()
                .Where(g => g.CityId == city.Id && (g.Status == GeneralStatus.Dismissed || (g.Status == GeneralStatus.NotEmployed && _willJoin(g, kingdom))))
                .ToArray();
        }

        static bool _willJoin(General general, Kingdom kingdom) {
            // Join and Persuade generals stay hidden from every realm but the one their condition
            // names; every other start method lets any realm find them.
            switch (general.StartMothod) {
                case GeneralStartMethod.Join:
                    return kingdom != null && kingdom.Id == general.StartRelatedId;
                case GeneralStartMethod.Persuade:
                    General related = GameData.GetGeneralById(general.StartRelatedId);
                    // The related general must be employed and in this very realm; a missing
                    // related id blocks persuasion.
                    return kingdom != null && related != null && related.Status == GeneralStatus.Employed && related.GetKingdom() == kingdom;
                default:
                    return true;
            }
        }

        #endregion

        #region Duel

        /// <summary>
        /// 单挑每回合的行动值：武力/10 + 体力/25 + 1~6，武器每 2 点重量慢 1，至少 1
        /// </summary>
        public static int Duel_GetActionPoint(FightArmy army) {
            General general = army.BattleArmy.General;
            Equipment weapon = general.GetWeapon();
            int weight = weapon == null ? 0 : weapon.Weight;
            // Example: force 90, stamina 80, roll 4 and weapon weight 5 give 9 + 3 + 4 - 2 = 14;
            // even a very heavy weapon cannot push it below 1.
            return GameMath.Max(1, general.Force / 10 + army.Leader.Amount / 25 + GameMath.Rand(1, 6) - weight / 2);
        }

        /// <summary>
        /// 对方是否应战：武力越胜过挑战者越肯应战，10% 到 90%
        /// </summary>
        public static bool Duel_JudgeSuccess(FightArmy army, FightArmy target) {
            // A target 20 force stronger accepts 0.5 + 0.4 = 0.9 of the time; one 20 weaker, 0.1.
            int forceDif = target.BattleArmy.General.Force - army.BattleArmy.General.Force;
            return GameMath.Percentage(GameMath.Clamp(0.5f + forceDif / 50f, 0.1f, 0.9f));
        }

        /// <summary>
        /// 诱敌：ratio 为成功率（智力差/100 加上对方已损体力的一半）；成功时对方逃走，
        /// 体力不足三分之一则被擒；失败为 Idle
        /// </summary>
        public static FightUnitStatus Duel_Induce(FightArmy army, FightArmy target, out float ratio) {
            General self = army.BattleArmy.General;
            General opponent = target.BattleArmy.General;
            // Fraction of full stamina already lost; Max(1, ...) keeps a zero stamina from
            // dividing by zero.
            float lost = 1 - (float)target.Leader.Amount / GameMath.Max(1, opponent.Stamina);
            // Example: intelligence 80 against 60, target at 40 of 100 stamina: 0.2 + 0.3 = 0.5.
            ratio = GameMath.Clamp((self.Intelligence - opponent.Intelligence) / 100f + lost / 2, 0f, 1f);
            // The ratio <= 0 test makes a zero ratio fail whatever the roll returns.
            if (!GameMath.Percentage(ratio) || ratio <= 0) {
                return FightUnitStatus.Idle;
            }
            // Below one third of full stamina the target is captured rather than fleeing: 30 of
            // 100 is captured, 33 is not.
            return target.Leader.Amount < opponent.Stamina / 3 ? FightUnitStatus.Capture : FightUnitStatus.Flee;
        }

        /// <summary>
        /// 单挑逃走：基础 50%，体力差与武力差各按 1/200 增减，10% 到 90%；失败为 Idle
        /// </summary>
        public static FightUnitStatus Duel_Flee(FightArmy army, FightArmy target) {
            // Each point of stamina or force advantage adds half a percent: 20 more stamina and 10
            // more force give 0.65.
            int amountDif = army.Leader.Amount - target.Leader.Amount;
            int forceDif = army.BattleArmy.General.Force - target.BattleArmy.General.Force;
            float chance = GameMath.Clamp(0.5f + (amountDif + forceDif) / 200f, 0.1f, 0.9f);
            return GameMath.Percentage(chance) ? FightUnitStatus.Flee : FightUnitStatus.Idle;
        }

        /// <summary>
        /// 单挑伤害（体力）：&gt;0 伤及对方，&lt;0 被对方反击，0 为格挡。
        /// 攻击稳、重击威力 1.6 倍、会心 2.5 倍但更易落空；武力、武器、防具与武器的 D/H 属性参与
        /// </summary>
        public static int Duel_GetDamage(FightArmy attacker, FightArmy defender, DuelCommand command) {
            General a = attacker.BattleArmy.General;
            General d = defender.BattleArmy.General;
            int extraDamage, extraHit;
            // Both extras stay 0 without a weapon or without extra properties.
            _weaponExtra(a, out extraDamage, out extraHit);

            float hit, power;
            switch (command) {
                case DuelCommand.Heavy: hit = 0.65f; power = 1.6f; break;
                case DuelCommand.Ctritical: hit = 0.45f; power = 2.5f; break;
                default: hit = 0.85f; power = 1f; break;
            }
            // The command's base hit shifts by the force gap (20 points = 10%) and the weapon's
            // hit bonus in percent; it is not clamped here.
            hit += (a.Force - d.Force) / 200f + extraHit / 100f;

            if (GameMath.Percentage(hit)) {
                // Force 80, weapon 20, armour 0, no extra, Heavy: 10 x 1.2 x 1.6 = 19.2 before the
                // 0.8 to 1.2 spread.
                float damage = (a.Force / 8f * (100 + _property(a.GetWeapon())) / (100 + _property(d.GetArmor())) + extraDamage) * power;
                // A hit always deals at least 1, so 0 only ever means a miss without counter.
                return GameMath.Max(1, GameMath.Int(damage * GameMath.Rand(0.8f, 1.2f)));
            }

            // A miss may be punished: the stronger the defender and the bolder the blow, the
            // likelier the counter.
            float counter = GameMath.Clamp((d.Force - a.Force) / 100f + (power - 1) * 0.2f, 0f, 0.6f);
            // Example: a defender 10 force stronger against Ctritical gives 0.1 + 0.3 = 0.4; a
            // stronger attacker with a plain attack gets counter 0 and is never punished.
            if (GameMath.Percentage(counter) && counter > 0) {
                // Counter damage depends only on the defender's force, floored at 1 so the
                // negative sign always shows.
                return -GameMath.Max(1, d.Force / 10);
            }
            return 0;
        }

        static int _property(Equipment equipment) {
            // Missing equipment counts as property 0, giving the neutral factor 100/100.
            return equipment == null ? 0 : GameMath.Clamp(equipment.Property);
        }

        static void _weaponExtra(General general, out int damage, out int hitRate) {
            // Both outputs start at 0 so callers get defined values when there is no weapon.
            damage = hitRate = 0;
            Equipment weapon = general.GetWeapon();
            if (weapon != null && !string.IsNullOrEmpty(weapon.ExtraProperties)) {
                weapon.GetExtraProperties(out damage, out hitRate);
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// 天灾：每城每月 5%
        /// </summary>
        public static bool Event_OccurDisaster() {
            return GameMath.Percentage(0.05f);
        }

        /// <summary>
        /// 天灾损失率：每缺一点防灾损 0.6%，防灾 0 时 60%，防灾 99 时几乎无损
        /// </summary>
        public static float Event_DisasterLossRate(City city) {
            // Linear in missing anti-disaster points; anti-disaster 100 gives 0.
            return GameParams.CITY_DISASTER_RATE * (100 - city.AntiDisaster);
        }

        /// <summary>
        /// 暴乱：治安低于 50 才会发生，每低一点多 0.5%（治安 0 时 25%）
        /// </summary>
        public static bool Event_OccurRiot(City city) {
            // The Rule < 50 test keeps orderly cities out entirely; rule 30 rolls 20 against 200.
            return city.Rule < 50 && GameMath.Rate(50 - city.Rule, 200);
        }

        /// <summary>
        /// 暴乱损失率
        /// </summary>
        public static float Event_RiotLossRate() {
            return GameParams.CITY_RIOT_LOSSRATE;
        }

        /// <summary>
        /// 四月收税：商业 x 人口(百人) / 100 x 0.375，治安 0~99 折合 0.5~1.5 倍
        /// （商业 420、人口 45000、治安 70 约 850 金）
        /// </summary>
        public static int Event_GainGold(City city) {
            return _harvest(city.Commerce, city, GameParams.CITY_GOLD_GAIN_RATE);
        }

        /// <summary>
        /// 十月收粮：农业 x 人口(百人) / 100 x 0.5，治安 0~99 折合 0.5~1.5 倍
        /// </summary>
        public static int Event_GainFood(City city) {
            return _harvest(city.Farm, city, GameParams.CITY_FOOD_GAIN_RATE);
        }

        static int _harvest(int development, City city, float rate) {
            // Population is cut to whole hundreds first: commerce 420 and 45,000 people give 420 x
            // 450 / 100 = 1890, times the rate, times 1.2 at rule 70, then rounded by
            // GameMath.Int.
            return GameMath.Int(development * (city.Population / 100) / 100f * rate * (50 + city.Rule) / 100f);
        }

        #endregion

        #region Fight

        /// <summary>
        /// 野战军师点数：等于智力（所以只有智力 93 以上的武将用得起爆炎）
        /// </summary>
        public static int Fight_GetStrategyPoint(General general) {
            return general.Intelligence;
        }

        /// <summary>
        /// 军师技消耗：单挑 10、束缚 15、强弩 20、火箭 30、士气向上 45、爆炎 93
        /// </summary>
        public static int Fight_GetStrategyCost(FightStrategy strategy) {
            switch (strategy) {
                case FightStrategy.Stop: return 15;
                case FightStrategy.Challenge: return 10;
                case FightStrategy.LongBow: return 20;
                case FightStrategy.FireArrow: return 30;
                case FightStrategy.Raise: return 45;
                case FightStrategy.Bomb: return GameParams.FIGHT_BOMB_INTERLLIGENCE;
                // Strategies not listed cost nothing.
                default: return 0;
            }
        }

        /// <summary>
        /// 阵型坐标（16 x 10 场地）：[0] 为主将，其后按出阵顺序（枪兵、弓兵、骑兵）各一格，共 11 格。
        /// 表里写的是左侧（玩家、面向右）的位置，AI 一方按 x -&gt; 15 - x 镜像到右侧
        /// </summary>
        public static Point[] Fight_GetFormatPoints(FightFormat format, bool isAI) {
            // Each table is a flat list of x, y pairs, 22 numbers for 11 points, the leader's pair
            // first.
            int[] cells;
            switch (format) {
                case FightFormat.Snake:     // 长蛇：一字长阵
                    cells = new[] { 1, 4, 4, 4, 4, 5, 4, 3, 4, 6, 4, 2, 4, 7, 4, 1, 4, 8, 4, 0, 4, 9 };
                    break;
                case FightFormat.Taper:     // 锋矢：尖端向前
                    cells = new[] { 2, 4, 5, 4, 5, 5, 4, 3, 4, 4, 4, 5, 4, 6, 3, 2, 3, 3, 3, 6, 3, 7 };
                    break;
                case FightFormat.Fish:      // 鱼鳞：中间突出，层层错开
                    cells = new[] { 1, 4, 5, 4, 4, 3, 4, 5, 3, 2, 3, 4, 3, 6, 2, 3, 2, 5, 2, 1, 2, 7 };
                    break;
                case FightFormat.Castle:    // 守城：贴城而守
                    cells = new[] { 0, 4, 2, 2, 2, 3, 2, 4, 2, 5, 2, 6, 2, 7, 1, 3, 1, 4, 1, 5, 1, 6 };
                    break;
                case FightFormat.SwordMan:  // 攻城（步卒）：两列密集向前
                    cells = new[] { 2, 4, 5, 2, 5, 3, 5, 4, 5, 5, 5, 6, 5, 7, 4, 3, 4, 4, 4, 5, 4, 6 };
                    break;
                case FightFormat.Gongbing:  // 攻城（弓兵）：前排掩护，两翼拉开
                    cells = new[] { 0, 4, 4, 3, 4, 4, 4, 5, 4, 6, 3, 1, 3, 2, 3, 7, 3, 8, 2, 4, 2, 5 };
                    break;
                default:                    // 雁行：两翼向前展开
                    cells = new[] { 1, 4, 5, 1, 5, 8, 4, 2, 4, 7, 3, 3, 3, 6, 2, 4, 2, 5, 3, 4, 3, 5 };
                    break;
            }

            Point[] points = new Point[cells.Length / 2];
            for (int i = 0; i < points.Length; i++) {
                int x = cells[i * 2];
                // Only x is mirrored, so a cell at x 1 lands at FIGHT_FIELD_WIDTH - 2 on the AI
                // side; y is unchanged.
                points[i] = new Point(isAI ? GameParams.FIGHT_FIELD_WIDTH - 1 - x : x, cells[i * 2 + 1]);
            }
            return points;
        }

        /// <summary>
        /// 各兵种最多几队（每队 100 人），三种合计 10 队：
        /// 平军骑兵多（3 + 武力/40），山军弓兵多，水军骑兵少；守城一方没有骑兵，骑兵名额归弓兵
        /// </summary>
        public static int Fight_GetUnitCountByType(General general, FightUnitType type, bool isDefenderInCastle) {
            int qibing, gongbing;
            switch (general.ArmyType) {
                case ArmyType.Mountain:
                    qibing = 1 + general.Force / 50;
                    gongbing = 4;
                    break;
                case ArmyType.Navy:
                    // Navy cavalry starts at zero: force 59 fields none.
                    qibing = general.Force / 60;
                    gongbing = 3;
                    break;
                default:
                    // Plain generals: force 100 gives 3 + 2 = 5 cavalry troops.
                    qibing = 3 + general.Force / 40;
                    gongbing = 3;
                    break;
            }
            // Cavalry is capped at 6 before any transfer to archers.
            qibing = GameMath.Min(qibing, 6);
            if (isDefenderInCastle) {
                // The total is kept: Plain force 100 turns 5 cavalry and 3 archers into 0 and 8.
                gongbing += qibing;
                qibing = 0;
            }

            switch (type) {
                case FightUnitType.zhujiang: return 1;
                case FightUnitType.qibing: return qibing;
                case FightUnitType.gongbing: return gongbing;
                // Spearmen take what FIGHT_MAX_UNIT leaves after cavalry and archers; the leader
                // is outside that total.
                default: return GameParams.FIGHT_MAX_UNIT - qibing - gongbing;
            }
        }

        /// <summary>
        /// 野战一次攻击的伤害（士兵数，打主将时为体力）：
        /// 部队以人数/5 x (50 + 武力)/100 为本，主将以武力/4 + 武器为本；
        /// 枪克骑、骑克弓各 1.5 倍（反之 0.75），弓打枪 1.2 倍；士气向上 1.3 倍、火箭 1.5 倍；
        /// 适应地形 1.2 倍；等级每级 3%；城中守军只受 0.7 倍；打主将按四分之一计
        /// </summary>
        public static int Fight_GetDamage(FightUnit attacker, FightUnit target) {
            General a = attacker.FightArmy.BattleArmy.General;
            General t = target.FightArmy.BattleArmy.General;
            // Fight may be null, and then the terrain and castle factors are skipped.
            Fight fight = attacker.FightArmy.CurrentFight;

            float damage;
            if (attacker.Type == FightUnitType.zhujiang) {
                int extraDamage, extraHit;
                _weaponExtra(a, out extraDamage, out extraHit);
                // Leader base: force 80 with weapon 20 gives 20 x 1.2 = 24, plus extra damage.
                damage = a.Force / 4f * (100 + _property(a.GetWeapon())) / 100 + extraDamage;
            } else {
                // Troop base: 100 soldiers with force 70 give 20 x 1.2 = 24.
                damage = attacker.Amount / 5f * (50 + a.Force) / 100f;
            }

            damage *= _typeRate(attacker.Type, target.Type);
            if (attacker.Type != FightUnitType.zhujiang && _hasStrategy(attacker, FightStrategy.Raise)) { damage *= 1.3f; }
            if (attacker.Type == FightUnitType.gongbing && _hasStrategy(attacker, FightStrategy.FireArrow)) { damage *= 1.5f; }
            if (fight != null && GeneralLogic.AdaptFight(a, fight.Terrain)) { damage *= 1.2f; }
            // Level 1 adds nothing; level 5 adds 12%.
            damage *= 1 + (a.Level - 1) * 0.03f;

            // The castle cut applies to any defender-side target in a castle fight, leaders
            // included.
            if (fight != null && fight.InCastle && target.FightArmy.Side == FightSide.Defender) { damage *= 0.7f; }
            if (target.Type == FightUnitType.zhujiang) {
                // Against a leader: 24 with armour 20 becomes 6 x 100 / 120 = 5.
                damage = damage / 4 * 100 / (100 + _property(t.GetArmor()));
            }
            // A spread of ±10% with a floor of 1.
            return GameMath.Max(1, GameMath.Int(damage * GameMath.Rand(0.9f, 1.1f)));
        }

        static float _typeRate(FightUnitType attacker, FightUnitType target) {
            // Archers beating spearmen get 1.2 rather than 1.5.
            if (_beats(attacker, target)) { return attacker == FightUnitType.gongbing ? 1.2f : 1.5f; }
            // Every losing pair of the cycle gets 0.75, including spearmen hit by archers.
            if (_beats(target, attacker)) { return 0.75f; }
            return 1f;
        }

        /// <summary>
        /// Spear beats cavalry, cavalry beats archers, archers beat spear; leaders are outside the
        /// cycle.
        /// </summary>
        static bool _beats(FightUnitType attacker, FightUnitType target) {
            return attacker == FightUnitType.qiangbing && target == FightUnitType.qibing
                || attacker == FightUnitType.qibing && target == FightUnitType.gongbing
                || attacker == FightUnitType.gongbing && target == FightUnitType.qiangbing;
        }

        static bool _hasStrategy(FightUnit unit, FightStrategy strategy) {
            // Matches the strategy together with its stored unit type, so a strategy set for
            // archers does not boost cavalry.
            return unit.FightArmy.Strategies.Any(s => s.Strategy == strategy && s.UnitType == unit.Type);
        }

        /// <summary>
        /// 爆炎伤害：智力 x 0.5~0.8（士兵数），主将按四分之一计体力；敌我不分
        /// </summary>
        public static int Fight_GetBombDamage(FightUnit attacker, FightUnit victim) {
            // Integer math: intelligence 95 with roll 6 gives 570 / 10 = 57 soldiers.
            int damage = attacker.FightArmy.BattleArmy.General.Intelligence * GameMath.Rand(5, 8) / 10;
            // Leaders take a quarter with a floor of 1; troops can take 0 when intelligence is
            // very low.
            return victim.Type == FightUnitType.zhujiang ? GameMath.Max(1, damage / 4) : damage;
        }

        /// <summary>
        /// 主将逃走时体力再减 10（减到 0 即阵亡）
        /// </summary>
        public static void Fight_FleeDamage(General general) {
            // CurrentStamina is reduced with no floor here.
            general.CurrentStamina -= GameParams.FIGHT_FLEE_STAMINA;
        }

        #endregion

        #region General

        /// <summary>
        /// 学习费用：30 金加智力
        /// </summary>
        public static int General_StudyFee(this General general) {
            return 30 + general.Intelligence;
        }

        /// <summary>
        /// 学习所增智力：1~3，原智力离 70 越远多得越多（每 20 点加 1）
        /// </summary>
        public static int General_AddIntelligence(this General general) {
            // A general 40 points below GENERAL_CANSTUDY_INTELLIGENCE gets 40 / 20 = 2 on top of
            // the roll.
            return GameMath.Rand(1, 3) + GameMath.Clamp(GameParams.GENERAL_CANSTUDY_INTELLIGENCE - general.Intelligence) / 20;
        }

        /// <summary>
        /// 战场学堂深造：智力加 1~3，最多到 100，返回实际所加
        /// </summary>
        public static int General_DeepStudy(General general) {
            // The gain never exceeds the room left below GENERAL_MAX_PROPERTY_LOW, so a general
            // one point short gains at most 1.
            int add = GameMath.Min(GameMath.Rand(1, 3), GameMath.Clamp(GameParams.GENERAL_MAX_PROPERTY_LOW - general.Intelligence));
            general.Intelligence += add;
            return add;
        }

        /// <summary>
        /// 治疗费用
        /// </summary>
        public static int General_CureFee() {
            return 50;
        }

        /// <summary>
        /// 赏赐所增忠诚：宝物一件折 100 金，折合金额 x (君主政治 + 50) / 1500（约十金一点）；
        /// 不足 10 金的赏赐是羞辱，返回 -1（武将愤而下野）
        /// </summary>
        public static int General_AddLoyal(General king, CityResource resource) {
            // Treasure counts 100 gold each: 50 gold and 1 treasure make 150.
            int value = GameMath.Clamp(resource.Gold) + GameMath.Clamp(resource.Treasure) * 100;
            if (value < 10) { return -1; }
            int morality = king == null ? 50 : king.Morality;
            // 150 with king morality 70 gives 150 x 120 / 1500 = 12 loyalty.
            return value * (morality + 50) / 1500;
        }

        /// <summary>
        /// 政治成长：整数部分直接加，小数部分按概率进 1；只在 80 以下成长，也不会因此超过 80
        /// </summary>
        public static void General_AddMorality(General general, float amount) {
            // Null generals, non-positive amounts and generals already at the cap are left
            // unchanged.
            if (general == null || amount <= 0 || general.Morality >= GameParams.GENERAL_CANIMPROVE_MORALITY) { return; }
            // The fraction becomes a chance: 1.3 adds 1, plus 1 more 30% of the time.
            int add = (int)amount + (GameMath.Percentage(amount - (int)amount) ? 1 : 0);
            general.Morality = GameMath.Min(general.Morality + add, GameParams.GENERAL_CANIMPROVE_MORALITY);
        }

        /// <summary>
        /// 获得经验并升级：经验上限 99900；离开 L 级需累计 1500 x L(L+1)/2 经验，11 级升 12 级需 99000
        /// </summary>
        public static void General_GetExperience(General general, int experience) {
            if (experience <= 0) { return; }
            // Experience saturates at GENERAL_MAX_EXPERIENCE before levels are checked.
            general.Experience = GameMath.Min(general.Experience + experience, GameParams.GENERAL_MAX_EXPERIENCE);
            // Thresholds are cumulative totals, and the loop lets one large gain raise several
            // levels.
            while (general.Level < GameParams.GENERAL_MAX_LEVEL && general.Experience >= _levelUpExperience(general.Level)) {
                general.Level++;
            }
        }

        static int _levelUpExperience(int level) {
            // 99900 spread over the 66 steps of levels 1..11, rounded down to hundreds: 1500.
            int maxLevel = GameParams.GENERAL_MAX_LEVEL;
            int step = GameParams.GENERAL_MAX_EXPERIENCE / (maxLevel * (maxLevel - 1) / 2) / 100 * 100;
            // Level 3 needs 1500 x 3 x 4 / 2 = 9000 in total to reach level 4.
            return step * level * (level + 1) / 2;
        }

        /// <summary>
        /// 兵少：兵力低于 200 - 武力 x 3/4（武力越高越敢以少兵作战）
        /// </summary>
        public static bool General_IsWeak(General general) {
            // Force 80 gives 200 - 80 + 20 = 140, so 139 soldiers is weak and 140 is not.
            return general.Army < 200 - general.Force + general.Force / 4;
        }

        /// <summary>
        /// 垂危：体力不高于 20 + (100 - 武力)/10，且不超过最大体力的三分之二
        /// </summary>
        public static bool General_IsDying(General general) {
            // Force 70 and stamina 60 give min(23, 40) = 23; the two-thirds bound only matters for
            // low maximum stamina.
            return general.CurrentStamina <= GameMath.Min(20 + (100 - general.Force) / 10, general.Stamina * 2 / 3);
        }

        /// <summary>
        /// 离间：成功率 50% + 智力差/100 + 对方忠诚低于 90 的部分/100（5%~95%）；
        /// 成功时减去 5~15 点忠诚（智力胜过对方时每 10 点多 1），失败为 0
        /// </summary>
        public static int General_Sow(this General sender, General target) {
            int intDif = sender.Intelligence - target.Intelligence;
            // Each point of loyalty below GENERAL_DANGER_LOYAL adds 1%, each point above removes
            // 1%.
            float chance = GameMath.Clamp(0.5f + intDif / 100f + (GameParams.GENERAL_DANGER_LOYAL - target.Loyal) / 100f, 0.05f, 0.95f);
            if (!GameMath.Percentage(chance)) { return 0; }
            // Intelligence 25 higher adds 2 to the 5..15 roll.
            return GameMath.Rand(5, 15) + GameMath.Clamp(intDif) / 10;
        }

        /// <summary>
        /// 策反：君主不可策反；成功率为 忠诚低于 30 的部分 x 3 + 智力差/2 + 政治差/4（百分比，最多 90）
        /// </summary>
        public static bool General_Defection(this General sender, General target) {
            if (target.IsKing) { return false; }
            General targetKing = target.GetKingdom() == null ? null : target.GetKingdom().GetKing();
            // A target without a realm or king is compared against morality 50.
            int kingMorality = targetKing == null ? 50 : targetKing.Morality;
            // Each loyalty point below GENERAL_BETRAY_LOYAL adds 3 and each above removes 3; the
            // sum is clamped to 0..90 and rolled against 100.
            int rate = (GameParams.GENERAL_BETRAY_LOYAL - target.Loyal) * 3
                + (sender.Intelligence - target.Intelligence) / 2
                + (sender.Morality - kingMorality) / 4;
            return GameMath.Rate(GameMath.Clamp(rate, 0, 90), 100);
        }

        #endregion

        #region Kingdom

        /// <summary>
        /// 每月命令数：2 城以内 3 条，5 城 4 条，9 城 5 条，14 城 6 条，20 城 7 条，更多 8 条
        /// </summary>
        public static int Kingdom_GetCommandCount(int cityCount) {
            // The first array holds ascending city-count bounds; the second has one more value,
            // for counts past the last bound.
            return GameMath.Lookup(new[] { new[] { 2, 5, 9, 14, 20 }, new[] { 3, 4, 5, 6, 7, 8 } }, cityCount);
        }

        /// <summary>
        /// 求盟：对方按实力比、使者政治与自身野心决定是否答应，要价为 300 金 x 实力比（100~2000，按十计）
        /// </summary>
        public static bool Kingdom_AskAlliance(this Kingdom kingdom, Kingdom target, General envoy, out CityResource requirement) {
            // Target strength over own, each score at least 1 so a zero score cannot divide by
            // zero.
            float ratio = (float)GameMath.Max(1, target.Score) / GameMath.Max(1, kingdom.Score);
            // Set before the early checks, so the out value is always assigned: ratio 1.5 gives
            // 450, ratio 0.2 gives 60, raised to 100.
            requirement = new CityResource { Gold = GameMath.Clamp(GameMath.Int(300 * ratio) / 10 * 10, 100, 2000) };
            // Asking oneself or an existing ally always fails.
            if (target == kingdom || kingdom.IsAlliance(target)) { return false; }

            int morality = envoy == null ? 50 : envoy.Morality;
            // Envoy morality 70, ratio 0.5, target ambition 70: 0.3 + 0.2 + 0.25 - 0.1 = 0.65.
            float chance = 0.3f + (morality - 50) / 100f + (1 - ratio) / 2 - (target.Ambitious - 50) / 200f;
            return GameMath.Percentage(GameMath.Clamp(chance, 0.05f, 0.9f));
        }

        /// <summary>
        /// 占据土地（百分比）
        /// </summary>
        public static int Kingdom_GetDominationRate(Kingdom kingdom) {
            int total = GameData.GetAllCities().Length;
            // The percentage rounds down: 7 of 30 cities is 23.
            return total == 0 ? 0 : kingdom.GetCities().Length * 100 / total;
        }

        #endregion
    }
}
