/*
 * Creates and tracks overlays on this canvas: create instantiates the prefab, adds an overlay of
 * type T, parents it and initializes it, and a unit's destruction removes and destroys its overlay
 * through onDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUiOverlayManager : MonoBehaviour
{

    public GameObject overlayPrefab;

    List<PlayerOverlay> unitOverlayList = new List<PlayerOverlay>();

    CanvasScaler canvasScaler;
    Canvas canvas;
    void Awake()
    {
        this.canvas = GetComponent<Canvas>();
    }

    public void create<T>(TDSTK.Unit player) where T : PlayerOverlay
    {
        var g = Instantiate<GameObject>(this.overlayPrefab);
        var p = g.AddComponent<T>();
        p.gameObject.SetActive(true);
        p.transform.parent = transform;
        p.transform.localScale = new Vector3(1, 1, 1);
        this.unitOverlayList.Add(p);
        p.init(this.canvas, player, this.onDestroy);
    }

    private void onDestroy(PlayerOverlay po)
    {
        this.unitOverlayList.Remove(po);
        Destroy(po.gameObject);
    }
}
