/*
 * Runs the calendar and setup of a game. StartMonth gathers the month's events in a fixed order.
 * In January it first starts generals whose start year has come, then it ages diplomacy, then it
 * adds the monthly and special events, and finally it clears the list of cities attacked this
 * month. The events are only returned, not applied. NextMonth advances the calendar, GetSeason
 * maps months to seasons, CheckAndAdapt repairs city leadership, and StartGame sets up the
 * player's kingdom, building a random one when none is given.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Core;
using Game.Data;

namespace Game.Logic
{
    public static class GamePlayLogic
    {
        public static GameEvent[] StartMonth(this GamePlay play)
        {
            List<GameEvent> events = new List<GameEvent>();
            // Generals only enter play in January, so a start year takes effect at the turn of the
            // year and not in some later month.
            if (play.Month == 1)
            {
                events.AddRange(play.StartGenerals());
            }
            _handleDiplomacy(play);
            events.AddRange(play.GetMonthEvents());
            events.AddRange(GameEventLogic.GetSpecialEvents(play));
            play.CurrentMonthAttackCityIDs.Clear();
            return events.ToArray();
        }

        public static void NextMonth(this GamePlay play)
        {
            play.Month++;
            if (play.Month > 12)
            {
                play.Month = 1;
                play.Year++;
            }
        }

        public static Season GetSeason(this GamePlay play)
        {
            // Winter is the default, covering months 12, 1 and 2 and any value outside 3 to 11.
            Season season = Season.Winter;
            if (play.Month >= 3 && play.Month <= 5)
            {
                season = Season.Spring;
            }
            else if (play.Month >= 6 && play.Month <= 8)
            {
                season = Season.Summer;
            }
            else if (play.Month >= 9 && play.Month <= 11)
            {
                season = Season.Fall;
            }
            return season;
        }

        private static GameEvent[] StartGenerals(this GamePlay play)
        {
            List<GameEvent> events = new List<GameEvent>();
            foreach (General g in GameData.GetAllGenerals())
            {
                // Both NotStart and NotEmployed generals are checked every January, so an
                // unemployed general whose start rule did not employ it is tried again in later
                // years.
                if (g.Status == GeneralStatus.NotStart || g.Status == GeneralStatus.NotEmployed)
                {
                    if (play.Year >= g.StartYear)
                    {
                        // Special setup runs only on the first start, when the general leaves
                        // NotStart.
                        if (g.Status == GeneralStatus.NotStart)
                        {
                            g.InitializeSpecial();
                        }
                        switch (g.StartMothod)
                        {
                            // 跟随某武将的
                            case GeneralStartMethod.Folllow:
                                {
                                    General target = GameData.GetGeneralById(g.StartRelatedId);
                                    // A Follow general is dismissed if the general it follows is
                                    // dead. Otherwise Follow decides the outcome, and an event is
                                    // raised only when that leaves it Employed, using its own
                                    // comment text when it has one.
                                    if (target.Status == GeneralStatus.Dead)
                                    {
                                        g.Status = GeneralStatus.Dismissed;
                                    }
                                    else
                                    {
                                        g.Follow(target);
                                        if (g.Status == GeneralStatus.Employed)
                                        {
                                            events.Add(new GameEvent(GameEventType.Employment, GameData.GetText(10131)) { Result = g, Description = string.IsNullOrEmpty(g.Comment) ? string.Format(GameData.GetText(10132), GameUI.FormatSuccess(g.Name), GameUI.FormatWarning(target.Name), GameUI.FormatWarning(target.GetCity().GetKingdom().Name)) : GameUI.FormatSuccess(g.Comment) });
                                        }
                                    }
                                    break;
                                }
                            // 加入某势力的
                            case GeneralStartMethod.Join:
                                {
                                    Kingdom target = GameData.GetKingdomById(g.StartRelatedId);
                                    // Joining only makes the general available as NotEmployed
                                    // while the kingdom still exists. No employment happens here.
                                    if (target.Status == KingdomStatus.Extinct)
                                    {
                                        g.Status = GeneralStatus.Dismissed;
                                    }
                                    else
                                    {
                                        g.Status = GeneralStatus.NotEmployed;
                                    }
                                    break;
                                }
                            // 需要劝降的
                            case GeneralStartMethod.Persuade:
                                {
                                    General target = GameData.GetGeneralById(g.StartRelatedId);
                                    if (target.Status == GeneralStatus.Dead)
                                    {
                                        g.Status = GeneralStatus.Dismissed;
                                    }
                                    else
                                    {
                                        g.Status = GeneralStatus.NotEmployed;
                                    }
                                    // Status is first set from whether the target lives. Only a
                                    // target employed by an AI kingdom is followed at once, so a
                                    // target serving the player or not employed leaves this
                                    // general NotEmployed.
                                    if (target.Status == GeneralStatus.Employed && target.GetKingdom().IsAI())
                                    {
                                        g.Follow(target);
                                        if (g.Status == GeneralStatus.Employed)
                                        {
                                            events.Add(new GameEvent(GameEventType.Employment, GameData.GetText(10131)) { Result = g, Description = string.Format(GameData.GetText(10133), GameUI.FormatSuccess(g.Name), GameUI.FormatWarning(target.Name), GameUI.FormatWarning(target.GetKingdom().Name)) });
                                        }
                                    }
                                    break;
                                }
                            // 奇遇的
                            case GeneralStartMethod.Special:
                                // Special generals appear once: after the first start they are
                                // NotEmployed and skipped in later years.
                                if (g.Status == GeneralStatus.NotStart)
                                {
                                    City city = GameMath.RandomItem(GameData.GetAllCities());
                                    g.MoveToCity(city);
                                    g.Status = GeneralStatus.NotEmployed;
                                    // 生成奇遇消息
                                    string desc = string.Format(GameData.GetText(10134), GameUI.FormatWarning(city.Name));
                                    events.Add(new GameEvent(GameEventType.MysticalGeneral, GameData.GetText(10135)) { Result = g, Description = desc });
                                }
                                break;
                            // 任意的
                            case GeneralStartMethod.Any:
                                g.Status = GeneralStatus.NotEmployed;
                                break;
                        }
                    }
                }
            }
            return events.ToArray();
        }

        private static void _handleDiplomacy(GamePlay play)
        {
            foreach (Kingdom kingdom in GameData.GetAllKingdoms())
            {
                foreach (KingdomDiplomacy diplomacy in kingdom.Diplomacies)
                {
                    // Each diplomacy loses one month at the start of every month, and those
                    // reaching zero or below are dropped, so a pact with 1 month left is removed
                    // now.
                    diplomacy.LeftMonths--;
                }
                kingdom.Diplomacies = (from d in kingdom.Diplomacies where d.LeftMonths > 0 select d).ToList();
            }
        }

        // 检查调整并解决冲突
        public static void CheckAndAdapt(this GamePlay play)
        {
            // All cities pass through TryEmpty before any leader check, so the second pass sees
            // each city after emptying.
            foreach (City city in GameData.GetAllCities())
            {
                CityLogic.TryEmpty(city);
            }
            foreach (City city in GameData.GetAllCities())
            {
                General leader = city.GetLeader();
                Kingdom kingdom = city.GetKingdom();
                // A leader is reassigned when the current one is stationed in another city, or
                // when an owned city has no leader. Here && binds tighter than ||.
                if (leader != null && leader.CityId != city.Id || kingdom != null && leader == null)
                {
                    CityLogic.AutoAssignLeader(city);
                }
            }
        }

        public static void StartGame(this GamePlay play, Kingdom playerKingdom)
        {
            if (playerKingdom != null)
            {
                play.PlayerKingdom = playerKingdom;
            }
            else
            {
                play.StartWithRandomKingdom();
            }
            // Ambition is set for the player's kingdom whichever way it was chosen.
            play.PlayerKingdom.Ambitious = GameParams.KINGDOM_PLAYER_AMBITIOUS;
        }

        public static void StartWithRandomKingdom(this GamePlay play)
        {
            // Only NotStart generals can found or staff the new kingdom, and each pick is removed
            // from the pool so the three generals differ.
            List<General> generals = GameData.GetAllGenerals().Where(g => { return g.Status == GeneralStatus.NotStart; }).ToList();
            General generalFirst = GameMath.RandomItem(generals);
            generals.Remove(generalFirst);
            // 随机选择一名武将建立势力
            short kingdomId = (short)(GameData.GetAllKingdoms().Max(k => { return k.Id; }) + 1);
            Kingdom kingdom = new Kingdom(kingdomId, generalFirst);
            play.Kingdoms.Add(kingdom);
            play.PlayerKingdom = kingdom;
            // 随机选一座城市建立都城
            IEnumerable<City> cities = GameData.GetAllCities().Where(c => { return c.KingdomId == 0; });
            City city = GameMath.RandomItem(cities);
            city.KingdomId = kingdom.Id;
            generalFirst.Status = GeneralStatus.Employed;
            generalFirst.Loyal = 100;
            generalFirst.CityId = city.Id;
            generalFirst.Army = GameParams.GENERAL_MAX_ARMY;
            city.LeaderId = generalFirst.Id;
            // 随机选择另外2名将领加入都城
            for (int i = 0; i < 2; i++)
            {
                // Two more generals join the capital with the maximum army, but their loyalty is
                // left unchanged.
                General general = GameMath.RandomItem(generals);
                generals.Remove(general);
                general.Status = GeneralStatus.Employed;
                general.CityId = city.Id;
                general.Army = GameParams.GENERAL_MAX_ARMY;
            }
        }
    }
}
