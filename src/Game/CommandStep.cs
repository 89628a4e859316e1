/*
 * Steps of a command flow, stored as short and grouped by tens. The 10s select own cities, the 20s
 * other cities, the 30s own generals, 40 other generals, the 50s gold, food or treasure, 60
 * equipment, and the 70s other selections. The 80s handle results and battle start, and 90 to 92
 * run from confirmation to result. Save is 98, Exit is 99 and None is -1.
 */
namespace Game
{
    public enum CommandStep : short
    {
        None = -1,

        SelectOrder = 0,

        SelectSelfCity = 10,
        SelectSelfConnectedCity = 11,
        SelectSelfCityWithoutSelf = 12,

        SelectOtherCity = 20,
        SelectAttackableCity = 21,
        SelectOtherKingdomCity = 22,
        SelectOtherKingdomConnectedCity = 23,

        SelectSelfGeneral = 30,
        SelectSelfGenerals = 31,
        SelectSelfGeneralWithArmy = 32,
        SelectSelfLeaderForArmy = 33,

        SelectOtherGeneral = 40,

        SelectGoldFood = 50,
        SelectGold = 51,
        SelectFood = 52,
        SelectTreasure = 53,
        SelectGoldFoodTreasure = 54,

        SelectEquipment = 60,

        SelectRecruiment = 70,
        SelectKingdom = 71,
        SelectAttorney = 72,

        SelectHandleResult = 80,
        SelectStartBattle = 81,

        Confirmation = 90,
        Processing = 91,
        Result = 92,

        Save = 98,
        Exit = 99,
    }
}
