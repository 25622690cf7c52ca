// Does Unity's part for the game: loads the scene, runs frames in real time (30 a second) and takes
// the typed commands the README lists. Tests drive it the same way: start(), run(command), frame().
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TDSTK;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    public const float FrameTime = 1f / 30;
    readonly TextWriter output;
    readonly Stopwatch clock = new Stopwatch();
    long frames;
    // Game time runs speed times as fast as the wall clock.
    public float speed = 1;
    bool quitCmd;

    public Host(TextWriter output = null)
    {
        this.output = output ?? Console.Out;
    }

    // The server of every URestApi in the scene and of the account service.
    public static void setServer(string host, int port)
    {
        SceneBuilder.serverHost = XGunService.getInstance().host = host;
        SceneBuilder.serverPort = XGunService.getInstance().port = port;
    }

    // True after quit, or once the game called Application.Quit.
    public bool stopped => quitCmd || PlayerLoop.quitRequested;

    // Registers the game scene under the name the scripts reload and loads it.
    public void start()
    {
        PlayerLoop.RegisterScene(SceneBuilder.SceneName, SceneBuilder.Build);
        PlayerLoop.LoadScene(SceneBuilder.SceneName);
        clock.Restart();
        frames = 0;
    }

    // The application quits: as Unity does, every scene object is destroyed (OnDestroy runs, so the
    // local tank saves its record).
    public void stop()
    {
        foreach (var g in PlayerLoop.scene.Where(g => g.transform.parent == null).ToList()) UnityEngine.Object.Kill(g);
    }

    // One frame of FrameTime * speed game time, then a sleep until its wall-clock time has come.
    public void frame()
    {
        PlayerLoop.RunFrame(FrameTime * speed);
        frames++;
        var ahead = frames * FrameTime - clock.Elapsed.TotalSeconds;
        if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
    }

    // Runs one command line and returns what it printed.
    public string run(string command)
    {
        var a = command.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return "";
        var sb = new StringBuilder();
        try
        {
            switch (a[0])
            {
                case "wait":
                    for (long n = (long)Math.Round(num(a[1]) / FrameTime); n > 0 && !stopped; n--) frame();
                    break;
                case "click":
                    click(a[1], sb);
                    break;
                case "send":
                    find(a[1]).SendMessage(a[2], a.Length > 3 ? arg(a[3]) : null);
                    break;
                case "type":
                    var f = find(a[1]);
                    f.GetComponent<InputField>().text = command.Trim().Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(2) ?? "";
                    f.SendMessage("onValueChange");
                    break;
                case "key":
                    Input.SetKeyUp(Enum.Parse<KeyCode>(a[1], true));
                    break;
                case "tap":
                    Input.SetMouseUp(new Vector3(num(a[1]), num(a[2]), 0));
                    break;
                case "stick":
                    var j = find(a[1]).GetComponent<ETCJoystick>();
                    if (a[2] == "off") j.release();
                    else j.drag(num(a[2]), num(a[3]));
                    break;
                case "screen":
                    screen(sb);
                    break;
                case "units":
                    units(sb);
                    break;
                case "speed":
                    speed = num(a[1]);
                    break;
                case "quit":
                    quitCmd = true;
                    break;
                default:
                    sb.AppendLine("unknown command: " + a[0]);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            sb.AppendLine("bad command: " + command.Trim() + " (" + e.Message + ")");
        }
        catch (Exception e)
        {
            // As in Unity, a script's exception in an event handler is logged and play goes on.
            UnityEngine.Debug.LogException(e);
        }
        output.Write(sb);
        output.Flush();
        return sb.ToString();
    }

    static float num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static object arg(string s)
    {
        if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return i;
        if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) return f;
        if (bool.TryParse(s, out var b)) return b;
        return s;
    }

    // Active scene objects by shown name: a name several objects share gets "#1", "#2"... in scene order.
    static Dictionary<string, GameObject> named()
    {
        var d = new Dictionary<string, GameObject>();
        foreach (var g in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).GroupBy(g => g.name))
        {
            var l = g.ToList();
            for (int i = 0; i < l.Count; i++) d[l.Count == 1 ? g.Key : g.Key + "#" + (i + 1)] = l[i];
        }
        return d;
    }

    static string nameOf(GameObject g, Dictionary<string, GameObject> d) => d.FirstOrDefault(kv => kv.Value == g).Key ?? g.name;

    static GameObject find(string name) => named().TryGetValue(name, out var g) ? g : throw new ArgumentException("no shown object " + name);

    // A press as Unity's event system gives it: only a shown, enabled, interactable button takes it.
    static void click(string name, StringBuilder sb)
    {
        var g = find(name);
        var b = g.GetComponent<Button>();
        var img = g.GetComponent<Image>();
        if (b != null && (!b.enabled || !b.interactable || img != null && !img.enabled))
        {
            sb.AppendLine(name + " does not take clicks now");
            return;
        }
        if (b != null && SceneBuilder.wired.Contains(b)) b.onClick.Invoke();
        else g.SendMessage("onClick");
    }

    // Each shown UI object, indented under its parent: pages and labels with their texts, buttons with
    // their labels (and sprite), input fields, sticks and images. A disabled image hides its object.
    void screen(StringBuilder sb)
    {
        var d = named();
        foreach (var c in UnityEngine.Object.FindObjectsOfType<Canvas>()) if (c.transform.parent == null) show(c.transform, 0, d, sb);
    }

    static void show(Transform t, int depth, Dictionary<string, GameObject> d, StringBuilder sb)
    {
        var g = t.gameObject;
        if (!g.activeInHierarchy) return;
        var img = g.GetComponent<Image>();
        if (img != null && (!img.enabled || img.fillAmount <= 0)) return;
        var n = nameOf(g, d);
        string line = null;
        var b = g.GetComponent<Button>();
        var input = g.GetComponent<InputField>();
        var text = g.GetComponent<Text>();
        var stick = g.GetComponent<ETCJoystick>();
        if (b != null)
        {
            var label = string.Join(" | ", g.GetComponentsInChildren<Text>().Where(x => x.enabled && x.text != "").Select(x => x.text));
            if (label == "" && img?.sprite == null) return;
            var marks = g.GetComponentsInChildren<Image>().Where(x => x != img && x.enabled && x.fillAmount > 0).Select(x => " <" + x.name + ">");
            line = n + " [button" + (b.enabled && b.interactable ? "" : ", off") + "] " + label + (img?.sprite != null ? " (" + img.sprite.name + ")" : "") + string.Concat(marks);
        }
        else if (input != null) line = n + " [input] " + input.text;
        else if (stick != null) line = n + " [stick" + (stick.isOnDrag ? " held " + stick.axisX.axisValue + "," + stick.axisY.axisValue : "") + "]";
        else if (g.GetComponent<GUIText>() != null) line = n + ": " + g.GetComponent<GUIText>().text;
        else if (g.GetComponent<ModelSetuper>() != null) line = n + ": " + model(g.GetComponent<ModelSetuper>());
        else if (text != null) line = text.enabled && text.text != "" ? n + ": " + text.text.TrimEnd().Replace("\n", " / ") : null;
        else if (img != null)
            line = n + " (image" + (img.sprite != null ? " " + img.sprite.name : "") + (img.fillAmount < 1 ? " fill " + img.fillAmount.ToString("0.00") : "")
                + (t.localScale.x != 1 ? " scale " + t.localScale.x.ToString("0.00") : "") + ")";
        else if (g.GetComponent<GAui>() != null || g.GetComponent<MonoBehaviour>() != null) line = n;
        if (line != null) sb.Append(' ', depth * 2).AppendLine(line);
        if (b != null || input != null) return;
        foreach (var c in t.children.ToList()) show(c, line != null ? depth + 1 : depth, d, sb);
    }

    // The shown model: turret and body art, and paint.
    static string model(ModelSetuper m) => m.head.name.Replace("(Clone)", "") + " " + m.body.name.Replace("(Clone)", "") + " " + m.paintingDB.configs[m.paintId].name;

    // Each live unit: name, kind, x and z, hit points of full, and for tanks level, exp, weapon and
    // score; then the items lying on the field.
    static void units(StringBuilder sb)
    {
        foreach (var u in UnityEngine.Object.FindObjectsOfType<Unit>())
        {
            var p = u.transform.position;
            sb.Append(u.name + " " + u.getUnitType() + " x=" + p.x.ToString("0.0") + " z=" + p.z.ToString("0.0") + " hp=" + u.hitPoint.ToString("0") + "/" + u.hitPointFull.ToString("0"));
            if (u is UnitPlayer up)
            {
                var lt = u.GetComponent<LocalTank>();
                var rt = u.GetComponent<RemoteTank>();
                var ai = u.GetComponent<AiFakePlayer>();
                var nick = up.playerSelf ? lt?.nickname : rt != null ? rt.nickname : ai?.nickname;
                var score = up.playerSelf ? GameControl.GetScore() : rt != null ? rt.score : ai != null ? ai.score : 0;
                sb.Append(" name=" + nick + " lv=" + up.progress.level + " exp=" + up.progress.exp + " weapon=" + up.getCurrentWeapon().weaponName + " score=" + score
                    + " model=" + model(u.GetComponent<ModelSetuper>()));
            // Effect art shown on the unit (EffectList, evolution flash).
            var fx = u.transform.children.Select(c => c.name).Where(c => c.EndsWith("(Clone)") && !c.Contains("Turret") && !c.Contains("Body")).Select(c => c.Replace("(Clone)", ""));
            if (fx.Any()) sb.Append(" effects=" + string.Join(",", fx));
            }
            sb.AppendLine();
        }
        foreach (var c in UnityEngine.Object.FindObjectsOfType<Collectible>())
            sb.AppendLine(c.name + " Item x=" + c.transform.position.x.ToString("0.0") + " z=" + c.transform.position.z.ToString("0.0"));
    }
}
