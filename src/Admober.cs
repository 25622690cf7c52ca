/*
 * Wraps AdMob banner and interstitial ads in one shared instance that is created when the class is
 * first used. Building that instance starts loading an interstitial. showFullScreen shows the
 * interstitial only if it has loaded, then at once requests the next one; waitShowFullScreen
 * retries this every half second until it succeeds. showBanner destroys the current banner before
 * it loads a new one at the bottom.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

public class Admober
{
	private Admober ()
	{
		requestInterstitial ();
	}

	private static Admober instance = new Admober ();
	// interstitial ads
	InterstitialAd interstitial;
	BannerView bannerView;

	public void showBanner ()
	{
		//adMobBannerID
		string adUnitId = "YOUR_ADMOB_BANNER_UNIT_ID";
		// The earlier banner goes first, as only the latest one is kept.
		destoryBannerView ();
		bannerView = new BannerView (adUnitId, AdSize.Banner, AdPosition.Bottom);
		AdRequest request = new AdRequest.Builder ().Build ();
		bannerView.LoadAd (request);
	}

	public void destoryBannerView ()
	{
		if (bannerView != null) {
			bannerView.Destroy ();
		}
	}

	public bool showFullScreen ()
	{
		if (interstitial.IsLoaded ()) {
			Debug.Log ("showFullScreen");
			interstitial.Show ();
			requestInterstitial ();
			return true;
		} else {
			return false;
		}
	}

	public IEnumerator waitShowFullScreen ()
	{
		
		while (!showFullScreen ()) {
			Debug.Log ("waitShowFullScreen");
			yield return new WaitForSeconds (0.5f);
		}
	}
		

	private void requestInterstitial ()
	{
		string adUnitId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
		interstitial = new InterstitialAd (adUnitId);
		AdRequest request = new AdRequest.Builder ().Build ();
		interstitial.LoadAd (request);
	}

	public static Admober getInstance ()
	{
		return instance;
	}
}
