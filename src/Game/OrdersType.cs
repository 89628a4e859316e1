namespace Game
{
	public enum OrdersType
	{
		/// <summary>
		/// Numbered 1 to 26 without gaps; blank lines group members, but values keep counting
		/// across groups.
		/// </summary>
		ORDER_CITY = 1,          //内政
		ORDER_FARM = 2,          //农业
		ORDER_TRADE = 3,			//商业
		ORDER_DEVELOP=4,			//开垦
		ORDER_FANGZAI=5,			//放灾
		ORDER_SEARCH=6,			//搜索
		
		ORDER_ARMY = 7,			//军事
		ORDER_BATTLE = 8,		//作战
		ORDER_INVITE = 9,			//登用
		ORDER_ZHENCHA = 10,			//侦查
		
		ORDER_APPOINT = 11,       //任命
		ORDER_DIAOPAI = 12,			//调拨
		ORDER_WAREHOUSE = 13,			//物品
		ORDER_TRANSPORT = 14,			//运输
		ORDER_GIVE = 15,			//赠与
		ORDER_XUMIN = 16,			//征用
		ORDER_STORE = 17,			//慰问
		
		ORDER_SCHOOL = 18,      //学校
		ORDER_HOSPITAL = 19,    //医院
		ORDER_SHOP = 20,			//商店
		ORDER_WEAPON = 21,			//武器屋
		ORDER_MOULUE = 22,          //策略 
		ORDER_FRIEND = 23,          //外交 
		ORDER_LIJIAN = 24,          //离间 
		ORDER_LONGLUO = 25,         //笼络 
		/// <summary>
		/// Highest value; a new order appended here would take 27.
		/// </summary>
		ORDER_SAVE = 26,            //Save
	}
}
