/*
 * Central static store for the game: it loads tab-separated resource tables and localized text,
 * builds the running GamePlay for a chosen scenario, and answers lookups by id over that state.
 * InitGame fills the static tables (scenarios, orders, battlefields, fightfields, text) and clears
 * the current play. StartGamePlay or LoadGamePlay then sets _gamePlay, which every kingdom, city,
 * general and equipment getter reads, so one of them must run before those getters. Saves pair a
 * JSON index file with a binary file holding the serialized GamePlay, masked byte by byte with a
 * one-byte key. Loading removes the mask, limits which types the formatter may bind, and merges
 * the scenario tables back into the loaded objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Game
{
    public static class GameData
    {
        /// <summary>
        /// Entry result whose expireTime decides IsForever; it stays null until assigned from
        /// outside this class.
        /// </summary>
        public static GameEntryResult entryResult;
        //debuglog开关
        public const bool ShowLog = true;
        //facebook分享
        public const bool OpenFaceBook = true;

        public static bool OpenPay = true;

        public static bool TimeExpire = false;
        public static bool IsForever
        {
            get
            {
                // Without an entry result nothing counts as forever. A negative expireTime means
                // no expiry, so -1 gives true while 0 or any positive time gives false.
                if (entryResult != null)
                {
                    return entryResult.expireTime < 0;
                }
                return false;
            }
        }

        #region public variables
        public static string playerUid;
        /// <summary>
        /// Relative to the process working directory, so save files land in a savedata folder
        /// beside wherever the game was started.
        /// </summary>
        public static string SAVE_PATH = ".\\" + "savedata";
        /// <summary>
        /// Maps text IDs to display strings. LoadText fills it and GetText reads it.
        /// </summary>
        private static Dictionary<int, string> GameText = new Dictionary<int, string>();
        #endregion

        #region private variables
        private const String CN_text = "text_cn";
        /// <summary>
        /// Static tables shared by every play. InitGame loads each one only while it is still null.
        /// </summary>
        private static GameScenario[] _gameScenarios;
        /// <summary>
        /// The single current play. StartGamePlay or LoadGamePlay replaces it, InitGame clears it,
        /// and the id getters below dereference it without a null check.
        /// </summary>
        private static GamePlay _gamePlay;
        private static GameOrder[] _gameOrders;

        private static List<BattleField> battleFields;
        private static List<FightField> fightFields;

        /// <summary>
        /// Prefix markers that open and close one block in the battlefield and fightfield files.
        /// The text after a start marker is the block's numeric Id.
        /// </summary>
        private const string BATTLEFIELD_DATA_START = "battlefieldstart";
        private const string BATTLEFIELD_DATA_END = "battlefieldend";
        private const string FIGHTFIELD_DATA_START = "fightfieldstart";
        private const string FIGHTFIELD_DATA_END = "fightfieldend";
        #endregion

        #region static functions

        /// <summary>
        /// Clearing _gamePlay first means any call here drops the running play, even when every
        /// static table is already loaded.
        /// </summary>
        public static void InitGame()
        {
            _gamePlay = null;

            if (_gameScenarios == null)
            {
                _gameScenarios = _getData("Data/Scenario")
                    .Select(p => new GameScenario(p)).ToArray();
            }
            if (_gameOrders == null)
            {
                _gameOrders = _getData("Data/Orders")
                    .Select(p => new GameOrder(p)).ToArray();
            }
            if (battleFields == null)
            {
                battleFields = _getBattleFieldData("Data/BattleField");
            }
            if (fightFields == null)
            {
                fightFields = _getFightFieldData("Data/FightField");
            }
            // Text loads only into an empty dictionary, because LoadText uses Dictionary.Add and
            // would throw on IDs already present.
            if (GameText.Count == 0)
                LoadText();

        }
        public static void LoadText()
        {
            // Reads the Chinese text table as JSON and deserializes it as a list of TextData. A
            // repeated ID in that list makes Dictionary.Add throw, so each ID must appear once.
            var json = AlleriaUnity.LoadText("Data/Config/" + CN_text);
            List<TextData> list = fastJSON.JSON.Instance.ToObject (json,typeof(List<TextData>)) as List<TextData>;
            for(int i= 0;i<list.Count;i++)
            {
                GameText.Add (list [i].ID, list [i].Data);
            }

        }

        public static string GetText(int id)
        {
            // A missing id logs an error and returns a readable placeholder instead of throwing;
            // for id 42 the result is "not found 42".
            if (GameText.ContainsKey(id))
            {
                return GameText[id];
            }
            UnityEngine.Debug.LogError("not found " + id + "!!!!!!!!!!!!");
            return "not found " + id;
        }
        public static void StartDemoGamePlay(short demoKingdomId = 3, short demoScenarioId = 1)
        {      
            // Runs only when no play exists, so calling it during a game does nothing. The kingdom
            // is chosen after StartGamePlay because GetKingdomById reads the new play's Kingdoms
            // list.
            if (_gamePlay == null)
            {
                GameData.InitGame();
                StartGamePlay(GameData.GetScenarioById(demoScenarioId));

                _gamePlay.PlayerKingdom = GetKingdomById(demoKingdomId);
            }
        }
        /// <summary>
        /// Writes, for each city, the generals with that CityId who are not employed, sorted by
        /// StartYear, to a fixed text file in the working directory. Each city name is printed even
        /// when no general matches.
        /// </summary>
        static void _exportGeneralList()
        {
            StringWriter w = new StringWriter();
            var cities = GetAllCities();
            var generals = GetAllGenerals();
            foreach (var city in cities)
            {
                w.WriteLine(city.Name);
                var gs = generals
                    .Where(g => g.Status != GeneralStatus.Employed && g.CityId == city.Id)
                    .OrderBy(g => g.StartYear);
                foreach (var g in gs)
                {
                    w.WriteLine(g.StartYear + " " + g.Name);
                }
            }
            File.WriteAllText("武将出仕表.txt", w.ToString());
            w.Close();
        }
        /// <summary>
        /// Like the list above, but it keeps only generals whose StartMothod is not Any. A city
        /// header is written only when at least one such general exists, and each line adds the
        /// start method's description.
        /// </summary>
        static void _exportSpecialGeneralList()
        {
            StringWriter w = new StringWriter();
            var cities = GetAllCities();
            var generals = GetAllGenerals();
            foreach (var city in cities)
            {
                var gs = generals
                    .Where(g => g.StartMothod != GeneralStartMethod.Any && g.CityId == city.Id)
                    .OrderBy(g => g.StartYear);
                if (gs.Count() > 0)
                {
                    w.WriteLine(city.Name);
                }
                foreach (var g in gs)
                {
                    w.WriteLine(g.StartYear + " " + g.Name + " " + g.StartMothod.GetDescription());
                }
            }
            File.WriteAllText("特殊武将出仕表.txt", w.ToString());
            w.Close();
        }
        /// <summary>
        /// Scenario tables live in a folder named after the id; for scenario 2, cities come from
        /// "Data/Scenario2/City". Difficulty is copied from the title screen's cached choice before
        /// the lists are filled.
        /// </summary>
        public static void StartGamePlay(GameScenario scenario)
        {
            _gamePlay = GamePlay.StartPlay(scenario);
            string path = string.Format("Data/Scenario{0}/", scenario.Id);

            _gamePlay.Difficulty = global::Title.GameDifficultyCaChe;
            _gamePlay.Cities = _getData(path + "City")
                .Select(p => new City(p)).ToList();
            _gamePlay.Kingdoms = _getData(path + "Kingdom")
                .Select(p => new Kingdom(p)).ToList();
            _gamePlay.Equipments = _getData(path + "Equipment")
                .Select(p => new Equipment(p)).ToList();
            _gamePlay.Generals = _getData(path + "General")
                .Select(p => new General(p)).ToList();
        }
        public static GamePlay GetGamePlay()
        {
            return _gamePlay;
        }

        /// <summary>
        /// For index 3 this gives save3.dat under SAVE_PATH. The matching index file differs only
        /// by its .idx extension.
        /// </summary>
        public static string GetSaveFilePath(int index)
        {
            return Path.Combine(SAVE_PATH, string.Format("save{0}.dat", index));
        }

        public static string GetSaveIndexFilePath(int index)
        {
            return Path.Combine(SAVE_PATH, string.Format("save{0}.idx", index));
        }

        /// <summary>
        /// Needs a running play with a PlayerKingdom, since the index data reads its king,
        /// difficulty, cities and generals. The summary is written as JSON to the .idx file, then
        /// the full play goes as masked binary to the .dat file.
        /// </summary>
        public static void SaveGamePlay(int index)
        {
            if (!Directory.Exists(SAVE_PATH))
            {
                Directory.CreateDirectory(SAVE_PATH);
            }
            SaveIndexData indexData = new SaveIndexData
            {
                Index = index,
                GeneralId = _gamePlay.PlayerKingdom.KingGeneralId,
                Difficulty = _gamePlay.PlayerKingdom.Difficulty,
                GameDifficulty = (int)_gamePlay.Difficulty,
                Name = _gamePlay.ScenarioName,
                Year = _gamePlay.Year,
                Month = _gamePlay.Month,
                KingdomName = _gamePlay.PlayerKingdom.Name,
				CitiesCount = _gamePlay.PlayerKingdom.GetCities().Length,
				GeneralsCount = _gamePlay.PlayerKingdom.GetGenerals().Length,
				Date = System.DateTime.Now.ToString("yyyy-MM-dd"),
                 Time = index == 0 ? GetText(10019) : System.DateTime.Now.ToString("HH:mm")
            };
			string indexJsonContent = UnityEngine.JsonUtility.ToJson(indexData);
			using (StreamWriter sw = new StreamWriter(GetSaveIndexFilePath(index)))
            {
                sw.Write(indexJsonContent);
            }
            byte[] content = GamePlayToBytes(_gamePlay);
            File.WriteAllBytes(GetSaveFilePath(index), content);
        }

        public static void AutoSaveGamePlay()
        {
            SaveGamePlay(0);
        }

        /// <summary>
        /// File.ReadAllBytes throws if the slot file is missing. After deserializing, the current
        /// scenario tables are merged back in, so the loaded objects pick up table values and rows
        /// added since the save.
        /// </summary>
        public static void LoadGamePlay(int index)
        {
            byte[] content = File.ReadAllBytes(GetSaveFilePath(index));
            _gamePlay = BytesToGamePlay(content);
            if (_gamePlay != null)
            {
				// Each table row starts with the object's id. A row whose id already exists
				// repopulates that object from the row, and a row with a new id is appended.
				// Kingdoms, cities, generals and equipment all follow this pattern.
				string path = string.Format("Data/Scenario{0}/", _gamePlay.ScenarioId);
                //势力
                var kingdomData = _getData(path + "Kingdom");
                foreach (var data in kingdomData)
                {
                    short id = short.Parse(data[0]);
                    Kingdom kingdom = GetKingdomById(id);
                    if (kingdom != null)
                    {
                        kingdom.Populate(data);
                    }
                    else
                    {
                        _gamePlay.Kingdoms.Add(new Kingdom(data));
                    }
                }
				var cityData = _getData(path + "City");
				foreach (var data in cityData)
				{
					short cityId = short.Parse(data[0]);
					City city = GetCityById(cityId);
					if (city != null)
					{
						city.Populate(data);
					}
					else
					{
						_gamePlay.Cities.Add(new City(data));
					}
				}
                var generalData = _getData(path + "General");
                foreach (var generalInfo in generalData)
                {
                    short id = short.Parse(generalInfo[0]);
                    General general = GetGeneralById(id);
                    if (general != null)
                    {
                        general.Populate(generalInfo);
                    }
                    else
                    {
                        general = new General(generalInfo);
                        _gamePlay.Generals.Add(new General(generalInfo));
                    }
                }
                //装备
                var equipmentData = _getData(path + "Equipment");
                foreach (var data in equipmentData)
                {
                    short id = short.Parse(data[0]);
                    Equipment equipment = GetEquipmentById(id);
                    if (equipment != null)
                    {
                        equipment.Populate(data);
                    }
                    else
                    {
                        _gamePlay.Equipments.Add(new Equipment(data));
                    }
                }
                // The attorney's command total is recomputed from the player kingdom on every
                // load, not taken from the save, and an attorney is created if the save has none.
                int totalCommandCount = Game.Logic.KingdomLogic.GetCommandCount(_gamePlay.PlayerKingdom);
                if (_gamePlay.Attornery == null)
                {
                    _gamePlay.Attornery = new Attorney(totalCommandCount);
                }
                else
                {
                    _gamePlay.Attornery.TotalCommand = totalCommandCount;
                }
                if (_gamePlay.CurrentMonthAttackCityIDs == null)//由于老存档此数据可能为空针对次情况
                {
                    _gamePlay.CurrentMonthAttackCityIDs = new List<short>();
                }
                //开始进入游戏
                _gamePlay.Status = GamePlayStatus.LoadingGame;
            }

        }


        /// <summary>
        /// Output layout: byte 0 is a random key and every following byte is one serialized byte
        /// XORed with it, so the result is one byte longer than the serialized data.
        /// Random.Next(1,255) excludes 255, so the key is always 1 to 254 and never zero.
        /// </summary>
        private static byte[] GamePlayToBytes(GamePlay play)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                //开始序列化
                bf.Serialize(ms, play);
                byte[] bytes = ms.ToArray();
                byte[] content = new byte[bytes.Length + 1];
				byte keyByte = (byte)new System.Random().Next(1,255);
                content[0] = keyByte;
                for (int i = 1; i <= bytes.Length; i++)
                {
                    // XOR with the same key undoes itself; with key 7, a byte 3 is stored as 4,
                    // and 4 XOR 7 gives 3 back.
                    content[i] = (byte)((bytes[i - 1]) ^ keyByte);//带密码加密存子流
                }
                return content;
            }
        }

        private static GamePlay BytesToGamePlay(byte[] content)
        {
			byte[] bytes = content;
			// A non-zero first byte is read as the key and stripped before unmasking. A zero first
			// byte makes the whole array go to the formatter unchanged, since GamePlayToBytes
			// never writes a zero key.
			if (content[0] > 0)
			{
				byte keyByte = content[0];
				bytes = new byte[content.Length - 1];
				for (int i = 0; i < bytes.Length; i++)
				{
					bytes[i] = (byte)((content[i + 1]) ^ keyByte);
				}
			}
            MemoryStream ms = new MemoryStream(bytes);
            BinaryFormatter bf = new BinaryFormatter();
            // The binder runs for every type named in the stream, so a type outside the allowed
            // set throws SerializationException before that object is built.
            bf.Binder = new SaveBinder();
            return (GamePlay)bf.Deserialize(ms);
        }

        /// <summary>
        /// A save holds only the game's own data types and the lists and primitives they keep, so
        /// any other type in the file stops the load.
        /// </summary>
        private sealed class SaveBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The type is resolved from the assembly and type names stored in the stream. A
                // name that does not resolve is rejected the same way as a type that is not
                // allowed.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !_isSaveType(type))
                {
                    throw new System.Runtime.Serialization.SerializationException("not a save type: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Arrays are checked by their element type and generics must be List&lt;&gt; with
            /// allowed arguments. Anything else needs to be primitive, string, or from GamePlay's
            /// assembly. So List&lt;short&gt; passes while a Dictionary of any kind fails, because
            /// its generic definition is not List&lt;&gt;.
            /// </summary>
            private static bool _isSaveType(Type type)
            {
                if (type.IsArray)
                {
                    return _isSaveType(type.GetElementType());
                }
                if (type.IsGenericType)
                {
                    return type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(_isSaveType);
                }
                return type.Assembly == typeof(GamePlay).Assembly || type.IsPrimitive || type == typeof(string);
            }
        }
        #endregion

        #region game param
        public static GameScenario[] GetAllScenarios()
        {
            return _gameScenarios;
        }

        public static GameScenario GetScenarioById(short id)
        {
            // Returns null when no scenario has the id. GetAllScenarios returns the stored array
            // itself, so a caller changing it changes the shared table.
            return _gameScenarios
                .Where(k => k.Id == id)
                .FirstOrDefault();
        }

        public static Kingdom[] GetAllKingdoms()
        {
            return _gamePlay.Kingdoms.ToArray();
        }
        /// <summary>
        /// Only kingdoms in Running status are kept, ordered from highest Score to lowest.
        /// </summary>
        public static Kingdom[] GetAllActiveKingdomsBySorce()
        {
			return _gamePlay.Kingdoms
				.Where(k => k.Status == KingdomStatus.Running)
				.OrderByDescending(k=>k.Score)
				.ToArray();
        }
        public static Kingdom GetKingdomById(short id)
        {
            return _gamePlay.Kingdoms
                .Where(k => k.Id == id)
                .FirstOrDefault();
        }

        public static City[] GetAllCities()
        {
            return _gamePlay.Cities.ToArray();
        }

        public static City GetCityById(short id)
        {
            return _gamePlay.Cities
                .Where(k => k.Id == id)
                .FirstOrDefault();
        }

        /// <summary>
        /// Dead generals are left out; every other status, employed or not, is returned.
        /// </summary>
        public static General[] GetAllGenerals()
        {
            return _gamePlay.Generals
                .Where(g => g.Status != GeneralStatus.Dead)
                .ToArray();
        }
        public static General[] GetAllEmployedGenerals()
        {
            return _gamePlay.Generals
                .Where(g => g.Status == GeneralStatus.Employed)
                .ToArray();
        }
        public static General GetGeneralById(short id)
        {
            return _gamePlay.Generals
                .Where(k => k.Id == id)
                .FirstOrDefault();
        }

        /// <summary>
        /// Gain methods combine as bits: a method mask with bits 1 and 4 set matches equipment
        /// whose GainMethod has bit 4, because the AND is 4, which is above 0. EquipmentType.All as
        /// the type skips the type test.
        /// </summary>
        public static Equipment[] GetEquipmentsByType(EquipmentGainMethod method, EquipmentType type = EquipmentType.All)
        {
            return _gamePlay.Equipments
                .Where(e => (e.Type == type || type == EquipmentType.All) && ((e.GainMethod & method) > 0))
                .ToArray();
        }

        public static Equipment GetEquipmentById(short id)
        {
            return _gamePlay.Equipments
                .Where(k => k.Id == id)
                .FirstOrDefault();
        }

        /// <summary>
        /// ToArray gives the caller a new array, so changing it leaves _gameOrders untouched.
        /// </summary>
        public static GameOrder[] GetAllOrders()
        {
            return _gameOrders.ToArray();
        }

        public static GameOrder[] GetTopOrders()
        {
            // Orders with ParentID 0 form the top level of the order menu tree.
            return _gameOrders
               .Where(p => p.ParentID == 0)
               .ToArray();
        }

        public static GameOrder GetOrderById(short id)
        {
            return _gameOrders
               .Where(p => p.Id == id)
               .FirstOrDefault();
        }

        /// <summary>
        /// A city whose BattleFieldId matches no loaded field gets the first field. First throws if
        /// no battlefields were loaded.
        /// </summary>
        public static BattleField GetBattleFieldByCity(City city)
        {
            BattleField battlef = battleFields.Where(k => k.Id == city.BattleFieldId).FirstOrDefault();
            if (battlef == null)
            {
                battlef = battleFields.First();
            }
            return battlef;
        }
        /// <summary>
        /// Reads blocks running from "battlefieldstartN" to "battlefieldend"; lines outside a block
        /// are skipped. Inside a block, tab-split lines set terrain, the defence castle point, or
        /// one attack entry keyed by its number.
        /// </summary>
        private static List<BattleField> _getBattleFieldData(string name)
        {
            List<BattleField> battlefs = new List<BattleField>();
            var lines = AlleriaUnity.LoadText(name).Split(LINE_SEPERATER, StringSplitOptions.RemoveEmptyEntries);
            BattleField battleField = null;
            foreach (var line in lines)
            {
                if (line.StartsWith(BATTLEFIELD_DATA_START))
                {
                    battleField = new BattleField();
                    // "battlefieldstart12" gives Id 12; text after the marker that is not a number
                    // makes short.Parse throw.
                    battleField.Id = short.Parse(line.Substring(BATTLEFIELD_DATA_START.Length));
                }
                else if (line.StartsWith(BATTLEFIELD_DATA_END))
                {
                    battlefs.Add(battleField);
                    battleField = null;
                }
                else if (battleField != null)
                {
                    var types = line.Split(DATA_SEPERATER, StringSplitOptions.RemoveEmptyEntries);
                    if (types.Length == 0)
                    {
                        continue;
                    }
                    if (types[0] == "terrain")
                    {
                        battleField.Terrain = types[1];
                    }
                    if (types[0] == "defence")
                    {
                        battleField.CastleLocation = GetPointByData(types[1]);
                        // Defenders take every point within 2 of the castle except the castle
                        // point itself.
                        var list = battleField.CastleLocation.GetAroundPoints(2).ToList();
                        list.Remove(battleField.CastleLocation);
                        battleField.DefendLocations = list.ToArray();
                    }
                    if (types[0] == "attack")
                    {
                        Point point = GetPointByData(types[2]);
                        // An attack line carries a key and then a point, and the entry stores the
                        // points within 2 of that point.
                        battleField.AttackLocations.Add(short.Parse(types[1]), point.GetAroundPoints(2));
                    }
                }
            }
            return battlefs;
        }
        #endregion

        #region fightfield
        /// <summary>
        /// Takes the first fightfield that applies to the terrain and falls back to the first
        /// loaded one. First throws if the list is empty.
        /// </summary>
        public static FightField GetFightFieldByTerrain(TerrainType terrain)
        {
            FightField fightField = fightFields.Where(f => f.ApplyTerrain(terrain)).FirstOrDefault();
            if (fightField == null)
            {
                fightField = fightFields.First();
            }
            return fightField;
        }
        /// <summary>
        /// Uses the same block scheme as the battlefield reader, with fightfield markers and an int
        /// Id.
        /// </summary>
        private static List<FightField> _getFightFieldData(string name)
        {
            List<FightField> fightFieldList = new List<FightField>();
            var lines = AlleriaUnity.LoadText(name).Split(LINE_SEPERATER, StringSplitOptions.RemoveEmptyEntries);
            FightField fightField = null;
            foreach (var line in lines)
            {
                if (line.StartsWith(FIGHTFIELD_DATA_START))
                {
                    fightField = new FightField();
                    fightField.Id = int.Parse(line.Substring(FIGHTFIELD_DATA_START.Length));
                }
                else if (line.StartsWith(FIGHTFIELD_DATA_END))
                {
                    fightFieldList.Add(fightField);
                    fightField = null;
                }
                else if (fightField != null)
                {
                    var types = line.Split(DATA_SEPERATER, StringSplitOptions.RemoveEmptyEntries);
                    if (types.Length == 0)
                    {
                        continue;
                    }
                    if (types[0] == "terrain")
                    {
                        fightField.Terrains = types[1];
                    }
                    if (types[0] == "nopass")
                    {
                        // A "nopass" line with no value gives empty arrays. The contrary set holds
                        // the same points mirrored on x through GetPointsByData's overturn flag.
                        fightField.NoPassLocations = types.Length > 1 ? GetPointsByData(types[1]) : new Point[0];
                        fightField.NoPassLocationsContrary = types.Length > 1 ? GetPointsByData(types[1], true) : new Point[0];
                    }
                    if (types[0] == "fitpass")
                    {
                        fightField.FitPassLocations = types.Length > 1 ? GetPointsByData(types[1]) : new Point[0];
                    }
                }
            }
            return fightFieldList;
        }
        #endregion

        #region tools

        /// <summary>
        /// The first line of each table is a header and is skipped, as are blank lines and lines
        /// starting with "#". Columns are split on tabs keeping empty fields, so "1\tA\t\t5"
        /// becomes four cells with an empty third. A null or empty name returns an empty list
        /// without loading anything.
        /// </summary>
        public static IEnumerable<string[]> _getData(string name)
        {
            if (string.IsNullOrEmpty(name)) {
                return new List<string[]>();
            }

            List<string[]> list;
            // A list already stored in _dataCache under this name is returned as is, without
            // reading the resource again.
            if (_dataCache.ContainsKey(name))
            {
                list = _dataCache[name];
            }
            else
            {
                var lines = AlleriaUnity.LoadText(name).Split(LINE_SEPERATER, StringSplitOptions.RemoveEmptyEntries);
                list = new List<string[]>();
                for (int i = 1; i < lines.Length; i++)
                {
                    string line = lines[i].Trim();
                    if (string.IsNullOrEmpty(line) || line.StartsWith("#"))
                    {
                        continue;
                    }
                    list.Add(line.Split(DATA_SEPERATER));
                }
            }
            return list;
        }

        /// <summary>
        /// Brackets and commas both act as separators, so "[1,2,3]" and "1,2,3" both give 1, 2, 3.
        /// Null or empty gives an empty array, and a non-numeric item throws.
        /// </summary>
        public static short[] GetIdsByData(string idsStr)
        {
            if (string.IsNullOrEmpty(idsStr))
            {
                return new short[0];
            }
            var strArrays = idsStr.Split(new char[3] { '[', ',', ']' }, StringSplitOptions.RemoveEmptyEntries);
            return strArrays.Select(short.Parse).ToArray();
        }

        public static Point GetPointByData(string pointStr)
        {
            // Only the first point is kept, so "(4,5)(6,7)" yields (4,5), and an empty string
            // yields (0,0).
            return GetPointsByData(pointStr)[0];
        }

        /// <summary>
        /// Parentheses and commas are separators and the numbers are read in x,y pairs, so
        /// "(1,2)(3,4)" gives (1,2) and (3,4). An empty input gives a single (0,0) point instead of
        /// an empty array.
        /// </summary>
        public static Point[] GetPointsByData(string pointStrs, bool isOverturn = false)
        {
            if (string.IsNullOrEmpty(pointStrs))
            {
                return new Point[] { new Point(0, 0) };
            }
            var strArrays = pointStrs.Split(new char[3] { '(', ',', ')' }, StringSplitOptions.RemoveEmptyEntries);
            var list = new List<Point>();
            for (int i = 0; i < strArrays.Length; i += 2)
			{
                if (isOverturn)
				{
                    // Overturn mirrors x as 15 minus x while y is kept, so (3,4) becomes (12,4).
                    list.Add(new Point(15 - int.Parse(strArrays[i]), int.Parse(strArrays[i + 1])));
				}
				else
				{
                    list.Add(new Point(int.Parse(strArrays[i]), int.Parse(strArrays[i + 1])));
				}
			}
            return list.ToArray();
        }
        /// <summary>
        /// 获取特殊属性
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        /// <param name="content">属性字段</param>
        /// <param name="name">属性名</param>
        /// <param name="outValue">属性值</param>
        /// <returns>是否成功找到属性</returns>
        public static bool GetSpecialProperty<T>(string content, string name, out T outValue)
        {
            // Only int, float, string and array targets are handled. For any other T, or empty
            // content or name, outValue keeps its default and the result is false.
            Type type = typeof(T);
            outValue = default(T);
            if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(name) ||
                (type != typeof(int) && type != typeof(float) && type != typeof(string) && !type.IsArray))
            {
                return false;
            }
            bool found = false;
            // Entries are separated by ";" and matched by prefix. The first trimmed entry that
            // starts with name is used, and the rest of that entry is the value, so "rate0.5,1.5"
            // read as float[] with name "rate" gives 0.5 and 1.5.
            string[] properties = content.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string pro in properties)
            {
                string entry = pro.Trim();
                if (entry.StartsWith(name))
                {
                    string valueStr = entry.Substring(name.Length);
                    if (type.IsArray)
                    {
                        Type elm = type.GetElementType();
                        if (elm == typeof(float))
                        {
                            // An empty value after the name gives an empty array; otherwise each
                            // comma-separated item is parsed, and a bad item throws.
                            outValue = (T)Convert.ChangeType(string.IsNullOrEmpty(valueStr) ? new float[0] : valueStr.Split(new char[] { ',' }).Select(float.Parse).ToArray(), type);
                        }
                        else if (elm == typeof(int))
                        {
                            outValue = (T)Convert.ChangeType(string.IsNullOrEmpty(valueStr) ? new int[0] : valueStr.Split(new char[] { ',' }).Select(int.Parse).ToArray(), type);
                        }
                        else if (elm == typeof(string))
                        {
                            outValue = (T)Convert.ChangeType(string.IsNullOrEmpty(valueStr) ? new string[0] : valueStr.Split(new char[] { ',' }), type);
                        }
                    }
                    else if (type == typeof(int))
                    {
                        outValue = (T)Convert.ChangeType(int.Parse(valueStr), type);
                    }
                    else if (type == typeof(float))
                    {
                        outValue = (T)Convert.ChangeType(float.Parse(valueStr), type);
                    }
                    else
                    {
                        outValue = (T)Convert.ChangeType(valueStr, type);
                    }
                    found = true;
                    break;
                }
            }
            return found;
        }

        #endregion


        /// <summary>
        /// Order ids above ORDER_SAVE's value, and any id without a case below, share text 10280
        /// formatted with the order's name. Each listed order type maps to its own fixed text id
        /// from 10350 to 10375.
        /// </summary>
        public static string GetOrdersText(GameOrder gameOrder)
        {
			if((int)OrdersType.ORDER_SAVE < gameOrder.Id)
			{
				return string.Format(GameData.GetText(10280), gameOrder.Name);
			}
			switch ((OrdersType)gameOrder.Id)
			{
				case OrdersType.ORDER_CITY:
					return GameData.GetText(10350);
				case OrdersType.ORDER_FARM:
					return GameData.GetText(10351);
				case OrdersType.ORDER_TRADE:
					return GameData.GetText(10352);
				case OrdersType.ORDER_DEVELOP:
					return GameData.GetText(10353);
				case OrdersType.ORDER_FANGZAI:
					return GameData.GetText(10354);
				case OrdersType.ORDER_SEARCH:
					return GameData.GetText(10355);
				case OrdersType.ORDER_ARMY:
					return GameData.GetText(10356);
				case OrdersType.ORDER_BATTLE:
					return GameData.GetText(10357);
				case OrdersType.ORDER_INVITE:
					return GameData.GetText(10358);
				case OrdersType.ORDER_ZHENCHA:
					return GameData.GetText(10359);
				case OrdersType.ORDER_APPOINT:
					return GameData.GetText(10360);
				case OrdersType.ORDER_DIAOPAI:
					return GameData.GetText(10361);
				case OrdersType.ORDER_WAREHOUSE:
					return GameData.GetText(10362);
				case OrdersType.ORDER_TRANSPORT:
					return GameData.GetText(10363);
				case OrdersType.ORDER_GIVE:
					return GameData.GetText(10364);
				case OrdersType.ORDER_XUMIN:
					return GameData.GetText(10365);
				case OrdersType.ORDER_STORE:
					return GameData.GetText(10366);
				case OrdersType.ORDER_SCHOOL:
					return GameData.GetText(10367);
				case OrdersType.ORDER_HOSPITAL:
					return GameData.GetText(10368);
				case OrdersType.ORDER_SHOP:
					return GameData.GetText(10369);
				case OrdersType.ORDER_WEAPON:
					return GameData.GetText(10370);
				case OrdersType.ORDER_MOULUE:
					return GameData.GetText(10371);
				case OrdersType.ORDER_FRIEND:
					return GameData.GetText(10372);
				case OrdersType.ORDER_LIJIAN:
					return GameData.GetText(10373);
				case OrdersType.ORDER_LONGLUO:
					return GameData.GetText(10374);
				case OrdersType.ORDER_SAVE:
					return GameData.GetText(10375);
				default:
					return string.Format(GameData.GetText(10280),gameOrder.Name);
			}
        }
        #region static variables
        /// <summary>
        /// Columns in the resource tables are tab-separated.
        /// </summary>
        private static readonly char[] DATA_SEPERATER = new char[] { '\t' };

        /// <summary>
        /// Splitting on both CR and LF with empty entries removed lets files with either line
        /// ending parse the same way.
        /// </summary>
        private static readonly char[] LINE_SEPERATER = new char[] { '\n', '\r' };

        /// <summary>
        /// Holds parsed rows by resource name; _getData returns the stored list whenever the name
        /// is a key here.
        /// </summary>
        private static Dictionary<string, List<string[]>> _dataCache = new Dictionary<string, List<string[]>>();
        #endregion
    }
}
