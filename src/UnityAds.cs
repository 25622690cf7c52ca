/*
 * Abstract ad component: initialise, show full-screen or rewarded ads, report readiness.
 */
using UnityEngine;


public abstract class  UnityAds : MonoBehaviour
{
	protected abstract void init ();

	public abstract void showFullScreen();
	public abstract bool showRewardedAd (object showOptions);
	public abstract bool isReady ();
}
