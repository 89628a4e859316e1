/*
 * Shortcuts that set city and battle values directly, without the normal costs or rules; each
 * method does nothing when its argument is null.
 */
using Game.Data;
using Game.Core;

namespace Game.Logic
{
    public static class CheatLogic
    {
        public static void CityFullResource(City city)
        {
            if (city != null)
            {
                city.Gold = city.Food = GameParams.CITY_MAX_RESOURCE;
            }
        }

        public static void CityFullLevel(City city)
        {
            if (city != null)
            {
                foreach (var g in city.GetGenerals())
                {
                    // Experience goes through General_GetExperience with GENERAL_MAX_EXPERIENCE as
                    // the amount, instead of setting a level.
                    CoreMethod.General_GetExperience(g, GameParams.GENERAL_MAX_EXPERIENCE);
                }
            }
        }

        public static void BattleWin(Battle battle)
        {
            if (battle != null)
            {
                // Ends the battle by making the AI corps flee, passing null.
                battle.AICorps.Flee(null);
            }
        }

        public static void BattleNoResource(Battle battle)
        {
            if (battle != null)
            {
                battle.AICorps.Food = battle.AICorps.Gold = 0;
            }
        }

        public static void BattleNoArmy(BattleArmy army)
        {
            if (army != null)
            {
                army.General.Army = 0;
            }
        }

        public static void BattleAddActionPoint(BattleCorps corps)
        {
            if (corps != null)
            {
                // Adds 10 on top of the corps' current action points.
                corps.ActionPoint += 10;
            }
        }
    }
}
