/*
 * Holders for what a deal offers or costs. It is either a general with a recruitment fee, or
 * amounts of city gold, food and treasure. Empty is one shared instance of the base type.
 * CityResource text shows only positive amounts, using localised formats joined with commas, and +
 * builds a new instance that adds each field.
 */
using System.Collections.Generic;

using Game.Data;

namespace Game.Logic
{
    public class Resource
    {
        public static readonly Resource Empty = new Resource();
    }

    public class GeneralResource : Resource
    {
        public General General
        {
            get;
            set;
        }
        public int RecruitmentFee
        {
            get;
            set;
        }
        public override string ToString()
        {
            return GameData.GetText(10136) + General.Name;
        }
    }

    public class CityResource : Resource
    {
        public int Gold
        {
            get;
            set;
        }

        public int Food
        {
            get;
            set;
        }

        public int Treasure
        {
            get;
            set;
        }

        public override string ToString()
        {
            List<string> strs = new List<string>();
            if (Food > 0)
                strs.Add(string.Format(GameData.GetText(10137), Food));
            if (Gold > 0)
                strs.Add(string.Format(GameData.GetText(10138), Gold));
            if (Treasure > 0)
                strs.Add(string.Format(GameData.GetText(10139), Treasure));
            // All amounts zero or less give an empty string.
            return string.Join(",", strs.ToArray());
        }

        public bool IsNothing()
        {
            // Tests the sum, so Gold 5 with Food -5 also counts as nothing.
            return Gold + Food + Treasure == 0;
        }

        public static CityResource operator +(CityResource lsrc, CityResource rsrc)
        {
            return new CityResource { Gold = lsrc.Gold + rsrc.Gold, Food = lsrc.Food + rsrc.Food, Treasure = lsrc.Treasure + rsrc.Treasure };
        }
    }
}
