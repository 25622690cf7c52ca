/*
 * Lists the saved tanks and shows the chosen one's attributes and preview model. keys holds the
 * record's tank keys in list order and selectedIdx points into it; select reloads both on each
 * call, so play and delete act on the last choice. Deleting asks through YesNoDialog, then saves
 * and either selects the first tank or opens the creator.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TankSelector : MonoBehaviour
{
    GAui gaui;
    DialogManager dialogManager;
    ModelSetuper model;
    AttrLister attrLister;
    YesNoDialog ynDialog;

    /// <summary>
    /// One line a saved tank: index, name, level and weapon; the chosen one is marked with '>'.
    /// </summary>
    public Text listText;

    List<string> keys = new List<string>();
    int selectedIdx;

    void Awake()
    {
        this.gaui = GetComponent<GAui>();
        this.dialogManager = GetComponentInParent<DialogManager>();
        this.model = this.dialogManager.tankModel.GetComponentInChildren<ModelSetuper>();
        this.attrLister = GetComponentInChildren<AttrLister>();
        this.ynDialog = FindObjectOfType<YesNoDialog>();
    }

    internal GAui show()
    {
        // Selecting index 0 expects at least one saved tank, since select reads keys[index].
        this.select(0);
        this.gaui.MoveIn(GUIAnimSystem.eGUIMove.SelfAndChildren);
        return this.gaui;
    }

    public void select(int index)
    {
        var record = RecordStoreUtils.getRecord();
        var player = GameManager.getInstance().localPlayer;
        this.keys = record.listTankKeys();
        this.selectedIdx = index;
        var s = string.Empty;
        for (int i = 0; i < this.keys.Count; i++)
        {
            var tr = record.getTank(this.keys[i]);
            // The record keeps a weapon ID; getPlayerWeaponIdx turns it into an index into the
            // local player's weaponList.
            var w = player.weaponList[RecordLoadSaver.getPlayerWeaponIdx(player, tr.weaponId)];
            // Tank B at level 2 in row 1, when chosen, reads "> 1. B Lv.2 " followed by its weapon
            // name.
            s += (i == index ? "> " : "  ") + i + ". " + tr.name + " Lv." + tr.level + " " + w.weaponName + "\n";
        }
        this.listText.text = s;

        var tank = record.getTank(this.keys[index]);
        this.attrLister.reflesh(tank);
        this.model.change(tank.seriesId, tank.paintId, tank.level);
    }

    public void onPlayClick()
    {
        this.dialogManager.play(this.keys[this.selectedIdx]);
    }

    public void onDeleteClick()
    {
        // The key is taken now, so the answer removes the tank chosen when delete was clicked,
        // even if the selection changes meanwhile.
        var key = this.keys[this.selectedIdx];
        this.ynDialog.show(RecordStoreUtils.getRecord().getTank(key).name,
            LanguageIniter.getI18nText(Constant.I18N_ARE_YOU_DELETE),
            (bool b) =>
            {
                if (b)
                {
                    var record = RecordStoreUtils.getRecord();
                    record.removeTank(key);
                    RecordStoreUtils.getInstance().save(record);
                    // With the last tank gone, only the creator is left.
                    if (record.hasAnyTank())
                    {
                        this.select(0);
                    }
                    else
                    {
                        this.dialogManager.openCreateTankPage();
                    }
                }
            });
    }

    public void onNewClick()
    {
        this.dialogManager.openCreateTankPage();
    }
}
