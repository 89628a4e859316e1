/*
 * Shows one side's duel portrait, stats, stamina bar and speech bubble. Start hides the Talk child
 * and fills the faces, names, stats and stamina from the army of Side. Talk fills {MYNAME} and
 * {OPNAME}, shows the message through MessageController, and keeps the callback until _endTalk
 * hides the bubble and runs it. Only one callback is held, so a new Talk replaces a pending one.
 * ShowHurt tweens the stamina fill from its shown value to the leader's Amount and then shows the
 * new count.
 */
using UnityEngine;
using Game;
using Game.Logic;

public class DuelGeneralUIController : MonoBehaviour {
	public DuelSide Side;
	
	private Transform _talk;
	
	private System.Action _callback;

	// Use this for initialization
	void Awake() {
		_talk = transform.Find("Talk");	
	}
	
	// Use this for initialization
	void Start () {
    	_talk.gameObject.SetActive(false);
		_loadGeneral();
	}
    
    public void Talk(string message, System.Action callback = null, float delay = 1.5f) {
    	_talk.gameObject.SetActive(true);
    	
    	_callback = callback;
    	
    	var army = DuelLogic.GetFightArmyBySide(Side);
    	var opArmy = DuelLogic.GetFightArmyBySide(DuelLogic.GetOpponentDuelSide(Side));

    	message = message.Replace("{MYNAME}", GameUI.FormatSuccess(army.BattleArmy.General.Name));
    	message = message.Replace("{OPNAME}", GameUI.FormatWarning(opArmy.BattleArmy.General.Name));
    	// The bubble always calls back _endTalk, which then runs the caller's callback.
    	_talk.GetComponentInChildren<MessageController>().ShowMessage(message, _endTalk, delay);
   	}
   	
   	public void ShowHurt() {
   		var army = DuelLogic.GetFightArmyBySide(Side);
   		
   		var oldAmount = transform.Find("Stamina/Fill").GetComponent<UnityEngine.UI.Image>().fillAmount;
   		// The fill is Amount/100, so an Amount of 100 is a full bar and 60 gives 0.6.
   		var newAmount = ((float)army.Leader.Amount/100);
   		
   		// The drop in stamina units: an old fill of 0.8 and an Amount of 60 give 20, which is
   		// handed to _endShowHurt when the tween completes.
   		var hurt = GameMath.Int(100 * oldAmount - army.Leader.Amount);

   		iTweenHelper.AttachiTweenCompleteEvent(gameObject, _endShowHurt, hurt);
   		// Drives _showStamina from the old fill to the new one over 1.5 seconds.
   		iTweenHelper.ValueTo(gameObject, _showStamina, oldAmount, newAmount, 1.5f, 0f, false, iTween.EaseType.easeInOutExpo);
   	}
   	
   	private void _showStamina(float amount) {
   		transform.Find("Stamina/Fill").GetComponent<UnityEngine.UI.Image>().fillAmount = amount;
   	}
   	
   	private void _showStaminaCount(int count) {
   		// A count of zero or less shows text 10247 instead of the number; the label then scales in
   		// from double size.
   		transform.Find("Stamina/Count").GetComponent<UnityEngine.UI.Text>().text = count > 0 ? count.ToString() : GameData.GetText(10247);
   		
   		iTweenHelper.ScaleFrom(transform.Find("Stamina/Count").gameObject, Vector3.one * 2, 0.6f, 0f, false, iTween.EaseType.easeInOutBounce);
   	}
   	
   	private void _endShowHurt(object damage) {
   		var army = DuelLogic.GetFightArmyBySide(Side);
   		_showStaminaCount(army.Leader.Amount);
   		
   		if(army.Leader.Status != FightUnitStatus.Dead) {
			// The damage arrives as an object and is read back through its string; a zero drop for
			// a leader who is not Dead makes the general say text 10248.
			if(int.Parse(damage.ToString()) == 0) {
				Talk(GameData.GetText(10248), null, 1.5f);
			}
		}	
   	}
   	
   	private void _endTalk() {
    	_talk.gameObject.SetActive(false);
    	
    	if(_callback != null) {
    		_callback();
   		}
   	}
   	
   	private void _loadGeneral() {
    	var army = DuelLogic.GetFightArmyBySide(Side);

    	transform.Find("Face").GetComponent<UnityEngine.UI.Image>().sprite = GameUI.GetGeneralImage(army.BattleArmy.General);
    	transform.Find("Talk/Face").GetComponent<UnityEngine.UI.Image>().sprite = GameUI.GetGeneralImage(army.BattleArmy.General);
    	
    	transform.Find("Face/Name").GetComponent<UnityEngine.UI.Text>().text = army.BattleArmy.General.Name;
    	transform.Find("Talk/Face/Name").GetComponent<UnityEngine.UI.Text>().text = army.BattleArmy.General.Name;
    	transform.Find("Morality").GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}{1}", GameData.GetText(10249), army.BattleArmy.General.Morality);
    	transform.Find("Intelligence").GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}{1}", GameData.GetText(10250), army.BattleArmy.General.Intelligence);
    	transform.Find("Force").GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}{1}", GameData.GetText(10251), army.BattleArmy.General.Force);
    	transform.Find("Loyal").GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}{1}", GameData.GetText(10252), army.BattleArmy.General.Loyal);
    	
    	// At load the bar and the count are set directly, without a tween.
    	_showStamina(army.Leader.Amount/100f);
    	_showStaminaCount(army.Leader.Amount);
   	}
}
