/*
 * AI states numbered from 1; a zero value matches no member.
 */
using UnityEngine;

namespace Game
{
    public enum BattleAIStatus
    {
        Stay = 1,
        March = 2,
        Attack = 3,
        Strategy = 4,
        Flee = 5,
    }
}
