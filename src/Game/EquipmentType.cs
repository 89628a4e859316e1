/*
 * EquipmentGainMethod is a Flags enum of powers of two, so gain methods combine bitwise;
 * EquipmentType uses 0 for All.
 */
using UnityEngine;
using System;

namespace Game
{
    [Flags]
    public enum EquipmentGainMethod
    {
        City = 1,
        BattleField = 2,
        General = 4,
        Rand = 8,
    }

    public enum EquipmentType
    {
        All = 0,

        Blade = 1,
        Sword = 2,
        Spear = 3,
        Armor = 4,
    }
}
