/*
 * Builds and runs the battle map. At start it places deployment tiles and both sides' armies as
 * buttons; later it shows reachable tiles, walks the current army along a chosen path and scrolls
 * toward points. Tile buttons live in _battleFieldTiles, whose order matches the index in each
 * button's name. Movement runs in Update one tile per interval from a stack filled by
 * StartMoveArmy. It pauses for castle capture or delayed strategies and spends action points on
 * arrival.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Game;
using Game.Logic;
using Game.Data;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 該類別用於控制戰鬥場景上的戰場，主要處理角色位置的移動、中心點的顯示等等
/// </summary>
public class BattleFieldController : MonoBehaviour {
  /// <summary>
  /// One clickable map square: its button, its grid point and an optional label such as remaining
  /// action points.
  /// </summary>
  private class BattleFieldTile {
    public const string PREFIX_NAME = "BattleFieldTile";

    public GameObject Button { get; set; }

    public Point Location { get; set; }

    public string Text { get; set; }
  }

  public bool IsArmyMoving { get; set; }

  private List<BattleFieldTile> _battleFieldTiles;
  private List<PathSpot> _currentPathSpots;
  /// <summary>
  /// The destination chosen through _selectMapTile or passed to StartMoveArmy; its Cost is spent
  /// when a move ends.
  /// </summary>
  private PathSpot _selectedPathSpot;
  private float _movingCounter;
  private Stack<Point> _movingPath;

  private float _mapWidth;
  private float _mapHeight;
  private float _screenWidth;
  private float _screenHeight;
  private Vector2 cameraPosVector2 = Vector2.zero;
  private ScrollRect mapScrollRect;

  #region Unity

  private Vector2 _scrollTarget = Vector2.zero;
  private Vector2 _scrollStart = Vector2.zero;
  private bool _movingCenter;
  private float _scrollProgress = 0f;

  private Vector2 _center;
  private Action _moveCallback;

  public ScrollRect GetMapScrollRect
  {
    get
    {
      if (mapScrollRect == null) {
        mapScrollRect = transform.parent.parent.GetComponent<ScrollRect> ();
      }   
      return mapScrollRect;
      
    }
  }
  private void Awake() {
    // Map size comes from this object's RectTransform and the visible area from the Map object's;
    // CenterPosition clamps against the difference.
    GameObject map = GameObject.Find("BattleRoot/Battle/Map");
    _mapWidth = GetComponent<RectTransform>().sizeDelta.x;
    _mapHeight = GetComponent<RectTransform>().sizeDelta.y;
    _screenWidth = map.GetComponent<RectTransform>().sizeDelta.x;
    _screenHeight = map.GetComponent<RectTransform>().sizeDelta.y;

    _battleFieldTiles = new List<BattleFieldTile>();
    _currentPathSpots = new List<PathSpot>();
    IsArmyMoving = false;
    _movingPath = new Stack<Point>();

    // Destroys any children left on the map object, so tiles and army buttons start from empty.
    foreach (Transform child in transform) {
      DestroyObject(child.gameObject);
    }
  }

  private void Start() {
	GetComponent<Image>().sprite = GameUI.GetBattleFieldImage(BattleLogic.CurrentBattle.TargetCity);
    _placeDeploymentTiles();
    _placeDefenceArmys();
    _placeAttackArmys();
    BattleInstance.MoveToMyLeader();
  }

  private void Update() {
    // Each pass pops one point after more than BATTLE_MAP_MOVE_INTERVAL seconds have built up,
    // then checks castle capture and delayed strategies, either of which can stop the walk.
    if (IsArmyMoving) {
      if (_movingPath.Count > 0) {
        _movingCounter += Time.deltaTime;
        if (_movingCounter > GameParams.BATTLE_MAP_MOVE_INTERVAL) {
          BattleArmy army = BattleLogic.GetCurrentBattleArmy();
          army.Location = _movingPath.Pop();
          _movingCounter = 0f;

          _checkCastleCapture(army);
          _checkDelayStrategy(army);
        }
      } else {
        _endMoveArmy();
      }
    }

    if (_movingCenter == true) {
      // Progress rises by 1.5 per second, so a scroll takes about two thirds of a second; clamping
      // at 1 makes the last frame land exactly on the target and stop.
      _scrollProgress += 1.5f * Time.deltaTime;
      if (_scrollProgress > 1) {
        _scrollProgress = 1;
      }
      GetMapScrollRect.normalizedPosition = Vector2.Lerp (_scrollStart, _scrollTarget, _scrollProgress);
      if (_scrollProgress == 1) {
        _movingCenter = false;
      }
    }
  }

  #endregion Unity

  private void _moveToCenter(Vector2 center) {
    // Only stores an offset and raises the flag; the scroll itself follows _scrollTarget in
    // Update.
    _center = center + new Vector2(_screenWidth / 2, -_screenHeight / 2);
    _movingCenter = true;
  }

  #region 一般函式

  internal void CenterPosition(Point position, bool forceCenter) {
    Vector2 pos = BattleInstance.GetBattleFieldPosition(position);
    cameraPosVector2 = new Vector2 (position.X, position.Y);

    // Converts the grid point to a ScrollRect normalized position: x is divided by 31 and y is
    // flipped by measuring from 19, so point (31, 0) gives (1, 1) and point (0, 19) gives (0, 0).
    _scrollTarget = new Vector2 (cameraPosVector2.x / 31, (Math.Abs (cameraPosVector2.y - 19)) / 19);
    _scrollStart = GetMapScrollRect.normalizedPosition;
    _scrollProgress = 0;
 
    // The point counts as on screen if it lies inside the visible area less a 20 unit margin on
    // each side; only then is scrolling skipped.
    bool isInCenter = Math.Abs(-pos.x + _screenWidth / 2 - transform.localPosition.x) < _screenWidth / 2 - 20 &&
                      Math.Abs(-pos.y - _screenHeight / 2 - transform.localPosition.y) < _screenHeight / 2 - 20;
    if (forceCenter || !isInCenter) {
      // The offset is limited to half the extra map size; for a 2000 wide map in a 1000 wide view
      // it stays within -500 to 500.
      float maxOffsetX = (_mapWidth - _screenWidth) / 2;
      float centerX = Mathf.Clamp(-pos.x, -maxOffsetX, maxOffsetX);
      float maxOffsetY = (_mapHeight - _screenHeight) / 2;
      float centerY = Mathf.Clamp(-pos.y, -maxOffsetY, maxOffsetY);
      _moveToCenter(new Vector2(centerX, centerY));
    }
  }

  internal void ClearSelectTileButtons() {
    foreach (BattleFieldTile tile in _battleFieldTiles) {
      DestroyObject(tile.Button);
    }
    _battleFieldTiles.Clear();
  }
  
  internal void PlaceSelectTileButtons(Point[] points) {
    _placeBattleTileButton(points.Select(p => new BattleFieldTile { Location = p }).ToArray());
  }

  /// <summary>
  /// 將所有防守方的部隊配置在戰場地圖上
  /// </summary>
  private void _placeDefenceArmys() {
    Battle battle = BattleLogic.CurrentBattle;
    BattleArmy[] defenceArmys = battle.DefendCorps.AllArmies;
    List<Point> defenceLocations = battle.BattleField.DefendLocations.ToList();
    for (int i = 0; i < defenceArmys.Length; i++) {
      BattleArmy army = defenceArmys[i];
      Point location;
      // The defending leader always stands on the castle; each other army takes a random remaining
      // defend location, which is removed so no two armies share one.
      if (army.IsLeader) {
        location = battle.BattleField.CastleLocation;
      } else {
        int index = GameMath.Rand(0, defenceLocations.Count - 1);
        location = defenceLocations[index];
        defenceLocations.RemoveAt(index);
      }

      _placeArmyButton(army, location);
    }
  }

  /// <summary>
  /// 將所有攻擊方的部隊配置在戰場地圖上
  /// </summary>
  private void _placeAttackArmys() {
    Battle battle = BattleLogic.CurrentBattle;
    BattleArmy[] attackArmys = battle.AttackCorps.AllArmies;
    List<Point> attackLocations = BattleFieldLogic.GetAttackLocations(battle.BattleField, battle.SourceCity).ToList();
    for (int i = 0; i < attackArmys.Length; i++) {
      BattleArmy army = attackArmys[i];
      Point location;
      if (army.IsLeader) {
        // The attacking leader takes the attack location farthest from the castle; removing each
        // location after placement keeps it for one army only.
        location = attackLocations.OrderByDescending(a => Point.Distance(a, battle.BattleField.CastleLocation)).First();
      } else {
        location = attackLocations[GameMath.Rand(0, attackLocations.Count - 1)];
      }
      _placeArmyButton(army, location);
      attackLocations.Remove(location);
    }
  }

  private void _placeArmyButton(BattleArmy army, Point location) {
    Vector2 pos = BattleInstance.GetBattleFieldPosition(location);
    GameObject btnArmy = AlleriaUnity.Instantiate<GameObject>("Battle/btnArmy", transform, pos, true);
    btnArmy.GetComponent<Button>().onClick.AddListener(_selectArmy);
    army.Location = location;
    btnArmy.GetComponent<BattleArmyController>().Army = army;
  }

  private void _placeDeploymentTiles() {
    Battle battle = BattleLogic.CurrentBattle;
    List<Point> defenceLocations = battle.BattleField.DefendLocations.ToList();
    Point[] attackLocations = BattleFieldLogic.GetAttackLocations(battle.BattleField, battle.SourceCity);
    if (battle.PlayerSide == BattleSide.Defence) {
      // Union adds the castle point to the defend locations without duplicating it if it is
      // already there.
      _placeBattleTileButton(defenceLocations.Union(new[] { battle.BattleField.CastleLocation }).Select(p => new BattleFieldTile { Location = p }).ToArray());
    }
    if (battle.PlayerSide == BattleSide.Attack) {
      _placeBattleTileButton(attackLocations.Select(p => new BattleFieldTile { Location = p }).ToArray());
    }
  }

  private void _placeBattleTileButton(BattleFieldTile[] tiles) {
    ClearSelectTileButtons();
    for (int i = 0; i < tiles.Length; i++) {
      BattleFieldTile tile = tiles[i];
      Vector2 pos = BattleInstance.GetBattleFieldPosition(tile.Location);
      GameObject tileButton = AlleriaUnity.Instantiate<GameObject>("Battle/btnTile", transform, pos, true);
      // The index suffix lets _selectMapTile find the tile again and matches the list position
      // because the list was cleared just before; "BattleFieldTile3" maps back to
      // _battleFieldTiles[3].
      tileButton.name = BattleFieldTile.PREFIX_NAME + i;
      tileButton.GetComponent<Button>().onClick.AddListener(_selectMapTile);
      if (!string.IsNullOrEmpty(tile.Text)) {
        tileButton.transform.Find("txtTile").GetComponent<Text>().text = tile.Text;
      }
      tile.Button = tileButton;
      _battleFieldTiles.Add(tile);
    }
  }

  private void _showPathTiles(PathSpot pathSpot) {
    foreach (BattleFieldTile battleFieldTile in _battleFieldTiles) {
      battleFieldTile.Button.SetActive(false);
    }

    _selectedPathSpot = pathSpot;
    PathSpot tempSpot = pathSpot;
    // Walks from the chosen spot back through its parents and shows each tile on the path; the
    // start spot has no parent and stays hidden, and only the destination tile stays clickable.
    while (tempSpot.ParentPathSpot != null) {
      BattleFieldTile currentBattleFieldTile = _battleFieldTiles.Where(b => b.Location.Equals(tempSpot.SpotPoint)).FirstOrDefault();
      if (currentBattleFieldTile != null) {
        currentBattleFieldTile.Button.SetActive(true);
        currentBattleFieldTile.Button.GetComponent<Button>().interactable = _selectedPathSpot.SpotPoint.Equals(currentBattleFieldTile.Location);
      }
      tempSpot = tempSpot.ParentPathSpot;
    }
  }

  internal void ShowPathForCurrentArmy(BattleArmy battleArmy) {
    int actionPoint = battleArmy.Corps.ActionPoint;
    PathSpot[] pathSpots = BattleFieldLogic.FindPathForRange(battleArmy, true, BattleFieldLogic.FindPathOption.NeverIgnoreArmy);
    BattleFieldTile[] tiles = new BattleFieldTile[pathSpots.Length];
    for (int i = 0; i < pathSpots.Length; i++) {
      tiles[i] = new BattleFieldTile {
        Location = pathSpots[i].SpotPoint,
        Text = (actionPoint - pathSpots[i].Cost).ToString()
      };  
    }
    _placeBattleTileButton(tiles);

    _currentPathSpots.Clear();
    _currentPathSpots.AddRange(pathSpots);
  }

  internal void StartMoveArmy(PathSpot startSpot, Action callback) {
    if (startSpot != null) {
      _selectedPathSpot = startSpot;
    }
    ClearSelectTileButtons();
    _movingPath.Clear();
    // Pushing from the destination back toward the start leaves the first step on top: for start,
    // A, B it pushes B then A, and Update pops A then B.
    for (PathSpot tmp = _selectedPathSpot; tmp.ParentPathSpot != null; tmp = tmp.ParentPathSpot) {
      _movingPath.Push(tmp.SpotPoint);
    }
    _moveCallback = callback;
    IsArmyMoving = true;
    _movingCounter = 0f;
  }

  private void _checkDelayStrategy(BattleArmy army) {
    int currentTurn = BattleLogic.CurrentBattle.Turn;
    BattleDelayStrategy strategy = BattleStrategyLogic.GetDelayStrategy(army);
    // A delayed strategy from a turn other than the current one pauses the walk, and
    // _resumeMoveArmy restarts it after the effect is shown.
    if (strategy != null && strategy.AffectTurn != currentTurn) {
      IsArmyMoving = false;
      BattleInstance.ShowStrategyDelayEffect(army, strategy, _resumeMoveArmy);
    }
  }

  private void _checkCastleCapture(BattleArmy army) {
    // An attacker that steps onto castle terrain stops moving and makes the defending corps flee.
    if (army.Corps.Side == BattleSide.Attack && BattleFieldLogic.GetTerrainByPoint(BattleLogic.CurrentBattle.BattleField, army.Location) == TerrainType.Castle) {
      IsArmyMoving = false;
      BattleLogic.CurrentBattle.DefendCorps.Flee(null);
      BattleInstance.ShowOnlyMessage(GameUI.FormatSuccess(GameData.GetText(10187)));
    }
  }

  private void _resumeMoveArmy() {
    IsArmyMoving = true;
    _movingCounter = 0f;
  }

  private void _endMoveArmy() {
    IsArmyMoving = false;
    // The full path cost of the destination spot is spent once, on arrival.
    BattleLogic.SpendActionPoint(_selectedPathSpot.Cost);
    if (_moveCallback != null) {
      _moveCallback();
    }
  }

  private void _selectArmy() {
    //如果是AI被選擇到不能動
    if (BattleLogic.GetCurrentSide() == BattleLogic.CurrentBattle.AISide) { return; }

    //如果戰鬥不是在佈陣階段，那就表示有選擇其他按鈕，那就得清除地圖可移動路徑
    if (BattleLogic.CurrentBattle.CurrentStage != BattleStage.Deployment) {
      ClearSelectTileButtons();
    }

    BattleArmy battleArmy = EventSystem.current.currentSelectedGameObject.GetComponent<BattleArmyController>().Army;

    // Clicking a marked army clears every mark and asks to confirm the command on it; clicking an
    // unmarked army simply selects it.
    if (battleArmy.Marked) {
      BattleLogic.ClearArmyMarks();
      BattleInstance.ShowCommandConfirm(battleArmy);
    } else {
      BattleInstance.SelectBattleArmy(battleArmy);
    }
  }

  private void _selectMapTile() {
    int index = int.Parse(EventSystem.current.currentSelectedGameObject.name.Substring(BattleFieldTile.PREFIX_NAME.Length));
    BattleFieldTile currentBattleFieldTile = _battleFieldTiles[index];
    switch (BattleLogic.CurrentBattle.CurrentStage) {
      case BattleStage.Deployment: {
        BattleArmy army = BattleLogic.GetCurrentBattleArmy();
        if (army.Corps.Side == BattleLogic.CurrentBattle.PlayerSide) {
          // During deployment a tile moves the current army there, but only if the army is on the
          // player's side.
          army.Location = currentBattleFieldTile.Location;
        }
        break;
      }
      case BattleStage.AttackTurn:
      case BattleStage.DefenceTurn: {
        if (BattleLogic.CurrentCommand == BattleCommand.Move) {
          // The tile was built from _currentPathSpots, so a matching spot is expected; First
          // throws if none matches.
          PathSpot selectedPathSpot = _currentPathSpots.Where(p => p.SpotPoint.Equals(currentBattleFieldTile.Location)).First();

          _showPathTiles(selectedPathSpot);
          BattleInstance.ShowCommandConfirm(null);
        }
        break;
      }
    }
  }

  #endregion 一般函式
}
