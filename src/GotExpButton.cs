/*
 * Drives the rewarded-video button. Every frame it shows a loading state until an ad is ready.
 * Then it either enables the button or shows the wait until the next allowed video, measured from
 * videoRewardAt in the saved record. A video watched to the end adds one pending reward, which
 * ExpRewarder converts at the next start.
 */
using System;
using TDSTK;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class GotExpButton : MonoBehaviour
{
    public Text text;
    private Button button;
    private Image img;
    private LoadingText loading;
    private UnityAds unityAds;
    string tankId;

    private void Awake()
    { 
        button = GetComponent<Button>();
        img = GetComponent<Image>();
        loading = text.GetComponent<LoadingText>();
        unityAds = GameObject.FindObjectOfType<UnityAds>();
    }

    // Use this for initialization
    void Start()
    {
        GameManager.getInstance().onStartPlayeCb += () =>
        {
            this.tankId = GameManager.getInstance().localTank.tankId;
        };
    }

    // Update is called once per frame
    void Update()
    {
        updateStatus();
    }

    public void onClick()
    {

        ShowOptions so = new ShowOptions();
        // Skipped or failed videos give nothing; only ShowResult.Finished credits a reward.
        so.resultCallback = (ShowResult result) =>
        {
            if (result == ShowResult.Finished)
            {
                onPlayVideoCallback(result);
            }
        };
        unityAds.showRewardedAd(so);
    }

    /// <summary>
    /// Credits a reward for a video watched to the end, then restarts so ExpRewarder pays it at the
    /// next start.
    /// </summary>
    private void onPlayVideoCallback(object result)
    {
        RecordStoreUtils.getRecord().expReward++;
        RecordStoreUtils.getRecord().videoRewardAt = DateTime.Now;
        RecordStoreUtils.getInstance().save(RecordStoreUtils.getRecord());

        GameControl.RestartScene();
    }

    private void updateStatus()
    {

        if (unityAds.isReady())
        {
            var ts = nextPlayTime();
            setupLoading(false);
            // A negative span means the cool-down since the last reward has passed.
            if (ts.TotalSeconds < 0)
            {
                setupCanWatch();
            }
            else
            {
                setupUnWatch(ts);
            }
        }
        else
        {
            setupLoading(true);
        }
    }

    private void setupCanWatch()
    {
        this.img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
        this.button.interactable = true;
    }
    private void setupUnWatch(TimeSpan ts)
    {
        // Shows the minutes and seconds parts without padding, so 1 minute 5 seconds reads 1:5,
        // and whole hours are not shown.
        this.text.text = ts.Minutes + ":" + ts.Seconds;
        this.img.color = new Color(img.color.r, img.color.g, img.color.b, 0.85f);
        this.button.interactable = false;
    }

    private void setupLoading(bool _loading)
    {
        if (_loading)
        {
            loading.start();
        }
        else
        {
            loading.stop();
        }
        // Loading turns the Button component off entirely, which is separate from the interactable
        // flag set by the two watch states.
        this.button.enabled = !_loading;
    }

    private TimeSpan nextPlayTime()
    {
        var lastAt = RecordStoreUtils.getRecord().videoRewardAt;

        // The next allowed time is the last reward time plus Constant.VIDEO_AD_WAIT_TIME seconds.
        var nextAt = lastAt.AddSeconds(Constant.VIDEO_AD_WAIT_TIME);
        var now = DateTime.Now;

        return nextAt - now;

    }
}
