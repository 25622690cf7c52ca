/*
 * Lets the player build a new tank: three indexes pick series, weapon and paint, and each step
 * wraps with a modulo and calls reflesh to update the labels and the preview model. Creating
 * stores a TankRecord in the saved record and starts play with its new key. Awake has to run
 * first, since it finds the dialog manager, the preview model and the back button.
 */
using UnityEngine;
using UnityEngine.UI;

public class TankCreator : MonoBehaviour
{
    GAui gaui;
    DialogManager dialogManager;
    ModelSetuper model;
    CreateBackButton backButton;

    public InputField nameInput;
    public Text seriesText, weaponText, paintText;

    int seriesIdx, weaponIdx, paintIdx;

    void Awake()
    {
        this.gaui = GetComponent<GAui>();
        this.dialogManager = GetComponentInParent<DialogManager>();
        this.model = this.dialogManager.tankModel.GetComponentInChildren<ModelSetuper>();
        this.backButton = GetComponentInChildren<CreateBackButton>();
    }

    internal GAui show()
    {
        // With no saved tank there is nothing to go back to.
        this.backButton.gameObject.SetActive(RecordStoreUtils.getRecord().hasAnyTank());
        this.reflesh();
        this.gaui.MoveIn(GUIAnimSystem.eGUIMove.SelfAndChildren);
        return this.gaui;
    }

    public void nextSeries()
    {
        // With three series, index 2 goes to (2 + 1) % 3 = 0, back to the first.
        this.seriesIdx = (this.seriesIdx + 1) % this.model.evolutionTree.modelSeries.Count;
        this.reflesh();
    }

    public void nextWeapon()
    {
        this.weaponIdx = (this.weaponIdx + 1) % GameManager.getInstance().localPlayer.weaponList.Count;
        this.reflesh();
    }

    public void nextPaint()
    {
        this.paintIdx = (this.paintIdx + 1) % this.model.paintingDB.list(true).Count;
        this.reflesh();
    }

    private void reflesh()
    {
        var paint = this.model.paintingDB.list(true)[this.paintIdx];
        this.seriesText.text = this.model.evolutionTree.modelSeries[this.seriesIdx].name;
        this.weaponText.text = GameManager.getInstance().localPlayer.weaponList[this.weaponIdx].weaponName;
        this.paintText.text = paint.name;
        // The third argument is the level that TankSelector passes from a saved tank; a new tank
        // previews at 1.
        this.model.change(this.seriesIdx, paint.id, 1);
    }

    public void onCreateClick()
    {
        var tr = new TankRecord();
        tr.name = this.nameInput.text;
        tr.seriesId = this.seriesIdx;
        // The record keeps the weapon's ID, not its list index; TankSelector maps it back.
        tr.weaponId = GameManager.getInstance().localPlayer.weaponList[this.weaponIdx].ID;
        tr.paintId = this.model.paintingDB.list(true)[this.paintIdx].id;
        var record = RecordStoreUtils.getRecord();
        tr.id = record.createTank(tr);
        RecordStoreUtils.getInstance().save(record);
        this.dialogManager.play(tr.id);
    }
}
