/*
 * Mode tabs whose colors follow their selection state. The tab set starts on the tab of the
 * current config mode, and selecting a tab saves that mode and restarts the scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
[Serializable]
public class ModelTabUiInfo{
	public Color bgColor;
	public Color textColor;
}

public class ModeTab : Tab
{
    
    public ModelTabUiInfo selectedInfo,unselectedInfo;
    public GameMode mode;
    public Image selectImg;
    Image bgImg;
    Text text;
    new void Awake()
    {
        base.Awake();
        bgImg = GetComponent<Image>();
        text = GetComponentInChildren<Text>();
    }
    public override void reflesh()
    {
        var info = selected?selectedInfo:unselectedInfo;
        // selectImg shows only on the selected tab.
        selectImg.enabled =selected;
        bgImg.color = info.bgColor;
        text.color =info.textColor;
    }
}

public class ModeTabset:Tabset
{
    MobileModeLoader modeLoader;
    new void Awake()
    {
        base.Awake();
        modeLoader = FindObjectOfType<MobileModeLoader>();
        onSelected = onModeSelect;
    }

    /// <summary>
    /// Every tab is cast to ModeTab, and a mode that no tab has throws.
    /// </summary>
    protected override Tab initSelectTab()
    {
        foreach(var i in tabs){
            var t = (ModeTab) i;
            if (ModeConfigs.i().config.mode == t.mode)
            {
                return t;
            }
        }
        throw new Exception("not find mode="+ModeConfigs.i().config.mode);
    }
    void onModeSelect(Tab t)
    {
        modeLoader.changeMode(((ModeTab)t).mode);
    }
}
