/*
 * Selection modes for generals, with Single as the zero default.
 */
using System;

namespace Game
{
    public enum GeneralSelectMode
    {
        Single = 0,
        Multiple= 1,
        ArmyAdjust = 2,
    }
}
