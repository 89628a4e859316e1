/*
 * Fills the save-slot list of a panel that hides itself on Awake and is opened by Show for saving,
 * loading or a report choice. Show builds five slot buttons: slot 0 reuses the autoSaveBtn object,
 * and the others are instantiated below it. Each button is named with the save prefix plus its
 * index, so _selectSave can parse the index back from the clicked button. Filled slots show data
 * read from their JSON index file, and the most recently written one gets its New marker. A click
 * either hands the index to the callback given to Show, or loads that slot and fades to the main
 * scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game;

/// <summary>
/// Main script for Select.prefab
/// </summary>
public class SaveSelectController : MonoBehaviour
{
	public enum Usage
	{
		Save,
		Load,
		Report
	};

	public Text TitleText;
	public GameObject autoSaveBtn;

	private Action<int> _handleSave;
	private Usage _usage;
	private const string SAVE_PREFIX = "save";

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
			// Right-click closes the panel only in Load and Report modes, the same modes in which
			// the back button is shown.
			if (_usage == Usage.Load || _usage == Usage.Report)
			{
				Hide();
			}
		}
	}

	public void Show(Usage usage, Action<int> click = null)
	{
		_usage = usage;
		_handleSave = click;
		gameObject.SetActive(true);
		transform.Find("btnBack").gameObject.SetActive(_usage == Usage.Load || _usage == Usage.Report);

		int MAX_COUNT = 5;
		// Instantiated slots step 50 units down from y=200, so slot 3 sits at y=50.
		var start = new Vector2(0, 200);
		GameObject lastSave = null;
		DateTime lastTime = DateTime.MinValue;
		RectTransform trans = transform.Find("Scroll View").GetComponent<ScrollRect>().content;
		for (int i = 0; i < MAX_COUNT; i++)
		{
			System.IO.FileInfo file = new System.IO.FileInfo(GameData.GetSaveIndexFilePath(i));
			GameObject prefab = autoSaveBtn;
			if (i != 0)
				prefab = AlleriaUnity.Instantiate<GameObject>("Title/btnHistory", trans.transform, new Vector3(start.x, start.y - 50 * i, 0), true);

			prefab.name = SAVE_PREFIX + i;
			// Empty slots can be picked only when saving. In Save mode slot 0 is switched off
			// below, which leaves slots 1 to 4 to save into.
			prefab.GetComponent<Button>().interactable = _usage == Usage.Save || file.Exists;
			prefab.GetComponent<Button>().onClick.AddListener(_selectSave);
			Image imgFace = prefab.transform.Find("imgFace").GetComponent<Image>();
			Text txtDifficulty = prefab.transform.Find("txtDifficulty").GetComponent<Text>();
			Text txtName = prefab.transform.Find("txtName").GetComponent<Text>();
			Text txtStroyDate = prefab.transform.Find("txtStroyDate").GetComponent<Text>();
			Text txtGeneralName = prefab.transform.Find("txtGeneralName").GetComponent<Text>();
			Text txtCityInfo = prefab.transform.Find("txtCityInfo").GetComponent<Text>();
			Text txtDate = prefab.transform.Find("txtDate").GetComponent<Text>();
			Text txtTime = prefab.transform.Find("txtTime").GetComponent<Text>();
			if (file.Exists)
			{
				using (var reader = file.OpenText())
				{
					SaveIndexData sid = JsonUtility.FromJson<SaveIndexData>(reader.ReadToEnd());
					imgFace.sprite = AlleriaUnity.Load<Sprite>("Face/general" + sid.GeneralId);
					txtDifficulty.text = sid.Difficulty.ToString();
					txtName.text = sid.Name;
					txtStroyDate.text = string.Format(GameData.GetText(10344), sid.Year, sid.Month);
					txtGeneralName.text = sid.KingdomName;
					txtCityInfo.text = string.Format(GameData.GetText(10345), sid.CitiesCount, sid.GeneralsCount);
					txtDate.text = sid.Date;
					txtTime.text = sid.Time;
				}
				// lastTime starts at DateTime.MinValue, so the first existing file is taken until
				// a later write time replaces it. On equal times the lower index is kept.
				if (file.LastWriteTime > lastTime)
				{
					lastTime = file.LastWriteTime;
					lastSave = prefab;
				}
			}
			prefab.transform.Find("imgEmpty").gameObject.SetActive(!file.Exists);
			if (i == 0 && _usage == Usage.Save)
				prefab.GetComponent<Button>().interactable = false;
		}
		if (lastSave != null)
		{
			lastSave.transform.Find("New").gameObject.SetActive(true);
		}
	}

	private void _selectSave()
	{
		GameObject go = EventSystem.current.currentSelectedGameObject;
		// Depends on the name set in Show: a button named save3 gives index 3.
		int i = int.Parse(go.name.Substring(SAVE_PREFIX.Length));
		GameUI.PlaySound(gameObject, "Common/ButtonEnter");
		if (_usage == Usage.Save || _usage == Usage.Report)
		{
			// In Save and Report modes the caller decides what the index means; only Load mode
			// acts on the slot here.
			_handleSave(i);
			Hide();
		}
		else
		{
			GameData.LoadGamePlay(i);
			GameUI.FadeOut("Main");
		}
	}

	public void Hide()
	{
		// Hide destroys the whole panel object, so this instance cannot be shown again afterwards.
		DestroyObject(gameObject);
	}
}
