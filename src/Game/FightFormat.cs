namespace Game
{
    /// <summary>
    /// Numbered 1 to 7; zero matches no formation.
    /// </summary>
    public enum FightFormat
    {
        Snake = 1,
        Goose = 2,
        Taper = 3,
        Fish = 4,
        Castle = 5,
        SwordMan = 6,
        Gongbing = 7,
    }
}
