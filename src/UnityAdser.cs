using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdser : UnityAds
{

	// Use this for initialization
	void Awake ()
	{
		init ();
	}

	protected override void init ()
	{
		string gameId = null;
#if UNITY_EDITOR
		string iOSGameId = Constant.UNITY_IOS_ADS_INIT_KEY;
		string androidGameId = Constant.UNITY_ANDROID_ADS_INIT_KEY;
		if (!(iOSGameId == "null" || iOSGameId.Length < 5)) {
			gameId = iOSGameId;
		} else if (!(androidGameId == "null" || androidGameId.Length < 5)) {
			gameId = androidGameId;
		}
#elif UNITY_IOS
		gameId = Constant.UNITY_IOS_ADS_INIT_KEY;
#elif UNITY_ANDROID
		gameId = Constant.UNITY_ANDROID_ADS_INIT_KEY;
    #else
        gameId = null;
#endif

		if (string.IsNullOrEmpty (gameId)) {
			Debug.LogError ("Failed to initialize Unity Ads. Game ID is null or empty.");
		} else if (!Advertisement.isSupported) {
			Debug.LogWarning ("Unable to initialize Unity Ads. Platform not supported.");
		} else if (Advertisement.isInitialized) {
			Debug.Log ("Unity Ads is already initialized.");
		} else {
			Debug.Log (string.Format ("Initialize Unity Ads using Game ID {0} with Test Mode {1}.", gameId,
				Constant.UNITY_ADS_TEST_ENABLE ? "enabled" : "disabled"));
			Advertisement.Initialize (gameId, Constant.UNITY_ADS_TEST_ENABLE);
		}
	}

	public override void showFullScreen ()
	{
		if (Advertisement.IsReady (Constant.UNITY_ADS_DEFAULT_NAME)) {
			Advertisement.Show (Constant.UNITY_ADS_DEFAULT_NAME);
		}
	}

	public override bool showRewardedAd (object so)
	{
		var options = (ShowOptions)so;
		if (Advertisement.IsReady (Constant.UNITY_ADS_NAME)) {
			Advertisement.Show (Constant.UNITY_ADS_NAME, options);
			return true;
		} else {
			return false;
		}
	}

	public override bool isReady ()
	{
		return Advertisement.IsReady (Constant.UNITY_ADS_NAME);
	}
}
