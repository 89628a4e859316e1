/*
 * Holds the state of one order issued from a city: the order definition, the acting general, the
 * chosen targets, the resource amounts, and the texts shown before and after it runs. The
 * CommandLogic extensions fill these fields in Init, Prepare and Perform and read them back
 * between those calls, so one instance is carried through the whole sequence.
 */
using Game.Data;

namespace Game.Logic {
    public class Command {
        public Command(Game.Data.City city, Game.Data.GameOrder order)
        {
            NeedGeneralFilter = GeneralFilter.All;
            Order = order;
            CurrentCity = city;
            CurrentStepIndex = -1;
            CurrentGeneral = city.GetLeader();
        }

        /// <summary>
        /// 命令的定义
        /// </summary>
        public Game.Data.GameOrder Order
        {
            get;
            set;
        }


        /// <summary>
        /// 当前命令步骤的索引
        /// </summary>
        public short CurrentStepIndex
        {
            get;
            set;
        }


        public CommandStep CurrentStep
        {
            get
            {
                // Before any step is chosen, the index is the -1 set by the constructor, and the
                // cast of -1 is returned as a marker instead of reading the array.
                return CurrentStepIndex >= 0 ? (CommandStep)Order.CommandSteps[CurrentStepIndex] : (CommandStep)(-1);
            }
        }


        /// <summary>
        /// 是否已经完成了所有步骤
        /// </summary>
        public bool Completed
        {
            get
            {
                // True once the index reaches the last step. With three steps it is true at index
                // 2, and with an empty step array it is already true at the initial -1.
                return Order.CommandSteps.Length - 1 == CurrentStepIndex;
            }
        }


        /// <summary>
        /// 执行命令的城市
        /// </summary>
        public Game.Data.City CurrentCity
        {
            get;
            set;
        }


        /// <summary>
        /// 执行的人物
        /// </summary>
        public Game.Data.General CurrentGeneral
        {
            get;
            set;
        }


        public Game.Data.City TargetCity
        {
            get;
            set;
        }


        public Game.Data.General TargetGeneral
        {
            get;
            set;
        }


        public Game.Data.General[] TargetGenerals
        {
            get;
            set;
        }


        public GeneralFilter NeedGeneralFilter
        {
            get;
            set;
        }


        public Game.Data.Kingdom TargetKingdom
        {
            get;
            set;
        }


        public Game.Data.Equipment TargetEquipment
        {
            get;
            set;
        }


        public EquipmentType TargetEquipmentType
        {
            get;
            set;
        }


        public int NeedGold
        {
            get;
            set;
        }


        public int NeedFood
        {
            get;
            set;
        }


        public int NeedTreasure
        {
            get;
            set;
        }


        public int NeedArmy
        {
            get;
            set;
        }


        /// <summary>
        /// Set by Perform at its start. Orders 6 and 23 set it back to false after their first pass
        /// so that a second Perform call can finish them.
        /// </summary>
        public bool Performed
        {
            get;
            set;
        }


        /// <summary>
        /// Carries a value between passes: a Resource for order 6 and a CityResource cost for order
        /// 23. For order 8 against a city whose KingdomId is 0, it holds a Battle.
        /// </summary>
        public object Result
        {
            get;
            set;
        }


        public string Description
        {
            get;
            set;
        }


        public string ResultDescription
        {
            get;
            set;
        }
    }
}
