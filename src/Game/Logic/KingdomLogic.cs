/*
 * Extension methods for kingdom state: the command count from the number of cities, alliances,
 * extinction, royal succession and whether a kingdom is AI. An alliance is a KingdomDiplomacy
 * entry with month counters, and an entry on either side with LeftMonths > 0 counts. Both
 * succession paths set the new king's loyalty to 100, rename the kingdom as the king's name plus
 * text 10018, and reassign the leader of the king's city.
 */
using System.Linq;
using Game.Data;
using Game.Core;
using UnityEngine;
namespace Game.Logic
{
    public static class KingdomLogic
    {
        public static int GetCommandCount(this Data.Kingdom kingdom)
        {
            return CoreMethod.Kingdom_GetCommandCount(kingdom.GetCities().Length);
        }

        public static bool AskAlliance(this Data.Kingdom kingdom, Data.Kingdom target, Data.General envoy, out CityResource requirement)
        {
            return kingdom.Kingdom_AskAlliance(target, envoy, out requirement);
        }

        public static void MakeAlliance(this Data.Kingdom kingdom, Data.Kingdom target, Data.General envoy, CityResource requirement)
        {
            // The 12-month entry is added only to this kingdom's list; IsAlliance checks both
            // lists, so one entry is enough. The price is taken from the envoy's city.
            kingdom.Diplomacies.Add(new KingdomDiplomacy { TagertKingdomId = target.Id, Type = KingdomDiplomacyType.Alliance, SignMonths = 12, LeftMonths = 12 });
            CityLogic.RemoveResource(envoy.GetCity(), requirement);
        }

        public static bool IsAlliance(this Data.Kingdom kingdom, Data.Kingdom targetKingdom)
        {
            if (targetKingdom == null)
                return false;
            return kingdom.Diplomacies.Count(d => d.TagertKingdomId == targetKingdom.Id && d.LeftMonths > 0) > 0 ||
                targetKingdom.Diplomacies.Count(d => d.TagertKingdomId == kingdom.Id && d.LeftMonths > 0) > 0;
        }

        public static void Extinct(this Data.Kingdom kingdom)
        {
            kingdom.Status = KingdomStatus.Extinct;

            // Every general flagged NotEmployed who was waiting to join this kingdom is dismissed.
            var dismissGenerals = GameData.GetAllGenerals().Where(g => g.Status == GeneralStatus.NotEmployed && g.StartMothod == GeneralStartMethod.Join && g.StartRelatedId == kingdom.Id);
            foreach (var general in dismissGenerals)
                general.Dismiss();
        }

        public static void AlterKingAuto(this Data.Kingdom kingdom)
        {
            Data.General king = kingdom.GetKing();
            if (king == null || king.Status != GeneralStatus.Employed || king.GetKingdom() != kingdom)
            {
                // The ranking gives +300 for sharing the kingdom name's first character, plus
                // Loyal*3, plus Score. A matching initial with loyalty 80 and score 50 (590) beats
                // loyalty 100 and score 100 (400). With no generals left, the kingdom goes
                // extinct.
                Data.General newKing = kingdom.GetGenerals().OrderByDescending(g => (g.Name[0] == kingdom.Name[0] ? 300 : 0) + g.Loyal * 3 + g.Score).FirstOrDefault();
                if (newKing == null)
                    kingdom.Extinct();
                else
                {
                    newKing.Loyal = 100;
                    kingdom.KingGeneralId = newKing.Id;
                    kingdom.Name = newKing.Name + GameData.GetText(10018);
                    CityLogic.AutoAssignLeader(newKing.GetCity());
                }
            }
        }

        public static void AlterKing(this Data.Kingdom kingdom, Data.General newKing)
        {
            Data.General king = kingdom.GetKing();
            // Ignores null, the current king, an unemployed general or one from another kingdom.
            // The old king's loyalty is halved.
            if (newKing != null && newKing != king && newKing.Status == GeneralStatus.Employed && newKing.GetKingdom() == kingdom)
            {
                if (king != null)
                    king.Loyal /= 2;
                newKing.Loyal = 100;
                kingdom.KingGeneralId = newKing.Id;
                kingdom.Name = newKing.Name + GameData.GetText(10018);
                CityLogic.AutoAssignLeader(newKing.GetCity());
            }
        }

        public static bool IsAI(this Data.Kingdom kingdom)
        {
            // Compares by reference with the player's kingdom.
            return kingdom != GameData.GetGamePlay().PlayerKingdom;
        }
    }
}
