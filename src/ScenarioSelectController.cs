/*
 * Lists the scenarios from game data as buttons in a scroll view and starts the chosen one through
 * the parent Title. Show clears old buttons first, so repeated calls don't stack entries. Each
 * button is named with the scenario prefix plus the scenario id, so _select can parse the id back.
 * Scenarios not marked available stay clickable but are painted in the disabled color and only
 * show a tip. Hide, also bound to right-click, brings back the palBack panel that Show turned off.
 */
using UnityEngine;
using Game;
using Game.Data;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Main script for ScenarioSelect.prefab
/// </summary>
public class ScenarioSelectController : MonoBehaviour
{
	private const string SCENARIO_PREFIX = "scenario";

	public void Awake()
	{
		gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetMouseButtonDown(1))
		{
			Hide();
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		transform.localPosition = Vector2.zero;
		transform.parent.Find("palBack").gameObject.SetActive(false);
		RectTransform trans = transform.Find("Scroll View").GetComponent<ScrollRect>().content;
		AlleriaUnity.ClearChildren(trans);
		GameScenario[] scenarios = GameData.GetAllScenarios();
		var start = new Vector2(0, 140);
		for (int i = 0; i < scenarios.Length; i++)
		{
			GameScenario scenario = scenarios[i];
			// Buttons step 50 units down from y=140, so the third one (i = 2) sits at y=40.
			GameObject prefab = AlleriaUnity.Instantiate<GameObject>("Title/btnSave", trans.transform, new Vector3(start.x, start.y - 50 * i, 0), true);
			prefab.name = SCENARIO_PREFIX + scenario.Id;
			prefab.GetComponent<Button>().interactable = scenario.Available;
			prefab.GetComponent<Button>().onClick.AddListener(_select);
			prefab.GetComponentInChildren<Text>().text = string.Format(GameData.GetText(10346), scenario.StartYear, scenario.LongName);
			if (!scenario.Available)
			{
				var btn = prefab.GetComponent<Button>();
				// Re-enables the button so a click can still raise the tip. Copying the disabled
				// color into the normal, pressed and highlighted states keeps it looking disabled.
				btn.interactable = true;
				ColorBlock cb = btn.colors;
				cb.normalColor = cb.disabledColor;
				cb.pressedColor = cb.disabledColor;
				cb.highlightedColor = cb.disabledColor;
				btn.colors = cb;
				btn.onClick.RemoveAllListeners();
				btn.onClick.AddListener(() =>
				{
					GameMenuManage.Instance.SetNewTip(GameData.GetText(10409), GameData.GetText(10395), null, null);
				});
			}
		}
	}

	private void _select()
	{
		GameObject go = EventSystem.current.currentSelectedGameObject;
		// Parses the id as a short, so a button named scenario12 gives 12.
		short scenarioId = short.Parse(go.name.Substring(SCENARIO_PREFIX.Length));
		GetComponentInParent<Title>().StartScenario(GameData.GetScenarioById(scenarioId));

		GameUI.PlaySound(gameObject, "Common/ButtonEnter");
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		transform.parent.Find("palBack").gameObject.SetActive(true);
	}
}
