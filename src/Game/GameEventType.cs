/*
 * Game event kinds numbered in blocks: 1 to 10, 21 to 26, 30, then 40 and 41. A value between
 * blocks, such as 11, names no member when cast.
 */
namespace Game
{
    /// <summary>
    /// For EDB
    /// </summary>
    public enum GameEventType
    {
        GainGold=1,
        GainFood=2,

        Flood=3,
        Drought = 4,
        Locust = 5,
        Snow = 6,

        Riot=7,

        Employment=8,
        MysticalGeneral=9,
        MysticalEquipment=10,

        AttackPlayerCity = 21,
        AttackOtherCity = 22,
        AttackSuccess = 23,
        AttackFail = 24,

        Sow=25,
        Instigate=26,

        Extinct=30,
        Win = 40,
        Lose = 41,
    }
}
