/*
 * Keeps the battle mini-map in step with the field: one icon per army, stored in two id-keyed
 * dictionaries (player and enemy). Callers add, move or remove an icon through SetMiniMapHero.
 * Start loads the map image, which needs BattleLogic.CurrentBattle to be set first. Each frame,
 * Update moves the camera marker based on how far the big map has scrolled.
 */
using Game.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleMiniMap : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently woken mini-map is the one Instance returns.
    /// </summary>
    private static BattleMiniMap instance;

    public Image MAP; //小地图
    /// <summary>
    /// Template icon; each new army icon is cloned from it under the same parent.
    /// </summary>
    public Image Hero;//小地图上的棋子

    public Image BigMap; //大地图
    public Image CameraPos; //摄像机位置图标

    private Dictionary<string, Image> UserHero = new Dictionary<string, Image>();
    private Dictionary<string, Image> EnemyHero = new Dictionary<string, Image>();

    public enum MapHeroType
    {
        USER = 0,
        ENEMY = 1,
        EDN = 2,
    }

    public static BattleMiniMap Instance { get { return instance; } }

    void Awake()
    {
        instance = this;
        ClearMiniMap();
    }

    void Start()
    {
        MAP.sprite = GameUI.GetBattleFieldImage(Game.Logic.BattleLogic.CurrentBattle.TargetCity);
    }

    /// <summary>
    /// Adds an icon for an unseen id, or moves the existing one to pos as a local position. A dead
    /// flag destroys and removes the icon, and does nothing if the id is unknown.
    /// </summary>
    public void SetMiniMapHero(MapHeroType mapHeroType, string id, Vector2 pos, bool dead = false)
    {
        Dictionary<string, Image> currentHero = new Dictionary<string, Image>();

        switch (mapHeroType)
        {
            case MapHeroType.USER:
                currentHero = this.UserHero;
                break;
            case MapHeroType.ENEMY:
                currentHero = this.EnemyHero;
                break;
        }

        if (dead)
        {
            if (currentHero.ContainsKey(id))
            {
                Destroy(currentHero[id].gameObject);
                currentHero.Remove(id);
            }
            return;
        }

        if (!currentHero.ContainsKey(id))
        {
            // Player icons are tinted blue, enemy icons red.
            currentHero.Add(id, this.GetNewHero());
            //设置小地图上部队图标颜色
            currentHero[id].GetComponent<Image>().color = mapHeroType == MapHeroType.USER ?   Color.blue : Color.red;
        } 
        currentHero[id].transform.localPosition = pos;

        switch (mapHeroType)
        {
            case MapHeroType.USER:
                this.UserHero = currentHero;
                break;
            case MapHeroType.ENEMY:
                this.EnemyHero = currentHero;
                break;
        }

    }

    /// <summary>
    /// The clone is activated because the template itself may be kept inactive.
    /// </summary>
    private Image GetNewHero()
    {

        var go = AlleriaUnity.InstantiateObj(Hero.gameObject, Hero.transform.parent.gameObject);
        go.SetActive(true);

        return go.GetComponent<Image>();
    }


    /// <summary>
    /// Destroys every icon object before clearing both dictionaries.
    /// </summary>
    public void ClearMiniMap()
    {
        foreach (var item in UserHero.Values)
        {
            Destroy(item.gameObject);
        }
        UserHero.Clear();


        foreach (var item in EnemyHero.Values)
        {
            Destroy(item.gameObject);
        }
        EnemyHero.Clear();
    }
    // Update is called once per frame
    void Update()
    {
        //小地图跟随主地图移动
        if (CameraPos != null && BigMap != null)
        {
            // Scales the big map's offset by negative factors, so a big map at (200, 100) puts the
            // marker at (-23, -11.86).
            CameraPos.rectTransform.anchoredPosition = new Vector3(
                BigMap.rectTransform.anchoredPosition.x * -0.115f,
                BigMap.rectTransform.anchoredPosition.y * -0.1186f);
        }

    }
}
