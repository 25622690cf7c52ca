/*
 * Shows a slide-in panel of attribute buttons while the local player has unspent points. Awake
 * needs a "UICamera" object, an AttrLevelTable and GameManager's local player, and it subscribes
 * to that player's level-up. Each level-up or button press calls refleshUI, which compares points
 * spent with the stored level and asks AttrLevelTable.listBy for the eligible types. The button
 * pool is then resized and set up before the panel moves in, or the panel moves out when nothing
 * can be spent.
 */
using UnityEngine;
using System.Collections;
using TDSTK;
using System.Collections.Generic;
using UnityEngine.UI;


// Plus user attribute 
public class AttrPluser : MonoBehaviour
{
	private AttrLevelTable attrTable;
	private TDSTK.UnitPlayer unitPlayer;
	private TBCAttr playerAttr;
	public AttrPlusButton plusButtonPrefab;

	private GridLayoutGroup gridLayout;
	private GAui gaui;
	public  Text lastPoint;
	private int _currentLevel;
	private bool _moveIned;
	private RectTransform  rectT;
	private Camera uiCamera;
	void Awake(){
		uiCamera=GameObject.Find("UICamera").GetComponent<Camera>();
		rectT=GetComponent<RectTransform>();
		attrTable=GameObject.FindObjectOfType<AttrLevelTable> ();
		gridLayout=GetComponentInChildren<GridLayoutGroup> ();
		unitPlayer= GameManager.getInstance ().localPlayer.GetComponent <UnitPlayer> () ;
		unitPlayer.addOnLevelUpCb(onLevelUp);
		playerAttr=unitPlayer.GetComponent<TBCAttr> ();
		gaui=GetComponent<GAui> ();
		}



	void Start(){
	}

	private IEnumerator testOnLevelUp(){
		yield return new WaitForSeconds(1f); 
		onLevelUp (1);
	}

	private void onLevelUp(int level){
		// Level n grants n-1 points in total; for example, level 3 stores 2.
		_currentLevel=level-1;
		refleshUI ();

	}

	//每次升級數值有改變,需要刷
	internal void refleshUI(int cl=-1){
		// Only a positive argument replaces the stored level; the default -1 keeps it.
		_currentLevel=cl>0?cl:_currentLevel;
		int plusPoint=playerAttr.getTotalPoint();
		// Example: stored level 2 with 1 point spent leaves 1, shown as "skill points : 1".
		if ( plusPoint < _currentLevel ) {

			//把玩家能達天的屬性列出來
			setLastPointText(_currentLevel -plusPoint);
			List<AttrType> canPlus= attrTable.listBy (unitPlayer.getCurrentWeapon(), _currentLevel, playerAttr);
			if(canPlus.Count>0){
				showUI(canPlus);
			}else {
				moveIn(false);
			}
		} else {
			moveIn (false);
		}


	}

	private void setLastPointText(int p){

		lastPoint.text="skill points : "+p+"";
	}
	private void moveIn(bool b){
		if (b) {
			// _moveIned tracks the panel state, so the animation plays only when the state
			// changes.
			if(!_moveIned)		gaui.MoveIn(GUIAnimSystem.eGUIMove.Both);
		} else {
			if(_moveIned)		gaui.MoveOut(GUIAnimSystem.eGUIMove.Both);
		}
		_moveIned=b;
	}

	internal bool isShowing(){
		return _moveIned;
	}

	private void showUI(List<AttrType> ts){
		updateButtonsCount (ts.Count);
		setupButtons (ts);

		moveIn (true);



	}

	private void setupButtons(List<AttrType> ts){
		for (int i=0;  i<ts.Count; i++ ) {
			AttrType t= ts[i];
			AttrImage img=attrTable. getAttrImage(t);
			currentButtons[i].img.sprite=img.sprite;
			currentButtons[i].init(this,playerAttr,t);
		}
	}

	List<AttrPlusButton> currentButtons=new List<AttrPlusButton>();

	/// <summary>
	/// When the count already matches, removeButtons(0) does nothing.
	/// </summary>
	private void updateButtonsCount(int count){
		if (count > currentButtons.Count) {
			addButtons(count-currentButtons.Count);
		}else{
			// Extras are removed from the front; the remaining buttons are reinitialized by
			// setupButtons.
			removeButtons (currentButtons.Count-count );
		}
	}

	private void addButtons(int v){
		for( int i=0;i<v;i++ ){

			AttrPlusButton pb=Instantiate(plusButtonPrefab,Vector3.zero,Quaternion.identity);
			// Parenting under the grid lets GridLayoutGroup place the new button.
			pb.transform.parent=gridLayout.transform;
			pb.transform.localScale=new Vector3(1f,1f,1f);
			pb.transform.localPosition=Vector3.zero;
			currentButtons.Add(pb);
		}
	}

	private void removeButtons(int v){
		for (int i=0; i<v; i++) {
			Destroy( currentButtons[0].gameObject);
			currentButtons.RemoveAt( 0 );
		}
	}

	public void onMouseEnter(){
		Cursor.visible=true;
		unitPlayer.DisableFire ();
	}

	public void onMouseExit(){
		Debug.Log ("onMouseExit");
		Cursor.visible=false;
		unitPlayer.EnableFire ();
	}

	/// <summary>
	/// Determining if the hit in the attrPlus rect.hit it must be return true.
	/// </summary>
	/// <returns><c>true</c> if this instance is hit in attr plus rect the specified v; otherwise, <c>false</c>.</returns>
	/// <param name="v">V.</param>
	internal bool isHitInAttrPlusRect (Vector2 v)
	{
		Vector2 t=v;
						// Example: with a screen height of 1080, v.y 1000 becomes -80 before the
						// rect test.
						t.y=-(Screen.height - t.y);
		return rectT.rect.Contains (t);
	}
}
