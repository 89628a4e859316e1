/*
 * Public-field record summarising one save entry; nothing here fills it, checks it or stores it.
 */
namespace Game {

    public class SaveIndexData {
        public int Index;
        public short GeneralId;
        public short Difficulty;
        public string Name;
        public short Year;
        public short Month;
        public string KingdomName;
        public int CitiesCount;
        public int GeneralsCount;
        public string Date;
        public string Time;
        public int GameDifficulty;
    }
}
