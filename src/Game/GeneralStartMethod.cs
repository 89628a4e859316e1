/*
 * Ways a general starts, each with a Chinese Description label; Any is 0.
 */
using System.ComponentModel;

namespace Game
{
	public enum GeneralStartMethod
	{
		[Description("任意")]
	    Any = 0,
		[Description("跟随")]
		Folllow = 1,
		[Description("说服")]
		Persuade = 2,
		[Description("加盟")]
		Join = 3,
		[Description("特殊")]
		Special = 4,
	}
}
