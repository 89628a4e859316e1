/*
 * Parses an order row, where ParentID links a sub-order to its parent order; GetSubOrdersByCity
 * relies on that link.
 */
using System;

namespace Game.Data
{
    /// <summary>
    /// 游戏令
    /// </summary>
    public class GameOrder : Element
    {
        public GameOrder(string[] data)
        {
            Id = Int16.Parse(data[0]);
            ParentID = Int16.Parse(data[1]);
            Name = data[2];
            NeedCommand = Int16.Parse(data[3]);
            CommandSteps = GameData.GetIdsByData(data[4]);
            // A leading "^" is stripped and sets MajorPropertyDesc to false. Example: "^X" gives
            // MajorProperty "X" with the flag false, while "X" gives "X" with the flag true.
            if (data[5].StartsWith("^"))
            {
                this.MajorProperty = data[5].Substring(1);
                this.MajorPropertyDesc = false;
            }
            else
            {
                this.MajorPropertyDesc = true;
                this.MajorProperty = data[5];
            }
        }

        /// <summary>
        /// 父编号
        /// </summary>
        public Int16 ParentID { get; set; }

        /// <summary>
        /// 令需要的统率
        /// </summary>
        public Int16 NeedCommand { get; set; }

        /// <summary>
        /// 令的步骤
        /// </summary>
        public Int16[] CommandSteps { get; set; }

        /// <summary>
        /// 培养的主要属性
        /// </summary>
        public String MajorProperty { get; set; }

        public Boolean MajorPropertyDesc { get; set; }
    }
}
