/*
 * Holds the menu and in-game UI components of the tank game: an alert dialog, an attribute grid,
 * an animated loading label, a live leaderboard, the entry dialog flow, small buttons, a level
 * bar, a name filter and the base for floating player overlays. DialogManager drives the entry
 * flow. show hides the loading panel and then opens the tank selector or creator. play loads the
 * chosen tank, starts the game and tears the menu down. Leaderboard, LevelExpMonitor and
 * LoadingText poll on timers through InvokeRepeating. PlayerOverlay subclasses supply the name and
 * hit-point source, while the base places the overlay over its unit every frame.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Shows a text message through its GAui animation and runs a callback when confirmed.
/// </summary>
public class AlertDialog : MonoBehaviour
{
    GAui gaui;
    public Text text;

    /// <summary>
    /// Defaults to a no-op so confirm can call it without a null check; a listener given to show
    /// stays in place for later calls that pass none.
    /// </summary>
    public Action confirmListener = () => { };

    private void Awake()
    {
        this.gaui = GetComponent<GAui>();
    }

    public void show(string t, Action confirmListener = null)
    {
        this.text.text = t;
        if (confirmListener != null)
        {
            this.confirmListener = confirmListener;
        }
        this.gaui.MoveIn(GUIAnimSystem.eGUIMove.Self);
    }

    public void confirm()
    {
        // The dialog starts moving out before the listener runs, so it is already hiding even if
        // the listener throws.
        this.gaui.MoveOut(GUIAnimSystem.eGUIMove.Self);
        this.confirmListener();
    }
}

/// <summary>
/// Fills a grid with one button tile per attribute of a tank, each showing the attribute's image
/// and value.
/// </summary>
public class AttrLister : MonoBehaviour
{
    public AttrLevelTable db;
    GridLayoutGroup gridGroup;
    TankRecord tank;

    Button prefab;
    void Awake()
    {
        this.gridGroup = GetComponent<GridLayoutGroup>();
        this.initPrefab();
    }

    /// <summary>
    /// Copies the first Button child as a template and deactivates the copy; the copy is created
    /// without a parent, so the child sweep in clearOldList never finds or destroys it.
    /// </summary>
    private void initPrefab()
    {
        var tile = GetComponentInChildren<Button>();
        this.prefab = Instantiate<Button>(tile);
        this.prefab.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the whole grid: old tiles are destroyed, then one tile is built per entry of the
    /// tank's attrMap, in the dictionary's enumeration order.
    /// </summary>
    public void reflesh(TankRecord tr)
    {
        this.tank = tr;
        this.clearOldList();

        this.setupList(this.tank.attrMap);
    }

    private void clearOldList()
    {
        // GetComponentsInChildren skips inactive objects, so only active tiles are destroyed here,
        // including the scene tile the template was copied from if it is active.
        var list = GetComponentsInChildren<Button>();
        foreach (var t in list)
        {
            Destroy(t.gameObject);
        }
    }

    private void setupList(Dictionary<AttrType, int> attrMap)
    {
        foreach (var key in attrMap.Keys)
        {
            createTile(key, attrMap[key]);
        }
    }

    private void createTile(AttrType at, int p)
    {
        var ai = this.db.getAttrImage(at);

        var tile = Instantiate<Button>(this.prefab);
        tile.gameObject.SetActive(true);
        tile.GetComponent<Image>().sprite = ai.sprite;
        // Appending an empty string turns the integer into its decimal text, e.g. 12 becomes "12".
        tile.GetComponentInChildren<Text>().text = p + string.Empty;
        // Assigning parent keeps the world transform, so local scale and position are reset
        // afterwards.
        tile.transform.parent = transform;
        tile.transform.localScale = new Vector3(1, 1, 1);
        tile.transform.localPosition = Vector3.zero;
    }
}

/// <summary>
/// Animates a label as its base text followed by a run of dots that grows and shrinks.
/// </summary>
public class LoadingText : MonoBehaviour
{
    Text text;
    public string baseText = "Loading";
    public bool useI18n = false;

    public bool played { get; private set; }

    void Awake()
    {
        this.text = GetComponent<Text>();
    }

    private void Start()
    {
        if (useI18n)
        {
            // The translation happens once, in Start, so a baseText changed later is shown
            // untranslated.
            this.baseText = LanguageIniter.getI18nText(this.baseText);
        }
        this.start();
    }

    float count;
    void refleshText()
    {
        // PingPong bounces count between 0 and 15, and count rises by one per tick, so the dots go
        // 0, 1, …, 15, 14, … and back; e.g. count 17 gives 13 dots.
        var dots = Mathf.PingPong(count, 15);
        string s = string.Empty;
        for (int i = 0; i < dots; i++)
        {
            s += ".";
        }
        this.text.text = this.baseText + s;
        count++;
    }

    /// <summary>
    /// CancelInvoke stops every Invoke on this component, not only the dot animation; count is
    /// kept, so a later start resumes mid-cycle.
    /// </summary>
    public void stop()
    {
        if (this.played)
        {
            this.played = false;
            CancelInvoke();
        }
    }

    /// <summary>
    /// The played flag stops repeated start calls from stacking timers; the first tick comes after
    /// 1 s, then one every 0.15 s.
    /// </summary>
    public void start()
    {
        if (!this.played)
        {
            this.played = true;
            InvokeRepeating("refleshText", 1f ,0.15f);
        }
    }
}

/// <summary>
/// Shows up to listCount rows of names and scores for the local player, remote tanks and fake AI
/// players, refreshed on a timer.
/// </summary>
public class Leaderboard : MonoBehaviour
{
    /// <summary>
    /// Set in the constructor, so getInstance returns the most recently constructed Leaderboard.
    /// </summary>
    private static Leaderboard instance = null;

    public int listCount = 10;

    List<Text> rowViews = new List<Text>();
    Button template;

    public Leaderboard()
    {
        instance = this;
    }
    void Awake()
    {
        this.template = GetComponentInChildren<Button>();
        this.initRows();
    }

    public class RowData
    {
        public TDSTK.UnitType type;
        public string pid;
        public string name;
        public int score;
    }

    /// <summary>
    /// Each enable schedules a refresh after 0.5 s and then one every 3.5 s.
    /// </summary>
    void OnEnable()
    {
        InvokeRepeating("reflesh", 0.5f, 3.5f);
    }

    /// <summary>
    /// The scene's template button serves as the first row, so listCount - 1 copies make listCount
    /// rows in all; e.g. listCount 10 adds 9.
    /// </summary>
    private void initRows()
    {
        var cr = this.listCount - 1;
        this.rowViews.Add(this.template.GetComponentInChildren<Text>());
        for (int i = 0; i < cr; i++)
        {
            this.createRow();
        }
    }

    private void createRow()
    {
        var row = Instantiate<Button>(this.template);
        var tram = row.GetComponent<RectTransform>();
        tram.SetParent(this.transform);
        tram.localScale = new Vector3(1, 1, 1);
        tram.localPosition = Vector3.zero;
        this.rowViews.Add(row.GetComponentInChildren<Text>());
    }

    /// <summary>
    /// Rows are rewritten only while this component is active and both GameControl and GameManager
    /// report play; otherwise the last values stay. With 14 players and listCount 10 only the top
    /// 10 show; with 3, the other 7 rows stay cleared.
    /// </summary>
    private void reflesh()
    {
        if (isActiveAndEnabled
            && TDSTK.GameControl.IsGamePlaying()
            && GameManager.getInstance().status == GameStatus.Playing)
        {
            clearRowViews();
            var list = this.listLeaderboard();

            var len = list.Count > this.listCount ? this.listCount : list.Count;
            for (int i = 0; i < len; i++)
            {
                var row = list[i];
                var rv = this.rowViews[i];
                rv.text = row.name + " " + row.score;
            }
        }
    }

    /// <summary>
    /// Any exception from a row is swallowed so the remaining rows still clear.
    /// </summary>
    private void clearRowViews()
    {
        foreach (var item in this.rowViews)
        {
            try
            {
                item.text = string.Empty;
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Gathers the local row, then remote tanks, then fake AI players when a spawner exists, and
    /// sorts them.
    /// </summary>
    private List<RowData> listLeaderboard()
    {
        var rs = new List<RowData>();
        var localRow = getSelfRow();
        rs.Add(localRow);
        // Each remote repo gives at most one row, for its first RemoteTank; repos without one are
        // skipped.
        var remoteTanks = GameManager.getInstance().sc.getRemoteRepos();
        foreach (var rr in remoteTanks.Values)
        {
            var rt = this.getRemoteTank(rr);
            if (rt != null)
            {
                var row = this.getRow(rt);
                rs.Add(row);
            }
        }

        if (FakePlayerSpawer.getInstance() != null)
        {
            foreach (var item in FakePlayerSpawer.getInstance().list)
            {
                var row = this.getRowByFakeAi(item);
                rs.Add(row);
            }
        }
        rs.Sort((RowData x, RowData y) =>
        {
            // Negating the comparison puts the highest score first; List.Sort is unstable, so tied
            // players may swap places between refreshes.
            return -x.score.CompareTo(y.score);
        });

        return rs;
    }

    private RowData getRowByFakeAi(AiFakePlayer p)
    {
        return new RowData
        {
            type = TDSTK.UnitType.OpponentPlayer,
            score = p.score,
            name = p.nickname
        };
    }

    RowData getRow(RemoteTank rt)
    {
        return new RowData
        {
            type = TDSTK.UnitType.OpponentPlayer,
            pid = rt.pid,
            score = rt.score,
            name = rt.nickname
        };
    }

    /// <summary>
    /// Returns the first value in the repo's map that is a RemoteTank, or null when there is none.
    /// </summary>
    RemoteTank getRemoteTank(RFNEet.RemotePlayerRepo rpr)
    {
        foreach (var item in rpr.getMap().Values)
        {
            if (item is RemoteTank)
            {
                return (RemoteTank)item;
            }
        }
        return null;
    }

    /// <summary>
    /// The score comes from GameControl, while the name and pid come from GameManager's local tank
    /// and repo.
    /// </summary>
    RowData getSelfRow()
    {
        return new RowData
        {
            type = TDSTK.UnitType.SelfPlayer,
            score = TDSTK.GameControl.GetScore(),
            name = GameManager.getInstance().localTank.nickname,
            pid = GameManager.getInstance().sc.localRepo.pid,
        };
    }

    public static Leaderboard getInstance()
    {
        return instance;
    }
}

/// <summary>
/// Back button that asks the enclosing DialogManager to show the tank selector.
/// </summary>
public class CreateBackButton : MonoBehaviour
{
    DialogManager dialogManager;

    void Awake()
    {
        this.dialogManager = this.GetComponentInParent<DialogManager>();
    }

    public void onClick()
    {
        this.dialogManager.openSelectTankPage();
    }
}

public class DialogManager : MonoBehaviour
{
    public GAui loading;
    public TDSTK.UnitPlayer player;
    TankCreator tankCreator;
    TankSelector tankSelector;
    PlayerGouster playerGouster;

    public System.Action onUIShow = () => { };
    public System.Action onUIClose = () => { };
    public GameObject hud;

    /// <summary>
    /// Stays null until delayShow assigns it, so the open methods and play need show to have
    /// completed; each open call moves the current dialog out before replacing it.
    /// </summary>
    GAui currentDialog;

    StartMenu startMenu;
    public GAui tankModel;

    void Awake()
    {
        this.tankCreator = GetComponentInChildren<TankCreator>();
        this.tankSelector = GetComponentInChildren<TankSelector>();
        this.startMenu = GetComponentInChildren<StartMenu>();
    }

    void Start()
    {
        Cursor.visible = true;
        // The gouster stays in fixed mode until play switches it to moved mode.
        this.playerGouster = new PlayerGouster(this.player);
        this.playerGouster.setFixedGoust();
    }

    public void openCreateTankPage()
    {
        this.currentDialog.MoveOut(GUIAnimSystem.eGUIMove.SelfAndChildren);
        this.currentDialog = this.tankCreator.show();
    }

    public void openSelectTankPage()
    {
        this.currentDialog.MoveOut(GUIAnimSystem.eGUIMove.SelfAndChildren);
        this.currentDialog = this.tankSelector.show();
    }

    /// <summary>
    /// goplayed lets play take effect once; later calls do nothing.
    /// </summary>
    bool goplayed = false;
    internal void play(string tankId)
    {
        if (!goplayed)
        {
            this.goplayed = true;
            Cursor.visible = false;
            this.hud.SetActive(true);
            this.destroyEnterUI();
            // The chosen tank record is loaded into the local player before the gouster changes
            // mode and the game starts.
            GameManager.getInstance().recordLoadSaver.load(
                GameManager.getInstance().localPlayer,
                tankId
            );
            this.playerGouster.setMoveedGoust();
            GameManager.getInstance().startPlay(this.playerGouster);
        }
    }

    private void destroyEnterUI()
    {
        this.currentDialog.MoveOut(GUIAnimSystem.eGUIMove.SelfAndChildren);
        this.tankModel.MoveOut(GUIAnimSystem.eGUIMove.SelfAndChildren);

        this.startMenu.close();
        this.onUIClose();
        StartCoroutine(delayDestroy());
    }

    /// <summary>
    /// The menu objects are destroyed 0.7 s after their MoveOut calls, and after that tankModel,
    /// tankCreator, tankSelector and startMenu are gone.
    /// </summary>
    IEnumerator delayDestroy()
    {
        yield return new WaitForSeconds(0.7f);
        Destroy(tankModel.gameObject);
        Destroy(tankCreator.gameObject);
        Destroy(tankSelector.gameObject);
        Destroy(startMenu.gameObject);
    }

    internal void show()
    {
        loading.MoveOut(GUIAnimSystem.eGUIMove.Self);
        StartCoroutine(delayShow());
    }

    /// <summary>
    /// Runs 0.35 s after the loading panel starts moving out and picks the selector when the saved
    /// record has any tank, otherwise the creator. An exception is only logged, and the steps after
    /// it, such as onUIShow, do not run.
    /// </summary>
    IEnumerator delayShow()
    {
        yield return new WaitForSeconds(0.35f);
        try
        {
            if (RecordStoreUtils.getRecord().hasAnyTank())
            {
                currentDialog = this.tankSelector.show();
            }
            else
            {
                currentDialog = this.tankCreator.show();
            }
            this.tankModel.MoveIn(GUIAnimSystem.eGUIMove.SelfAndChildren);
            this.startMenu.show();
            this.onUIShow();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }
}

/// <summary>
/// removeForPlatform destroys this button's GameObject in Start with no condition.
/// </summary>
public class ExitButton : MonoBehaviour
{
    void Start()
    {
        this.removeForPlatform();
    }

    public void onClick()
    {
        Application.Quit();
    }

    void removeForPlatform()
    {
        Destroy(gameObject);
    }
}
/// <summary>
/// Starts a reload on the toolkit player when one exists and is not already reloading; the player
/// is looked up once in Start.
/// </summary>
public class ReloadButton : MonoBehaviour
{
    TDSTK.UnitPlayer player;

    private bool isReloading;

    void Start()
    {
        this.player = TDSTK.GameControl.GetPlayer();
    }

    public void onClick()
    {
        if (this.player != null && !this.player.Reloading())
        {
            this.player.Reload();
        }
    }
}
/// <summary>
/// Every refleshRate seconds, starting 0.2 s in, writes the local player's level and scales the
/// bar's width by the current level's progress; refleshRate is read only in Start.
/// </summary>
public class LevelExpMonitor : MonoBehaviour
{
    GameManager gm;
    TDSTK.UnitPlayer up;

    public float refleshRate = 1f;
    public Image expBar;
    public Text levelText;
    void Start()
    {
        this.gm = GameManager.getInstance();
        this.up = gm.localPlayer;
        InvokeRepeating("reflesh", 0.2f, this.refleshRate);
    }

    void reflesh()
    {
        this.levelText.text = this.up.progress.level + string.Empty;
        this.expBar.transform.localScale = new Vector3(
            this.up.progress.GetCurrentLevelProgress(),
            1, 1);
    }
}
public class NameInputFilter : MonoBehaviour
{
    InputField input;

    string lastChangeStr = string.Empty;

    void Awake()
    {
        this.input = this.GetComponent<InputField>();
    }

    /// <summary>
    /// Round-tripping through ASCII replaces each non-ASCII character with '?', e.g. "Tänk" becomes
    /// "T?nk".
    /// </summary>
    public void onValueChange()
    {
        this.input.text = System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(this.input.text));
    }
}

/// <summary>
/// Base for a name and hit-point overlay that follows a unit on screen; subclasses supply the name,
/// when the bar shows and its fill fraction.
/// </summary>
public abstract class PlayerOverlay : MonoBehaviour
{
    public TDSTK.Unit unit;
    Image hpbar;

    RectTransform canvasRectT, rectTram, hpbarRectTram;
    Vector2 fullSize;
    CanvasScaler scaler;
    Canvas canvas;

    Text nameText;

    internal abstract string getNickName();
    protected abstract bool showHpbar(TDSTK.Unit unit);
    internal abstract float getHpPercentage();

    /// <summary>
    /// Must run before the first LateUpdate, which reads unit and rectTram. The bar is the first
    /// Image on this object or its children. getNickName is called at the end, so subclasses set
    /// their own fields before calling base.init.
    /// </summary>
    public virtual void init(Canvas canvas, TDSTK.Unit u, Action<PlayerOverlay> destroyCB)
    {
        this.unit = u;
        this.canvas = canvas;
        this.scaler = canvas.GetComponent<CanvasScaler>();
        this.canvasRectT = canvas.GetComponent<RectTransform>();
        this.hpbar = GetComponentInChildren<Image>();
        this.rectTram = GetComponent<RectTransform>();
        this.hpbarRectTram = hpbar.GetComponent<RectTransform>();
        this.fullSize = hpbarRectTram.sizeDelta;

        unit.SetDestroyCallback((TDSTK.Unit up) =>
        {
            destroyCB(this);
        });
        nameText = GetComponentInChildren<Text>();
        nameText.text = this.getNickName();
    }

    private void LateUpdate()
    {
        // Converts the unit's world position to screen pixels, drops depth and scales the result
        // into canvas units.
        var screenPos = Camera.main.WorldToScreenPoint(this.unit.thisT.position);
        screenPos.z = 0;
        this.rectTram.anchoredPosition = screenPos * getScaleFactor();
        this.rectTram.localPosition = new Vector3(this.rectTram.localPosition.x, this.rectTram.localPosition.y, 0);

        if (showHpbar(this.unit))
        {
            this.hpbar.enabled = true;
            this.setupHp();
        }
        else
        {
            this.hpbar.enabled = false;
        }
    }

    /// <summary>
    /// ConstantPixelSize divides by the scale factor; ScaleWithScreenSize uses reference width over
    /// screen width, e.g. 1280 over 1920 gives 0.667, so screen x 960 maps to 640. Other modes use
    /// 1.
    /// </summary>
    private float getScaleFactor()
    {
        if (scaler.uiScaleMode == CanvasScaler.ScaleMode.ConstantPixelSize)
        {
            return 1f / scaler.scaleFactor;
        }
        else if (scaler.uiScaleMode == CanvasScaler.ScaleMode.ScaleWithScreenSize)
        {
            return scaler.referenceResolution.x / Screen.width;
        }
        return 1f;
    }

    private void setupHp()
    {
        var t = getHpPercentage();
        this.hpbarRectTram.localScale = new Vector3(t, 1, 1);
    }
}
