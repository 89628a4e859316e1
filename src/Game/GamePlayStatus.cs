/*
 * Play states numbered 1 to 3; zero matches no member.
 */
namespace Game
{
    public enum GamePlayStatus
    {
        Running=1,
        LoadingGame=2,
        BattleToMain = 3,
    }
}
