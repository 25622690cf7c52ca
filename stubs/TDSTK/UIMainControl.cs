// Stand-in for TDSTK_UI's UIMainControl (the UI part of a top-down shooter toolkit): the main HUD,
// whose pause button calls onPauseCb.
using System;
using UnityEngine;

namespace TDSTK_UI
{
    public class UIMainControl : MonoBehaviour
    {
        static UIMainControl instance;
        public Action onPauseCb;

        void Awake() { instance = this; }

        public static UIMainControl getInstance()
        {
            if (instance == null) instance = FindObjectOfType<UIMainControl>();
            return instance;
        }

        // The pause button's onClick.
        public void OnPauseButton()
        {
            if (onPauseCb != null) onPauseCb();
        }
    }
}
