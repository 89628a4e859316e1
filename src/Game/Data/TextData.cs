namespace Game.Data
{
    /// <summary>
    /// One localised text entry looked up by ID.
    /// </summary>
    public class TextData
    {
        public int ID;//Text ID
        public string Data;//文本数据
    }
}
