/*
 * Fight strategies with Chinese Description labels, numbered 0 to 6; None is the zero default, so
 * an unset field reads as None.
 */
using UnityEngine;
using System.ComponentModel;

namespace Game
{
    public enum FightStrategy
    {
        [Description("无")]
        None = 0,
        [Description("束缚")]
        Stop = 1,
        [Description("单挑")]
        Challenge = 2,
        [Description("强弩")]
        LongBow = 3,
        [Description("士气向上")]
        Raise = 4,
        [Description("火箭")]
        FireArrow = 5,
        [Description("爆炎")]
        Bomb = 6,
    }
}
