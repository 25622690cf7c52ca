// Stand-in for TDSTK's GameControl, TDS, ScoreUI and TextOverlay (a top-down shooter toolkit): the
// self player, score, game over, scene restart, layers and floating texts (printed as log lines).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TDSTK
{
    // Its state lives on an object it makes in the scene when first used, so a reload starts anew.
    public class GameControl : MonoBehaviour
    {
        static GameControl inst;
        int score;
        bool over;
        UnitPlayer player;

        static GameControl i()
        {
            if (inst == null) inst = new GameObject("GameControl").AddComponent<GameControl>();
            return inst;
        }

        // The scene's self player (playerSelf), kept once found.
        public static UnitPlayer GetPlayer()
        {
            var g = i();
            if (g.player == null)
                foreach (var p in FindObjectsOfType<UnitPlayer>())
                    if (p.playerSelf) g.player = p;
            return g.player;
        }

        public static bool IsGamePlaying() { return !i().over; }
        public static bool IsGameOver() { return i().over; }
        public static int GetScore() { return i().score; }

        public static void GainScore(int v)
        {
            i().score += v;
            var ui = FindObjectOfType<ScoreUI>();
            if (ui != null) ui.show(i().score);
        }

        // The self player's death.
        internal static void gameOver()
        {
            i().over = true;
            if (TDS.onGameOverE != null) TDS.onGameOverE(false);
        }

        public static void RestartScene() { SceneManager.LoadScene(SceneManager.GetActiveScene().name); }
    }

    public static class TDS
    {
        // Called with won = false when the self player dies.
        public static Action<bool> onGameOverE;
        public static int GetLayerAIUnit() { return LayerMask.NameToLayer("AI"); }
        public static int GetLayerPlayer() { return LayerMask.NameToLayer("Player"); }
    }

    // Shows the score on its Text and tells onScoreUpdate of every change.
    public class ScoreUI : MonoBehaviour
    {
        public Action<int> onScoreUpdate;

        internal void show(int score)
        {
            var t = GetComponent<Text>();
            if (t != null) t.text = score.ToString();
            if (onScoreUpdate != null) onScoreUpdate(score);
        }
    }

    // A text floating over the world; here one log line when shown.
    public class TextOverlay
    {
        readonly string text;

        public TextOverlay(Vector3 pos, string text, float size) { this.text = text; }
        public TextOverlay(Vector3 pos, string text, Color color, float size) { this.text = text; }
        public TextOverlay setDuration(float duration) { return this; }
        public TextOverlay setFixedPos(bool fixedPos) { return this; }
        public void show() { Debug.Log("TextOverlay: " + text); }
    }
}
