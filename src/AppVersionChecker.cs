/*
 * Checks at startup whether this build may still run. Start fetches /init through URestApi. onOk
 * parses the reply into InitDto and compares Constant.VERSION_NAME with the android minimum.
 * doUpgrade shows a dialog whose button opens the store page and quits.
 */
using BestHTTP;
using Newtonsoft.Json;
using System;
using UnityEngine;

public class AppVersionChecker : MonoBehaviour
{
    public class InitDto
    {
        public float androidMinVersion = 0;
        public float iosMinVersion = 0;
        public float desktopMinVersion = 0;
    }

    URestApi rest;
    AlertDialog alerter;
    // Use this for initialization
    void Start()
    {
        alerter = GameObject.FindObjectOfType<AlertDialog>();
        rest = GetComponent<URestApi>();
        rest.get("/init", onOk, (string s, HTTPRequestStates w, HTTPResponse r) =>
        {
        });
    }

    private void onOk(string msg)
    {
        try
        {
            InitDto dto = JsonConvert.DeserializeObject<InitDto>(msg);
            // For example, version 1.2 against a minimum of 1.3 prompts for an upgrade, while
            // equal versions pass.
            if (Constant.VERSION_NAME < getMinVersion(dto))
            {
                doUpgrade();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            doUpgrade();
        }
    }

    private float getMinVersion(InitDto d)
    {
        return d.androidMinVersion;
    }
    void doUpgrade()
    {
        string s = LanguageIniter.getI18nText("UpgradeNewVersion");
        alerter.show(s, () =>
        {
            IntentUtils.openUrl(Constant.GOOGLE_PLAY_SELF_URL); 
            Application.Quit();
        });
    }
}
