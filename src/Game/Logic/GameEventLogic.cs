/*
 * Builds the game events for a month or a battle and applies their effects to cities.
 * GetMonthEvents only decides which events happen and stores the affected cities in each event's
 * Result. Perform later reads that Result to change city stats, so Perform must receive events
 * built here. Gold and food income fire in fixed months, one disaster type is chosen by season and
 * rolled per city, riots are rolled per city, and special events come from general refreshes and
 * equipment generation.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Core;
using Game.Data;

namespace Game.Logic
{
    public static class GameEventLogic
    {
        public static GameEvent[] GetMonthEvents(this GamePlay play)
        {
            List<GameEvent> events = new List<GameEvent>();
            // 金粮事件
            if (play.Month == 4)
            {
                GameEvent e = new GameEvent(GameEventType.GainGold, GameData.GetText(10114));
                e.Description = GameData.GetText(10115);
                events.Add(e);
            }
            if (play.Month == 10)
            {
                GameEvent e = new GameEvent(GameEventType.GainFood, GameData.GetText(10116));
                e.Description = GameData.GetText(10117);
                events.Add(e);
            }
            // 灾害事件
            GameEvent disasterEvent = null;
            // GetSeason returns one of the four seasons for every month, so a disaster event is
            // always built, though it is only added when some city is hit.
            switch (play.GetSeason())
            {
                case Season.Spring:
                    disasterEvent = new GameEvent(GameEventType.Flood, GameData.GetText(10118));
                    break;
                case Season.Summer:
                    disasterEvent = new GameEvent(GameEventType.Drought, GameData.GetText(10119));
                    break;
                case Season.Fall:
                    disasterEvent = new GameEvent(GameEventType.Locust, GameData.GetText(10120));
                    break;
                case Season.Winter:
                    disasterEvent = new GameEvent(GameEventType.Snow, GameData.GetText(10121));
                    break;
            }
            List<City> disasterCities = new List<City>();
            foreach (City city in GameData.GetAllCities())
            {
                // Each city is rolled independently, and all hit cities share one event of the
                // season's type.
                if (Core.CoreMethod.Event_OccurDisaster())
                {
                    disasterCities.Add(city);
                }
            }
            if (disasterCities.Count > 0)
            {
                disasterEvent.Result = disasterCities;
                // Result keeps the city list itself, which Perform reads back as List<City>.
                disasterEvent.Description = string.Format(GameData.GetText(10122), GameUI.FormatDanger(disasterEvent.Name), GameUI.FormatWarning(string.Join(",", disasterCities.Select(c => { return c.Name; }).ToArray())));
                events.Add(disasterEvent);
            }
            // 暴乱事件
            List<City> riotCities = new List<City>();
            foreach (City city in GameData.GetAllCities())
            {
                // Riots are rolled separately from disasters, so one city can appear in both
                // events in the same month.
                if (Core.CoreMethod.Event_OccurRiot(city))
                {
                    riotCities.Add(city);
                }
            }
            if (riotCities.Count > 0)
            {
                GameEvent riotEvent = new GameEvent(GameEventType.Riot, GameData.GetText(10123));
                riotEvent.Result = riotCities;
                riotEvent.Description = string.Format(GameData.GetText(10124), GameUI.FormatDanger(riotEvent.Name), GameUI.FormatWarning(string.Join(",", riotCities.Select(c => { return c.Name; }).ToArray())));
                events.Add(riotEvent);
            }
            return events.ToArray();
        }

        public static GameEvent GetBattleResultEvent(this Battle battle)
        {
            // Only Attack and Defence wins produce an event. Any other WinSide leaves the result
            // null, so callers must handle null.
            GameEvent e = null;
            if (battle.WinSide == BattleSide.Attack)
            {
                e = new GameEvent(GameEventType.AttackSuccess, GameData.GetText(10125));
                e.Result = battle;
                e.Description = string.Format(GameData.GetText(10126), GameUI.FormatSuccess(battle.SourceKingdom.Name), GameUI.FormatWarning(battle.TargetKingdom.Name), GameUI.FormatWarning(battle.TargetCity.Name));
            }
            else if (battle.WinSide == BattleSide.Defence)
            {
                e = new GameEvent(GameEventType.AttackFail, GameData.GetText(10127));
                e.Result = battle;
                e.Description = string.Format(GameData.GetText(10128), GameUI.FormatDanger(battle.SourceKingdom.Name), GameUI.FormatWarning(battle.TargetKingdom.Name), GameUI.FormatWarning(battle.TargetCity.Name));
            }
            return e;
        }

        public static void Perform(this GameEvent e)
        {
            City[] cities = GameData.GetAllCities();
            switch (e.Type)
            {
                case GameEventType.GainGold:
                    foreach (City city in cities)
                    {
                        city.Gold += Core.CoreMethod.Event_GainGold(city);
                    }
                    break;
                case GameEventType.GainFood:
                    foreach (City city in cities)
                    {
                        city.Food += Core.CoreMethod.Event_GainFood(city);
                    }
                    break;
                case GameEventType.Flood:
                case GameEventType.Drought:
                case GameEventType.Locust:
                case GameEventType.Snow:
                    {
                        List<City> disasterCities = e.Result as List<City>;
                        foreach (City city in disasterCities)
                        {
                            // Each stat loses the rate's share, cut to an int, and AntiDisaster
                            // loses an extra 0.1. With rate 0.2, Commerce 500 drops by 100 to 400,
                            // and AntiDisaster 50 drops by (int)(50*0.3)=15 to 35.
                            float rate = Core.CoreMethod.Event_DisasterLossRate(city);
                            city.Commerce -= (int)(city.Commerce * rate);
                            city.Farm -= (int)(city.Farm * rate);
                            // Population loss is taken in whole hundreds. With 1250 people and
                            // rate 0.3, if Population is an integer then 1250/100=12, 12*0.3=3.6
                            // truncates to 3, and 300 people are lost.
                            city.Population -= (int)(city.Population / 100 * rate) * 100;
                            city.Rule -= (int)(city.Rule * rate);
                            city.AntiDisaster -= (int)(city.AntiDisaster * (0.1f + rate));
                        }
                        break;
                    }
                case GameEventType.Riot:
                    {
                        List<City> disasterCities = e.Result as List<City>;
                        foreach (City city in disasterCities)
                        {
                            // Riots draw one rate per city without passing the city in. Here Rule,
                            // not AntiDisaster, takes the extra 0.1 loss.
                            double rate = Core.CoreMethod.Event_RiotLossRate();
                            city.Commerce -= (int)(city.Commerce * rate);
                            city.Farm -= (int)(city.Farm * rate);
                            city.Population -= (int)(city.Population / 100 * rate) * 100;
                            city.AntiDisaster -= (int)(city.AntiDisaster * rate);
                            city.Rule -= (int)(city.Rule * (0.1f + rate));
                        }
                        break;
                    }
            }
        }

        // 获取符合条件的特殊事件
        public static GameEvent[] GetSpecialEvents(GamePlay play)
        {
            List<GameEvent> events = new List<GameEvent>();
            foreach (General g in GameData.GetAllEmployedGenerals())
            {
                // Every employed general refreshes its monthly special state before the equipment
                // roll.
                g.RefreshSpecialMonthly(play.Month);
            }
            Equipment equip;
            General gen;
            // At most one mystical equipment event is made per month. Its Result is the general
            // returned together with the equipment.
            if (EquipmentLogic.GenerateMysticalEquipment(out equip, out gen))
            {
                string description = string.Format(GameData.GetText(10129), GameUI.FormatSuccess(gen.Name), GameUI.FormatWarning(equip.Name));
                events.Add(new GameEvent(GameEventType.MysticalEquipment, GameData.GetText(10130)) { Result = gen, Description = description });
            }
            return events.ToArray();
        }
    }
}
