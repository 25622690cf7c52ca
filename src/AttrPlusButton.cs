/*
 * Provides one button that spends a point on one attribute type. AttrPluser calls init to bind the
 * button and show the current user-added value. A click, or a tap where the pointer leaves within
 * 0.5 units of where it entered, calls plus, which adds 1 to the player's attribute and has
 * AttrPluser refresh its panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AttrPlusButton : MonoBehaviour {

	public Image img;
	private Text text;
	private AttrPluser attrPluser;
	private TBCAttr playerAttr;
	public AttrType type;
	private float _lastPlusAt;
	private EventTrigger eventTrigger;
	private Vector2 touchPos=Vector2.zero;
	void Awake(){
		eventTrigger=GetComponent<EventTrigger> ();
	}

	internal void init (AttrPluser attrPluser, TBCAttr playerAttr, AttrType type)
	{
		this.attrPluser=attrPluser;
		this.playerAttr=playerAttr;
		this.text=GetComponentInChildren<Text> ();
		this.type=type;
		text.text=playerAttr.getValue(type,TBCAttr.ValueFilter.JustUserPlus)+"";
		}

	public void onClick(){

		plus();

	}

	private void plus(){
		// Presses within 0.35 s of the last accepted one are ignored, so repeated triggers add
		// only one point.
		if (Time.time - _lastPlusAt > 0.35f) {
			_lastPlusAt=Time.time;
			playerAttr.plus (type, 1);
			// -1 makes refleshUI keep its stored level.
			attrPluser.refleshUI (-1);
		}
	}

	public void onMouseEnter(BaseEventData bd){
		PointerEventData e=bd as PointerEventData;
		touchPos=e.position;
		// Firing stays off while the pointer is over the button and is turned back on in
		// onMouseExit.
		GameManager.getInstance ().localPlayer.DisableFire ();
	}

	public void onMouseExit(BaseEventData bd){
		PointerEventData e=bd as PointerEventData;
		float d= Vector2.Distance( touchPos,e.position);
		// A move shorter than 0.5 between enter and exit counts as a tap.
		if (d<0.5f) {
			plus();
		}
		GameManager.getInstance ().localPlayer.EnableFire ();
	}
		

}
