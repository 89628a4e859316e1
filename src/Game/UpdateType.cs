namespace Game
{
    /// <summary>
    /// NO is zero, the default, so an unset value means no update.
    /// </summary>
    public enum UpdateType
    {
		//下面参数的值：
		//0 为不进行重大版本更新强制/建议   （1.3.3和1.3.4的差异）
		//1 为进行重大版本更新建议           （1.3和1.3.3的差异）
		//2 为进行重大版本更新强制           （1.2和1.3的差异）
		NO = 0,
        SUGGEST = 1,
        FORCE = 2,
    }
}
