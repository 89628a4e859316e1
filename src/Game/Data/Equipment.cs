/*
 * Builds an equipment item from a string row. Unlike City and General, Populate overwrites every
 * field on each call. Only the prices, property and weight are serialized. Type, gain method,
 * feature text, extra properties and visibility are restored only by running Populate again after
 * a load.
 */
using System;

namespace Game.Data
{
	/// <summary>
	/// 装备
	/// </summary>
	[Serializable]
	public class Equipment : Element
	{
        public Equipment(string[] data)
        {
            Id = Int16.Parse(data[0]);
            Populate(data);
        }


		public void Populate(string[] data)
		{
            Name = data[1];
			// Column 2 is the player's price and column 3 the AI's price.
			playerPrice = Int32.Parse(data[2]);
			aIPrice = Int32.Parse(data[3]);
			property = Int32.Parse(data[4]);
			weight = Int32.Parse(data[5]);
			// Columns 6 and 7 are integer codes cast straight to their enums.
			type = (EquipmentType)int.Parse(data[6]);
			gainMethod = (EquipmentGainMethod)Int32.Parse(data[7]);
			feature = data[8];
			extraProperties = data[9];
            // Every Populate call makes the item visible again.
            visible = true;
        }

        /// <summary>
        /// 购买金额
        /// </summary>
        public Int32 PlayerPrice { get { return playerPrice; } }

        /// <summary>
        /// 购买金额
		/// 金额/2
        /// </summary>
        public Int32 AIPrice { get { return aIPrice; } }

        /// <summary>
        /// 属性
        /// </summary>
        public Int32 Property { get { return property; } }

        /// <summary>
        /// 重量
        /// </summary>
        public Int32 Weight { get { return weight; } }

        /// <summary>
        /// 类型
        /// </summary>
        public EquipmentType Type { get { return type; } }

        /// <summary>
        /// 入手地点
        /// </summary>
        public EquipmentGainMethod GainMethod { get { return gainMethod; } }

        /// <summary>
        /// 特殊效果
        /// </summary>
        public String Feature { get { return feature; } }

        /// <summary>
        /// 附加属性
        /// </summary>
        public String ExtraProperties { get { return extraProperties; } }

        /// <summary>
        /// 是否可见
		/// 已经购添购的物品不可见
        /// </summary>
        public bool Visiable { get { return visible; } set { visible = value; } }

        /// <summary>
        /// 防具
        /// </summary>
        public bool isArmor { get { return type == EquipmentType.Armor; } }

        int playerPrice;
        int aIPrice;
        int property;
        int weight;
		/// <summary>
		/// The fields marked [NonSerialized] from here down are empty after deserialization until
		/// Populate runs.
		/// </summary>
		[NonSerialized]
        EquipmentType type;
		[NonSerialized]
        EquipmentGainMethod gainMethod;
		[NonSerialized]
        String feature;
		[NonSerialized]
        String extraProperties;
		[NonSerialized]
        short cityId;
		[NonSerialized]
        bool visible;
	}


}
