/*
 * Swaps a UI Image between pressed and normal sprites on pointer enter and exit. Awake caches the
 * Image that Start and both handlers then use.
 */
using UnityEngine;
using UnityEngine.UI;

public class MobileButton : MonoBehaviour
{
    protected Image img;
    public Sprite pressSprie;
    public Sprite normalSprite;
    public void Awake()
    {
        img = GetComponent<Image>();
    }
    public void Start()
    {
        img.sprite = normalSprite;
    }
    public void onMouseEnter()
    {
        img.sprite = pressSprie;
    }

    public void onMouseExit()
    {
        img.sprite = normalSprite;
    }
}
