/*
 * Extension methods that change a City's stores, development values, leadership and generals, plus
 * an automated turn runner. Stores are checked with HasResource and changed without checks by
 * AddResource and RemoveResource, which the other methods reuse. AutoAssignLeader keeps leadership
 * consistent and is called by MoveGenerals, AssignLeader and CaptureCity whenever a city's leader
 * may have left. Attorney spends the game's CommandCount on cure, recruit, study, development and
 * search according to the GamePlay attorney settings.
 */
using System;
using System.Linq;

using Game.Data;
using Game.Core;
using Game.DataStructure;

namespace Game.Logic
{
    public static class CityLogic
    {
        public static bool HasResource(this City city, CityResource resource)
        {
            // True only when all three stores cover the request; RemoveResource itself does no
            // check.
            return city.Food >= resource.Food && city.Gold >= resource.Gold && city.Treasure >= resource.Treasure;
        }

        public static void AddResource(this City city, CityResource resource)
        {
            city.Food += resource.Food;
            city.Gold += resource.Gold;
            city.Treasure += resource.Treasure;
        }

        public static void RemoveResource(this City city, CityResource resource)
        {
            city.Food -= resource.Food;
            city.Gold -= resource.Gold;
            city.Treasure -= resource.Treasure;
        }

        public static void RecruitGeneral(this City city, GeneralResource general)
        {
            general.General.Status = GeneralStatus.Employed;
            // The general's RecruitmentFee is paid from city gold, and the general is tied to the
            // city by Id.
            city.Gold -= general.RecruitmentFee;

            general.General.CityId = city.Id;
        }

        public static int DevelopFarm(this City city, General general, int fee)
        {
            // Returns 0 without spending when gold is short; Attorney counts a 0 result as a
            // command that did nothing.
            if (city.Gold < fee)
            {
                return 0;
            }
            int score = CoreMethod.City_Develop(general, fee);

            city.Farm += score;
            city.Gold -= fee;
            // A score of 32 or more raises Rule by 2, otherwise by 1; morality grows by score/32,
            // so a score of 48 adds 1.5.
            city.Rule += score >= 32 ? 2 : 1;

            CoreMethod.General_AddMorality(general, score / 32f);

            return score;
        }

        public static int DevelopCommerce(this City city, General general, int fee)
        {
            if (city.Gold < fee)
            {
                return 0;
            }
            int score = CoreMethod.City_Develop(general, fee);

            city.Commerce += score;
            city.Gold -= fee;
            city.Rule += score >= 32 ? 2 : 1;

            CoreMethod.General_AddMorality(general, score / 32f);

            return score;
        }

        public static int DevelopAntiDisaster(this City city, General general, int fee)
        {
            if (city.Gold < fee)
            {
                return 0;
            }
            int score = CoreMethod.City_AntiDisaster(general, fee);

            city.AntiDisaster += score;
            city.Gold -= fee;
            city.Rule += score >= 32 ? 2 : 1;

            // Morality grows faster here, by score/20: a score of 30 adds 1.5.
            CoreMethod.General_AddMorality(general, score / 20f);

            return score;
        }

        public static int AddPopulation(this City city, General general, int fee)
        {
            if (city.Gold < fee)
            {
                return 0;
            }
            int score = CoreMethod.City_AddPopuliation(general, fee);

            city.Population += score;
            city.Gold -= fee;
            // Rule always rises by 1; morality uses score/1000, so 2500 people add 2.5.
            city.Rule += 1;

            CoreMethod.General_AddMorality(general, score / 1000f);

            return score;
        }

        public static void AutoAssignLeader(this City city)
        {
            // Priority: the king if stationed here, else the current leader if still among the
            // city's generals, else the general with the highest MilitaryScore; a city with no
            // generals or no kingdom gets LeaderId 0.
            General[] generals = city.GetGenerals();
            Kingdom kingdom = city.GetKingdom();

            if (generals.Length > 0 && kingdom != null)
            {
                General king = kingdom.GetKing();
                if (generals.Contains(king))
                {
                    city.LeaderId = king.Id;
                }
                else if (city.LeaderId == 0 || !generals.Contains(city.GetLeader()))
                {
                    city.LeaderId = generals.OrderByDescending(g => g.MilitaryScore).First().Id;
                }
            }
            else
            {
                city.LeaderId = 0;
            }
        }

        public static void AssignLeader(this City city, General general, bool force = false)
        {
            if (city.LeaderId != general.Id)
            {
                City oldCity = general.GetCity();
                // A king already leading the city is replaced only when force is set.
                if (city.LeaderId != city.GetKingdom().KingGeneralId || force)
                {
                    city.LeaderId = general.Id;
                    general.CityId = city.Id;
                    // The old city picks a new leader only after general.CityId points at the new
                    // city.
                    if (oldCity != null && oldCity != city && oldCity.LeaderId == general.Id)
                    {
                        AutoAssignLeader(oldCity);
                    }
                }
            }
        }

        public static int RecruitArmy(this City city, int army)
        {
            int fee = CoreMethod.City_RecruitFee(army);

            city.Redif += army;
            city.Gold -= fee;

            return fee;
        }

        public static void MoveGeneral(this City source, City target, General general)
        {
            MoveGenerals(source, target, new General[] { general });
        }

        public static void MoveGenerals(this City source, City target, General[] generals)
        {
            // Moving to the same city or moving nobody does nothing.
            if (source == target || generals.Length == 0)
            {
                return;
            }

            // An unowned target is claimed by the source's kingdom before the generals arrive.
            if (target.KingdomId == 0)
            {
                target.KingdomId = source.KingdomId;
            }

            foreach (General g in generals)
            {
                GeneralLogic.MoveToCity(g, target);
            }
            // Checked after the moves, so a source left without generals becomes unowned.
            TryEmpty(source);

            if (generals.Contains(source.GetLeader()))
            {
                AutoAssignLeader(source);
            }

            // The target always picks again, so an arriving king takes over its leadership.
            AutoAssignLeader(target);
        }

        public static void CaptureCity(this City source, City target, BattleCorps corps)
        {
            // Kept to know whether the target had an owner before the capture.
            short oldKingdomId = target.KingdomId;

            target.KingdomId = source.KingdomId;
            target.LeaderId = corps.Leader.General.Id;

            // Food and gold carried by the corps are added to the captured city.
            target.Food += corps.Food;
            target.Gold += corps.Gold;

            foreach (var g in corps.Generals)
            {
                g.CityId = target.Id;
            }

            if (source.GetGenerals().Length == 0)
            {
                source.KingdomId = 0;
                source.LeaderId = 0;
            }
            else if (corps.Generals.Contains(source.GetLeader()))
            {
                AutoAssignLeader(source);
            }

            // Only a city taken from a kingdom is damaged: Rule halves and farm, commerce and
            // population drop to three quarters, so Farm 400 becomes 300.
            if (oldKingdomId != 0)
            {
                target.Rule /= 2;
                target.Farm = target.Farm * 3 / 4;
                target.Commerce = target.Commerce * 3 / 4;
                target.Population = target.Population * 3 / 4;
            }
        }

        public static void CaptureGeneral(this City source, General general)
        {
            general.CityId = source.Id;
            general.Status = GeneralStatus.Employed;
            // Integer halving: 75 becomes 37.
            general.Loyal /= 2;
        }

        public static void DeliveryResource(this City source, City target, CityResource resource)
        {
            source.RemoveResource(resource);
            target.AddResource(resource);
        }

        public static int RewardGeneral(this City source, General general, CityResource resource)
        {
            // The loyalty change is computed from the king and the resource; the resource is spent
            // whatever the result.
            int loyal = CoreMethod.General_AddLoyal(source.GetKingdom().GetKing(), resource);
            source.RemoveResource(resource);

            if (loyal >= 0)
            {
                // Caps loyalty at 99: Loyal 90 with a gain of 15 adds only 9.
                loyal = GameMath.Min(loyal, 99 - general.Loyal);
                general.Loyal += loyal;
            }
            else
            {
                // A negative result dismisses the general and places them in a random city.
                GeneralLogic.Dismiss(general);
                GeneralLogic.RandomCity(general);
            }

            return loyal;
        }

        public static int GivePeople(this City source, CityResource resource)
        {
            General administrator = source.GetLeader();
            // The leader and the resource set the Rule gain; the king and, if different, the
            // leader each gain people/20 morality, so 40 adds 2.
            int people = CoreMethod.City_AddRule(administrator, resource);
            source.RemoveResource(resource);
            source.Rule += people;

            General king = source.GetKingdom().GetKing();
            CoreMethod.General_AddMorality(king, people / 20f);
            if (king != administrator)
            {
                CoreMethod.General_AddMorality(administrator, people / 20f);
            }

            return people;
        }

        public static int SellFood(this City source, int food)
        {
            // Prices are per 100 units: selling 500 food at price 80 gives 400 gold.
            int gold = food * source.FoodSellPrice / 100;

            source.Food -= food;
            source.Gold += gold;

            return gold;
        }

        public static int BuyFood(this City source, int gold)
        {
            // Buying with 300 gold at price 150 gives 450 food.
            int food = gold * source.FoodBuyPrice / 100;

            source.Food += food;
            source.Gold -= gold;

            return food;
        }

        public static int SellTreasure(this City source, int treasure)
        {
            // Each treasure sells for a fixed 100 gold.
            int gold = treasure * 100;

            source.Treasure -= treasure;
            source.Gold += gold;

            return gold;
        }

        public static Resource Search(this City source, General searcher)
        {
            Resource res = CoreMethod.City_Search(source, searcher);
            // Only a CityResource is stored here; any other result, such as a found general, is
            // returned for the caller to handle.
            if (res != null && res is CityResource)
            {
                source.AddResource((CityResource)res);
            }

            return res;
        }

        /// <summary>
        /// Works in two steps: a city with no generals becomes unowned, and any unowned city clears
        /// its leader and sets generals still in it to Dismissed.
        /// </summary>
        public static void TryEmpty(this City city)
        {
            if (city.GetGenerals().Length == 0)
            {
                city.KingdomId = 0;
                city.LeaderId = 0;
            }

            if (city.KingdomId == 0)
            {
                city.LeaderId = 0;
                foreach (General g in city.GetGenerals())
                {
                    g.Status = GeneralStatus.Dismissed;
                }
            }
        }

        public static void Attorney(this City city)
        {
            GamePlay gp = GameData.GetGamePlay();
            Attorney a = gp.Attornery;
            General[] generals = city.GetGenerals();
            int farmTimes = a.FarmCommand;
            int commercialTimes = a.CommerialCommand;
            int devTimes = a.DevelopmentCommand;
            int disasterTimes = a.AntiDisasterCommand;

            // First throws on an empty array, so Attorney needs at least one general; the general
            // with the highest Morality does all development work.
            General leader = generals.OrderByDescending(g => g.Morality).First();

            // Each pass spends at most one command: lastCommandCount lets later options run only
            // when earlier ones spent nothing.
            while (gp.CommandCount > 0)
            {
                int lastCommandCount = gp.CommandCount;
                if (a.AutoCure)
                {
                    General injury = generals.Where(g => g.CurrentStamina < g.Stamina).OrderByDescending(g => g.ForceScore).FirstOrDefault();
                    if (injury != null && GeneralLogic.Cure(injury, true) > 0)
                    {
                        gp.CommandCount--;
                    }
                }
                if (a.AutoRecruit && lastCommandCount == gp.CommandCount)
                {
                    // The shortfall is the army capacity of all generals minus the army they hold
                    // and the city's Redif reserve.
                    int needArmy = generals.Length * GameParams.GENERAL_MAX_ARMY - generals.Sum(g => g.Army) - city.Redif;
                    if (needArmy > 0)
                    {
                        // Recruits the smaller of the shortfall and the amount City_RecruitArmy
                        // returns for current gold.
                        int cost = GameMath.Min(CoreMethod.City_RecruitArmy(city.Gold), needArmy);
                        if (city.RecruitArmy(cost) > 0)
                        {
                            // The new Redif goes to under-strength generals, highest ForceScore
                            // first, until it runs out.
                            foreach (var g in generals.Where(g => g.Army < GameParams.GENERAL_MAX_ARMY).OrderByDescending(g => g.ForceScore))
                            {
                                int rec = GameMath.Min(GameParams.GENERAL_MAX_ARMY - g.Army, city.Redif);
                                g.Army += rec;
                                city.Redif -= rec;
                                if (city.Redif <= 0)
                                {
                                    break;
                                }
                            }
                            gp.CommandCount--;
                        }
                    }
                }
                if (a.AutoStudy && lastCommandCount == gp.CommandCount)
                {
                    General student = generals.Where(g => g.Intelligence < GameParams.GENERAL_CANSTUDY_INTELLIGENCE).OrderByDescending(g => g.Force).FirstOrDefault();
                    if (student != null && GeneralLogic.Study(student) > 0)
                    {
                        gp.CommandCount--;
                    }
                }

                // Development follows a fixed order (farm, commerce, population, anti-disaster),
                // with counts from the attorney settings; a count drops even when gold is short,
                // so the loop moves on.
                if (lastCommandCount == gp.CommandCount)
                {
                    if (farmTimes > 0)
                    {
                        int fee = CoreMethod.City_DevelopmentFee(leader);
                        if (city.DevelopFarm(leader, fee) > 0)
                        {
                            gp.CommandCount--;
                        }
                        farmTimes--;
                    }
                    else if (commercialTimes > 0)
                    {
                        int fee = CoreMethod.City_DevelopmentFee(leader);
                        if (city.DevelopCommerce(leader, fee) > 0)
                        {
                            gp.CommandCount--;
                        }
                        commercialTimes--;
                    }
                    else if (devTimes > 0)
                    {
                        int fee = CoreMethod.City_DevelopmentFee(leader);
                        if (city.AddPopulation(leader, fee) > 0)
                        {
                            gp.CommandCount--;
                        }
                        devTimes--;
                    }
                    else if (disasterTimes > 0)
                    {
                        int fee = CoreMethod.City_DevelopmentFee(leader);
                        if (city.DevelopAntiDisaster(leader, fee) > 0)
                        {
                            gp.CommandCount--;
                        }
                        disasterTimes--;
                    }
                }

                // Search is the fallback and always spends a command, which ensures the loop ends;
                // a found general is recruited and paid for, and found goods are added.
                if (lastCommandCount == gp.CommandCount)
                {
                    General op = generals.OrderByDescending(g => g.Morality + g.Intelligence).First();
                    Resource res = CoreMethod.City_Search(city, op);
                    if (res is GeneralResource)
                    {
                        city.RecruitGeneral((GeneralResource)res);
                    }
                    else if (res is CityResource)
                    {
                        city.AddResource((CityResource)res);
                    }
                    gp.CommandCount--;
                }
            }
        }
    }
}
