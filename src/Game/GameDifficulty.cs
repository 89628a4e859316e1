namespace Game
{
    /// <summary>
    /// EASY is 1, so zero is not a valid difficulty.
    /// </summary>
    public enum GameDifficulty
    {
        //难度： 1、2、3难度都是AI根据电脑的总武力智力awakenChance进行加法，差别在于自然增长的数字 永久加成百分比 和volunteerPower（新招从军武力）
        EASY = 1,
        NORMAL = 2,
        DIFFICULTY = 3,
    }
}
