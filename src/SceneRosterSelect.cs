using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneRoster
{
    static partial void BuildSelect()
    {
        var select = Canvas("Canvas").AddComponent<Select>();
        // The map the city dots are scaled to.
        select.transform.Find("MapMask/Map").GetComponent<Image>().sprite = Resources.Load<Sprite>("Main/WorldMap1");
        // Five difficulty stars, as many as the random kingdom shows.
        var difficulty = select.transform.Find("palDifficulty").GetComponent<DifficultyStar>();
        difficulty.Stars = Children<Transform>(difficulty.transform, "Star1", "Star2", "Star3", "Star4", "Star5").Select(t => t.gameObject).ToArray();
    }
}
