/*
 * General states 0 to 3, then Dead at 9.
 */
namespace Game
{
    public enum GeneralStatus
    {
        NotStart = 0,
        Employed = 1,
        NotEmployed = 2,
        Dismissed = 3,
        Dead = 9,
    }
}
