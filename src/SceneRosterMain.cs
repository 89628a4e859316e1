using UnityEngine;
using UnityEngine.UI;

public static partial class SceneRoster
{
    static partial void BuildMain()
    {
        var canvas = Canvas("Canvas");
        // The music plays on the canvas, which also counts the play time.
        canvas.AddComponent<AudioSource>();
        canvas.AddComponent<GameBaseController>().RecordGamePlay = true;
        var main = canvas.AddComponent<Main>();
        // The panels Main finds at load; they hide themselves once it has.
        var domination = main.transform.Find("palDomination").GetComponent<DominationController>();
        domination.transform.Find("imgAttorney").GetComponent<AttorneyController>();
        main.transform.Find("palResult/imgMessage/txtMessage").GetComponent<MessageController>();
        main.transform.Find("palResult").GetComponent<ResultController>();
        BuildOrderPanels(domination);
        var cities = main.transform.Find("ScrollMap/Viewport/palCities").GetComponent<CitiesController>();
        cities._domination = domination;
        cities._main = main;
        var details = domination.transform.Find("imgGeneralDetails").GetComponent<GeneralDetailsController>();
        details.TitleBtnToggle = Children<Toggle>(details.transform, "tglCity", "tglAllCities", "tglSearch");
        // One tab at a time, the own city's first.
        Grouped(details.transform, details.TitleBtnToggle);
        details.TitleBtnToggle[0].isOn = true;
    }
}
