/*
 * Turns a Command into game effects in three stages, each a switch on the order's Id. Init checks
 * whether the city may issue the order at all, throwing a GameException with a numbered text when
 * it may not, and presets filters, equipment type or acting general. Prepare computes costs and
 * builds the confirmation Description, and Perform applies the effect, writes ResultDescription
 * and deducts the order's command points. Orders 6 and 23 run Perform twice and keep their state
 * in Command.Result between passes. Ids without a case get no Init checks, only the command-cost
 * line in Prepare, and a generic result text in Perform.
 */
using System.Linq;
using Game.Data;

namespace Game.Logic {
    public static class CommandLogic
    {


        /// <summary>
        /// 初始化
        /// </summary>
        public static void Init(this Command command)
        {
            // There is no guard here, so calling Init again re-runs the checks against the city's
            // current values and can overwrite a filter or the acting general set since.
            _init(command);
        }


        /// <summary>
        /// 执行
        /// </summary>
        public static void Perform(this Command command)
        {
            // A command already marked performed returns at once. The two-pass orders clear the
            // flag themselves so they can be run a second time.
            if (command.Performed) return;
            _perform(command);
        }


        /// <summary>
        /// 准备们
        /// </summary>
        public static void Prepare(this Command command)
        {
            // Prepare reads TargetCity, TargetGenerals, TargetGeneral, TargetKingdom and
            // TargetEquipment, which neither Init nor Prepare assigns, so these must be set first.
            // It can throw for orders 16, 18, 24, 25, 21 and 32 to 35.
            _prepare(command);
        }


        static void _init(Command command)
        {
            // Every case ends with goto default, which returns, so these cases only validate and
            // preset. An exception here stops the order before any cost is computed.
            switch (command.Order.Id)
            {
                case 2:
                case 3:
                case 4:
                case 5:
                    // Orders 2 to 5 share this block. Each of the four limit checks applies only
                    // to its own id, while the gold floor below applies to all four.
                    if (command.CurrentCity.Farm >= GameParams.CITY_MAX_DEVELOPMENT && command.Order.Id == 2)
                    {
                        throw new GameException(GameData.GetText(10020));
                    }

                    if (command.CurrentCity.Commerce >= GameParams.CITY_MAX_DEVELOPMENT && command.Order.Id == 3)
                    {
                        throw new GameException(GameData.GetText(10021));
                    }

                    if (command.CurrentCity.AntiDisaster >= GameParams.CITY_MAX_ANTIDISASTER && command.Order.Id == 5)
                    {
                        throw new GameException(GameData.GetText(10022));
                    }

                    if (command.CurrentCity.Population >= GameParams.CITY_MAX_POPULATION && command.Order.Id == 4)
                    {
                        throw new GameException(GameData.GetText(10023));
                    }

                    // A city with less than 26 gold is refused for every development order, before
                    // the actual fee is known.
                    if (command.CurrentCity.Gold < 26)
                    {
                        throw new GameException(GameData.GetText(10024));
                    }

                    goto default;

                case 8:
                    // Refused when every connected city belongs to this city's kingdom, including
                    // when there are no connected cities at all.
                    if (command.CurrentCity.GetConnectedCities().Where(c => c.KingdomId != command.CurrentCity.KingdomId).Count() == 0)
                    {
                        throw new GameException(GameData.GetText(10025));
                    }

                    goto default;

                case 9:
                    // NeedArmy is the recruit count offered. Below 20 gold it is 0, which Prepare
                    // and Perform turn into their alternative texts; otherwise the count is
                    // derived from the city's whole gold, and Prepare sets the shown fee to
                    // NeedArmy / 5.
                    if (command.CurrentCity.Gold < 20)
                    {
                        command.NeedArmy = 0;
                    }
                    else
                    {
                        command.NeedArmy = Game.Core.CoreMethod.City_RecruitArmy(command.CurrentCity.Gold);
                    }

                    goto default;

                case 11:
                    // The king's own city cannot change its leader with this order, and a city
                    // with only one general is refused as well.
                    if (command.CurrentCity.LeaderId == command.CurrentCity.GetKingdom().KingGeneralId)
                    {
                        throw new GameException(GameData.GetText(10026));
                    }

                    if (command.CurrentCity.GetGenerals().Length == 1)
                    {
                        throw new GameException(GameData.GetText(10027));
                    }

                    command.NeedGeneralFilter = GeneralFilter.WithoutLeader;
                    goto default;

                case 16:
                    if (command.CurrentCity.Rule >= GameParams.CITY_MAX_RULE)
                    {
                        throw new GameException(GameData.GetText(10028));
                    }

                    // Relief is refused only when both gold and food are at or below zero. Prepare
                    // later rejects a relief amount that holds nothing.
                    if (command.CurrentCity.Gold <= 0 && command.CurrentCity.Food <= 0)
                    {
                        throw new GameException(GameData.GetText(10029));
                    }

                    goto default;

                case 18:
                    // The same filter is stored for choosing the student, so this check and the
                    // later choice agree.
                    if (command.CurrentCity.GetGenerals().FilterGenerals(GeneralFilter.IntelligenceCanStudy).Count() == 0)
                    {
                        throw new GameException(GameData.GetText(10030));
                    }
                    command.NeedGeneralFilter = GeneralFilter.IntelligenceCanStudy;
                    goto default;

                case 19:
                    // The cure fee is fixed here rather than in Prepare, which only displays it.
                    // The city must afford the fee and hold at least one wounded general.
                    command.NeedGold = Game.Core.CoreMethod.General_CureFee();
                    if (command.CurrentCity.Gold < command.NeedGold)
                    {
                        throw new GameException(GameData.GetText(10031));
                    }

                    if (command.CurrentCity.GetGenerals().FilterGenerals(GeneralFilter.Wounded).Count() == 0)
                    {
                        throw new GameException(GameData.GetText(10032));
                    }
                    command.NeedGeneralFilter = GeneralFilter.Wounded;

                    goto default;


                case 26:
                    // The acting general becomes the king of the player's kingdom, not of the
                    // city's kingdom.
                    command.CurrentGeneral = GameData.GetGamePlay().PlayerKingdom.GetKing();
                    goto default;

                case 27:
                case 28:
                    if (command.CurrentCity.GetGenerals().FilterGenerals(GeneralFilter.LoyalCanReward).Count() == 0)
                    {
                        throw new GameException(GameData.GetText(10033));
                    }
                    // Orders 27 and 28 share the loyalty check but need different resources: gold
                    // for 27 and treasure for 28.
                    if (command.Order.Id == 27 && command.CurrentCity.Gold <= 0)
                    {
                        throw new GameException(GameData.GetText(10034));
                    }

                    if (command.Order.Id == 28 && command.CurrentCity.Treasure <= 0)
                    {
                        throw new GameException(GameData.GetText(10035));
                    }

                    command.NeedGeneralFilter = GeneralFilter.LoyalCanReward;
                    goto default;

                case 29:
                    if (command.CurrentCity.Food <= 0)
                    {
                        throw new GameException(GameData.GetText(10036));
                    }
                    goto default;

                case 30:
                    if (command.CurrentCity.Gold <= 0)
                    {
                        throw new GameException(GameData.GetText(10037));
                    }
                    goto default;
                case 31:
                    if (command.CurrentCity.Treasure <= 0)
                    {
                        throw new GameException(GameData.GetText(10038));
                    }

                    goto default;


                case 32:
                    // Orders 32 to 35 each fix one equipment type. Their price check happens in
                    // Prepare, once TargetEquipment is chosen.
                    command.TargetEquipmentType = EquipmentType.Blade;
                    goto default;

                case 33:
                    command.TargetEquipmentType = EquipmentType.Sword;
                    goto default;

                case 34:
                    command.TargetEquipmentType = EquipmentType.Spear;
                    goto default;

                case 35:
                    command.TargetEquipmentType = EquipmentType.Armor;
                    goto default;
                case 36:
                    // Resets the acting general to the city's current leader, overriding any
                    // general assigned after construction.
                    command.CurrentGeneral = command.CurrentCity.GetLeader();
                    goto default;

                // Ids with no case, and every case above through goto, end here with no further
                // effect.
                default:
                    return;
            }
        }


        static void _prepare(Command command)
        {
            // Unlike _init, cases here end with break, so the command-cost line after the switch
            // is appended for every order.
            switch (command.Order.Id)
            {
                case 2:
                    // The four development orders charge the same fee, computed from the acting
                    // general; they differ only in the text.
                    command.NeedGold = Game.Core.CoreMethod.City_DevelopmentFee(command.CurrentGeneral);
                    command.Description = string.Format(GameData.GetText(10039), GameUI.FormatDanger(command.NeedGold));
                    break;
                case 3:
                    command.NeedGold = Game.Core.CoreMethod.City_DevelopmentFee(command.CurrentGeneral);
                    command.Description = string.Format(GameData.GetText(10040), GameUI.FormatDanger(command.NeedGold));
                    break;
                case 5:
                    command.NeedGold = Game.Core.CoreMethod.City_DevelopmentFee(command.CurrentGeneral);
                    command.Description = string.Format(GameData.GetText(10041), GameUI.FormatDanger(command.NeedGold));
                    break;
                case 4:
                    command.NeedGold = Game.Core.CoreMethod.City_DevelopmentFee(command.CurrentGeneral);
                    command.Description = string.Format(GameData.GetText(10042), GameUI.FormatDanger(command.NeedGold));
                    break;

                case 6:
                    // The text is replaced only before the search has run. After the first Perform
                    // pass, the Description written there, with any recruitment fee, is kept and
                    // gets the cost line appended.
                    if (command.Result == null)
                    {
                        command.Description = GameData.GetText(10043);
                    }

                    break;

                case 8:
                    // The generals sent, the food, the gold and the target city are read as
                    // already chosen; only the number of generals, from TargetGenerals.Length,
                    // appears in the text.
                    command.Description = string.Format(GameData.GetText(10044), GameUI.FormatSuccess(command.CurrentGeneral.Name), GameUI.FormatSuccess(command.TargetGenerals.Length), GameUI.FormatSuccess(command.NeedFood), GameUI.FormatSuccess(command.NeedGold), GameUI.FormatSuccess(command.TargetCity.Name));

                    break;
                case 9:
                    // Integer division: 137 recruits give a shown fee of 27 gold, and fewer than 5
                    // recruits give a shown fee of 0.
                    command.NeedGold = command.NeedArmy / 5;
                    command.Description = command.NeedArmy > 0 ? string.Format(GameData.GetText(10045), GameUI.FormatSuccess(command.NeedGold), GameUI.FormatSuccess(command.NeedArmy)) : GameData.GetText(10046);

                    break;

                case 10:
                    command.Description = GameData.GetText(10047);
                    break;
                case 11:
                    command.Description = string.Format(GameData.GetText(10048), GameUI.FormatPropertyForMessage(command.CurrentGeneral.Loyal));

                    break;

                case 12:
                    command.Description = string.Format(GameData.GetText(10049), GameUI.FormatSuccess(command.CurrentCity.Name), GameUI.FormatSuccess(command.TargetGenerals[0].Name), GameUI.FormatSuccess(command.TargetGenerals.Length), GameUI.FormatSuccess(command.TargetCity.Name));
                    // When the move takes every general in the city, a warning naming the city is
                    // added on a new line.
                    if (command.CurrentCity.GetGenerals().Length == command.TargetGenerals.Length)
                    {
                        command.Description += "\n" + GameUI.FormatDanger(string.Format(GameData.GetText(10050), command.CurrentCity.Name));
                    }

                    break;

                case 14:
                    // Only the amounts are gathered here. Perform builds the same CityResource
                    // again for the actual delivery.
                    CityResource delivery = new CityResource { Food = command.NeedFood, Gold = command.NeedGold, Treasure = command.NeedTreasure };
                    command.Description = string.Format(GameData.GetText(10051), GameUI.FormatSuccess(delivery), GameUI.FormatSuccess(command.TargetCity.Name));

                    break;

                case 16:
                    CityResource relief = new CityResource { Food = command.NeedFood, Gold = command.NeedGold };
                    // A relief that IsNothing reports as empty is rejected here, even though Init
                    // allowed the order.
                    if (relief.IsNothing()) { throw new GameException(GameData.GetText(10052)); }

                    command.Description = string.Format(GameData.GetText(10053), GameUI.FormatSuccess(relief), GameUI.FormatSuccess(command.CurrentCity.Name));

                    break;

                case 18:
                    // The study fee depends on the chosen student, so it is only known here, after
                    // Init has checked that some candidate exists.
                    command.NeedGold = Game.Core.CoreMethod.General_StudyFee(command.CurrentGeneral);
                    if (command.CurrentCity.Gold < command.NeedGold) { throw new GameException(GameData.GetText(10054)); }

                    command.Description = string.Format(GameData.GetText(10055), GameUI.FormatDanger(command.NeedGold), GameUI.FormatSuccess(command.CurrentGeneral.Name));

                    break;

                case 19:
                    command.Description = string.Format(GameData.GetText(10056), GameUI.FormatDanger(command.NeedGold), GameUI.FormatSuccess(command.CurrentGeneral.Name));
                    break;

                case 23:
                    command.Description = string.Format(GameData.GetText(10057), GameUI.FormatSuccess(command.TargetKingdom.Name));

                    break;
                case 24:
                case 25:
                    // Both orders refuse a king as target. The order's own Name fills the first
                    // placeholder, so one text serves both.
                    if (command.TargetGeneral.IsKing)
                    {
                        throw new GameException(GameData.GetText(10058));
                    }

                    command.Description = string.Format(GameData.GetText(10059), command.Order.Name, GameUI.FormatSuccess(command.TargetCity.Name), GameUI.FormatSuccess(command.TargetGeneral.Name));

                    break;

                case 26:
                    command.Description = GameData.GetText(10060);
                    break;

                case 27:
                    command.Description = string.Format(GameData.GetText(10061), GameUI.FormatDanger(command.NeedGold));
                    break;

                case 28:
                    command.Description = string.Format(GameData.GetText(10062), GameUI.FormatDanger(command.NeedTreasure));
                    break;
                case 29:
                    command.Description = string.Format(GameData.GetText(10063), GameUI.FormatDanger(command.NeedFood));
                    break;

                case 30:
                    command.Description = string.Format(GameData.GetText(10064), GameUI.FormatDanger(command.NeedGold));
                    break;

                case 31:
                    command.Description = string.Format(GameData.GetText(10065), GameUI.FormatDanger(command.NeedTreasure));
                    break;

                case 21:
                case 32:
                case 33:
                case 34:
                case 35:
                    // Buying equipment, including order 21, which Init does not preset, compares
                    // the city's gold with the item's PlayerPrice.
                    if (command.CurrentCity.Gold < command.TargetEquipment.PlayerPrice)
                    {
                        throw new GameException(GameData.GetText(10066));
                    }

                    command.Description = string.Format(GameData.GetText(10067), GameUI.FormatDanger(command.TargetEquipment.PlayerPrice), GameUI.FormatSuccess(command.TargetEquipment.Name));
                    break;

                case 36:
                    command.Description = string.Format(GameData.GetText(10068), GameUI.FormatSuccess(command.CurrentCity.Name));
                    break;
            }


            // Appended for every order after the switch. Because C# treats a null string as empty
            // in concatenation, orders without a case get only this line, starting with a newline.
            if (command.Order.NeedCommand > 0)
            {
                command.Description += "\n" + string.Format(GameData.GetText(10069), GameUI.FormatDanger(command.Order.NeedCommand));
            }
            else
            {
                command.Description += "\n" + GameData.GetText(10070);
            }
        }


        /// <summary>
        /// 执行
        /// </summary>
        static void _perform(Command command)
        {
            // rest decides whether the order's command points are deducted at the end. Only the
            // second passes of orders 6 and 23 clear it.
            bool rest = true;

            // Set before the switch, so a GameException thrown below still leaves the command
            // marked performed.
            command.Performed = true;

            General general = command.CurrentGeneral;
            GameOrder order = command.Order;
            City city = command.CurrentCity;
            GamePlay gamePlay = GameData.GetGamePlay();

            short id = command.Order.Id;
            int score = 0;
            switch (id)
            {
                case 2:
                case 3:
                case 5:
                    // Orders 2, 3 and 5 share one result text and differ only in which city method
                    // spends NeedGold. Each method returns the gain shown as score.
                    if (id == 2)
                    {
                        score = city.DevelopFarm(general, command.NeedGold);
                    }
                    if (id == 3)
                    {
                        score = city.DevelopCommerce(general, command.NeedGold);
                    }
                    if (id == 5)
                    {
                        score = city.DevelopAntiDisaster(general, command.NeedGold);
                    }

                    command.ResultDescription = string.Format(GameData.GetText(10071), city.Name, order.Name, GameUI.FormatSuccess(score));
                    break;

                case 4:
                    // Order 4 uses its own text, filled with the city name and the population
                    // gain.
                    score = city.AddPopulation(general, command.NeedGold);

                    command.ResultDescription = string.Format(GameData.GetText(10072), city.Name, GameUI.FormatSuccess(score));

                    break;

                case 6:
                    if (command.Result == null)
                    {
                        // First pass: search the city with the acting general and store whatever
                        // comes back, Resource.Empty included, so the next call takes the other
                        // branch.
                        Resource res = city.Search(general);
                        command.Result = res;
                        if (ReferenceEquals(res, Resource.Empty))
                        {
                            command.ResultDescription = GameData.GetText(10073);
                        }
                        else
                        {
                            command.ResultDescription = string.Format(GameData.GetText(10074), GameUI.FormatSuccess(res));
                        }

                        // When a general was found, the confirmation Description is rewritten to
                        // offer the recruitment, adding the fee only when it is positive.
                        if (res is GeneralResource)
                        {
                            GeneralResource gRes = res as GeneralResource;
                            command.Description = string.Format(GameData.GetText(10075), GameUI.FormatSuccess(command.Result));
                            if (gRes.RecruitmentFee > 0)
                            {
                                command.Description += string.Format(GameData.GetText(10076), GameUI.FormatDanger(gRes.RecruitmentFee));
                            }
                        }

                        // Allows Perform to run again. rest stays true, so the search itself
                        // already costs the command points.
                        command.Performed = false;
                    }
                    else
                    {
                        if (command.Result is GeneralResource)
                        {
                            GeneralResource gRes = command.Result as GeneralResource;

                            // Second pass: the city's current gold must cover the fee. On success
                            // the recruit becomes CurrentGeneral, and its own Comment, if not
                            // empty, replaces the standard text.
                            if (command.CurrentCity.Gold < gRes.RecruitmentFee)
                            {
                                throw new GameException(GameData.GetText(10077));
                            }

                            city.RecruitGeneral(gRes);
                            command.CurrentGeneral = gRes.General;
                            if (string.IsNullOrEmpty(gRes.General.Comment))
                            {
                                command.ResultDescription = string.Format(GameData.GetText(10078), GameUI.FormatSuccess(command.CurrentGeneral.Name));
                            }
                            else
                            {
                                command.ResultDescription = GameUI.FormatWarning(gRes.General.Comment);
                            }
                        }
                        // Cleared on every second pass, even when the search found no general, so
                        // the points are not deducted twice.
                        rest = false;
                    }
                    break;

                case 8:
                    // The acting general leads the attack with the generals, food and gold picked
                    // for the command.
                    BattleCorps attacker = new BattleCorps(BattleSide.Attack, command.NeedFood, command.NeedGold, general, command.TargetGenerals);
                    // For a target whose KingdomId is 0, no fight is run: a Battle with no
                    // defending corps is created, marked as won by the attacker and handed back in
                    // Result.
                    if (command.TargetCity.KingdomId == 0)
                    {
                        Battle pveBattle = new Battle(command.CurrentCity, command.TargetCity, attacker, null, BattleSide.None);
                        pveBattle.WinSide = BattleSide.Attack;
                        command.Result = pveBattle;
                        command.ResultDescription = string.Format(GameData.GetText(10079), GameUI.FormatSuccess(attacker.Leader.General.Name), GameUI.FormatSuccess(command.TargetCity.Name));
                    }
                    else
                    {
                        // Any other target starts a battle through BattleLogic, and only a start
                        // text is written here.
                        BattleLogic.StartMyAttackBattle(attacker, command.TargetCity);
                        command.ResultDescription = string.Format(GameData.GetText(10080), GameUI.FormatSuccess(command.TargetCity.Name));
                    }
                    break;

                case 9:

                    // The fee shown in the result comes from RecruitArmy itself, not from the
                    // NeedGold value computed in Prepare.
                    int recruitFee = city.RecruitArmy(command.NeedArmy);
                    command.ResultDescription = command.NeedArmy > 0 ? string.Format(GameData.GetText(10081), GameUI.FormatSuccess(recruitFee), GameUI.FormatSuccess(command.NeedArmy)) : GameData.GetText(10082);

                    break;

                case 10:
                    command.ResultDescription = GameData.GetText(10083);
                    break;

                case 11:
                    // Appoints CurrentGeneral, which by default is the existing leader, so the
                    // chosen general must be stored there first.
                    city.AssignLeader(general, false);

                    command.ResultDescription = string.Format(GameData.GetText(10084), city.Name, GameUI.FormatSuccess(general.Name));
                    break;

                case 12:
                    // TargetGenerals[0] names the group in the text, so the array must hold at
                    // least one general.
                    city.MoveGenerals(command.TargetCity, command.TargetGenerals);
                    command.ResultDescription = string.Format(GameData.GetText(10085), GameUI.FormatSuccess(command.TargetGenerals[0].Name), GameUI.FormatSuccess(command.TargetGenerals.Length));

                    break;

                case 14:
                    CityResource delivery = new CityResource { Food = command.NeedFood, Gold = command.NeedGold, Treasure = command.NeedTreasure };
                    city.DeliveryResource(command.TargetCity, delivery);

                    command.ResultDescription = string.Format(GameData.GetText(10086), GameUI.FormatSuccess(command.TargetCity.Name));

                    break;

                case 16:
                    CityResource relief = new CityResource { Food = command.NeedFood, Gold = command.NeedGold };
                    // Food and gold are rebuilt from NeedFood and NeedGold as in Prepare.
                    // GivePeople's return value is the rule gain shown.
                    int ruleGain = city.GivePeople(relief);

                    command.ResultDescription = string.Format(GameData.GetText(10087), GameUI.FormatSuccess(city.Name), GameUI.FormatSuccess(ruleGain));
                    break;

                case 18:
                    int intelligenceGain = general.Study();
                    command.ResultDescription = string.Format(GameData.GetText(10088), GameUI.FormatSuccess(general.Name), GameUI.FormatSuccess(intelligenceGain));
                    break;

                case 19:
                    // The value returned by Cure is the stamina gain shown in the result.
                    int staminaGain = general.Cure(true);
                    command.ResultDescription = string.Format(GameData.GetText(10089), GameUI.FormatSuccess(general.Name), GameUI.FormatSuccess(staminaGain));
                    break;

                case 23:
                    if (command.Result == null)
                    {
                        CityResource cost;
                        // First pass: the target kingdom either offers an alliance and names its
                        // cost through the out parameter, or refuses.
                        bool offered = city.GetKingdom().AskAlliance(command.TargetKingdom, command.CurrentGeneral, out cost);
                        if (offered)
                        {
                            command.Result = cost;
                            command.Description = string.Format(GameData.GetText(10090), GameUI.FormatSuccess(command.TargetKingdom.Name), GameUI.FormatDanger(cost));
                            // Only an offer waits for a second pass; a refusal is final.
                            command.Performed = false;
                        }
                        else
                        {
                            command.ResultDescription = GameData.GetText(10091);
                        }
                    }
                    else
                    {
                        CityResource allianceCost = command.Result as CityResource;
                        // Second pass: the city must still hold the whole cost, and the alliance
                        // is then made with it. rest is cleared because the first pass already
                        // deducted the points.
                        if (!command.CurrentCity.HasResource(allianceCost)) { throw new GameException(GameData.GetText(10092)); }

                        city.GetKingdom().MakeAlliance(command.TargetKingdom, command.CurrentGeneral, allianceCost);
                        command.ResultDescription = string.Format(GameData.GetText(10093), GameUI.FormatSuccess(command.TargetKingdom.Name));

                        rest = false;
                    }
                    break;

                case 24:
                    int disorder = general.SowDiscord(command.TargetGeneral);
                    // A positive disorder value counts as success and is shown; zero or less gives
                    // the failure text.
                    command.ResultDescription = disorder > 0 ? string.Format(GameData.GetText(10094), GameUI.FormatSuccess(command.TargetGeneral.Name), GameUI.FormatSuccess(disorder)) : GameData.GetText(10095);
                    break;

                case 25:
                    bool defected = command.CurrentGeneral.InstigateDefection(command.TargetGeneral);
                    command.ResultDescription = defected ? string.Format(GameData.GetText(10096), GameUI.FormatSuccess(command.TargetGeneral.Name)) : GameData.GetText(10097);
                    break;

                case 26:
                    command.ResultDescription = GameData.GetText(10098);
                    break;

                case 27:
                case 28:
                    CityResource reward = new CityResource { Gold = command.NeedGold, Treasure = command.NeedTreasure };
                    int favor = city.RewardGeneral(general, reward);

                    // Gold and treasure both go into the reward. A favor of 0 or more is a
                    // success, and a negative favor selects the text that names the general.
                    command.ResultDescription = favor >= 0 ? string.Format(GameData.GetText(10099), GameUI.FormatSuccess(favor)) : string.Format(GameData.GetText(10100), GameUI.FormatDanger(general.Name));
                    break;

                case 29:
                    // Orders 29 to 31 each show the amount given in danger format and the amount
                    // received, returned by the city method, in success format.
                    int goldForFood = city.SellFood(command.NeedFood);
                    command.ResultDescription = string.Format(GameData.GetText(10101), GameUI.FormatDanger(command.NeedFood), GameUI.FormatSuccess(goldForFood));

                    break;

                case 30:
                    int boughtFood = city.BuyFood(command.NeedGold);
                    command.ResultDescription = string.Format(GameData.GetText(10102), GameUI.FormatDanger(command.NeedGold), GameUI.FormatSuccess(boughtFood));

                    break;

                case 31:
                    int goldForTreasure = city.SellTreasure(command.NeedTreasure);
                    command.ResultDescription = string.Format(GameData.GetText(10103), GameUI.FormatDanger(command.NeedTreasure), GameUI.FormatSuccess(goldForTreasure));

                    break;

                case 21:
                case 32:
                case 33:
                case 34:
                case 35:
                    // The equipment goes to the acting general; the gold check against its price
                    // was done in Prepare.
                    general.PurchaseEquipment(command.TargetEquipment);
                    command.ResultDescription = string.Format(GameData.GetText(10104), GameUI.FormatSuccess(command.TargetEquipment.Name));

                    break;

                case 36:
                    // Attorney runs on the city, while the text names the acting general and the
                    // city.
                    command.CurrentCity.Attorney();
                    command.ResultDescription = string.Format(GameData.GetText(10105), GameUI.FormatSuccess(command.CurrentGeneral.Name), GameUI.FormatWarning(command.CurrentCity.Name));

                    break;

                default:
                    // Any id without a case, such as 7, gets a generic text but still costs
                    // command points below.
                    command.ResultDescription = GameData.GetText(10106);
                    break;
            }


            if (rest)
            {
                // Deducts the order's NeedCommand from the game play's shared counter, once for
                // each finished order.
                gamePlay.CommandCount -= command.Order.NeedCommand;
            }
        }
    }
}
