namespace Game
{
    /// <summary>
    /// Numbered 1 to 5; zero matches no formation.
    /// </summary>
    public enum FightFormat
    {
        Snake = 1,
        Goose = 2,
        Taper = 3,
        Fish = 4,
        Castle = 5,
    }
}
