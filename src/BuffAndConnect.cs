/*
 * Picks a game server, then syncs the player's cloud record before it hands control back through
 * the connect callback. In local mode it only waits for the frame rate to settle and passes on a
 * bundle marked ok. Otherwise it pings every active URestApi, waits for the frame rate, then waits
 * on each PingBundle in turn and keeps the one with the lowest score. Each PingBundle scores the
 * reply delay plus how well its best room is filled, and destroys its URestApi's GameObject once a
 * result is in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using BestHTTP;
using Newtonsoft.Json;
using System;

/// <summary>
/// Ping Online and Buff
/// Sync Cloud Record
/// Connect All Login Server
/// </summary>
public class BuffAndConnect : MonoBehaviour
{
	//expecte: [GameManager,BuffAndConnect]
	// req: [Record, Slot] local
	// req: Server
	private Action<PingBundle> onConnected;

	public List<URestApi> rests = new List<URestApi> ();
	private List<PingBundle> bundles = new List<PingBundle> ();

	public void connect (Action<PingBundle> a)
	{
		onConnected = a;
		if (ModeConfigs.i ().config.wsLocal) {
			StartCoroutine (buffFPSToConnect (() => {
				PingBundle p = new PingBundle ();
				p.ok = true;
				syncCloudData (p);
			}));
		} else {
			ping ();
		}
	}

	/// <summary>
	/// onConnected runs once the sync finishes or is skipped. If the relogin fails, the Account scene
	/// loads instead.
	/// </summary>
	private void syncCloudData (PingBundle p)
	{
		RecordClouder.getInstance ().sync (() => {
			this.onConnected (p);
		}, () => {
			SceneManager.LoadScene ("Account");
		});
	}

	private void ping ()
	{
		foreach (URestApi ua in rests) {
			if (ua.isActiveAndEnabled) {
				pingOne (ua);
			}
		}
		// The pings are already in flight while this frame-rate wait runs, so the two overlap.
		StartCoroutine (buffFPSToConnect (onBuffReady));
	}

	private void onBuffReady ()
	{
		StartCoroutine (waitAllPingResult ());
	}

	/// <summary>
	/// Checks every half second whether the smoothed frame rate is above 27. For example, a
	/// smoothDeltaTime of 0.03 gives about 33 fps and ends the wait. After 12 seconds the callback
	/// runs anyway.
	/// </summary>
	internal static IEnumerator buffFPSToConnect (Action a)
	{
		float wAt = Time.time;
		while (Time.time - wAt < 12) {//MaxWait 12sec
			yield return new WaitForSeconds (0.5f);
			float fps = 1 / Time.smoothDeltaTime;
			if (fps > 27) {//UpTo 27FPS
				break;
			}
		}
		a ();
	}

	private IEnumerator waitAllPingResult ()
	{
		PingBundle ans = null;
		float score = float.MaxValue;
		foreach (var pb in bundles) {
			while (!pb.done) {
				yield return new WaitForSeconds (0.5f);
			}
			// Because the test is strictly less-than, the earlier bundle in the list wins when two
			// scores are equal.
			if (pb.score < score) {
				score = pb.score;
				ans = pb;
			}
		}
		syncCloudData (ans);
	}

	private void pingOne (URestApi ua)
	{
		var pb = new PingBundle (ua);
		string path = "/api/v1/rf/ping/TankIO?timestamp=" + Time.time;	
		Debug.Log (ua.host + " GO");
		ua.postJson (path, null, s => {
			pb.correct (Time.time, s);
		}, (withTip, s, r) => {
			Debug.Log (ua.host + " No");
			pb.error (withTip);
		});
		bundles.Add (pb);	
	}

	/// <summary>
	/// Ping bundle
	/// 是與伺服器的ping結果
	/// </summary>
	public class PingBundle
	{
		internal float endTime;
		internal bool ok;
		internal bool done = false;
		URestApi ua;
		internal PingResult result;
		internal float score;
		internal PingResult.RoomInfo bestRoom = new PingResult.RoomInfo ();

		public PingBundle ()
		{
		}

		public PingBundle (URestApi ua)
		{
			this.ua = ua;
		}

		internal void correct (float time, string s)
		{
			try {
				ok = true;
				endTime = time;
				result = JsonConvert.DeserializeObject<PingResult> (s);
				foreach (var r in result.list) {
					// Every room gets a websocket URL built from the host and port of the server
					// that answered.
					r.wsUrl = "ws://" + ua.host + ":" + ua.port + "/rfws";
				}
				setDone ();
			} catch (Exception e) {
				// An answer that is no ping result counts as a failed ping.
				Debug.Log (e);
				error (s);
				return;
			}
			Debug.Log (ua.host + ":" + ua.port + " OK  s=" + s);
		}

		public void calcScore ()
		{
			if (ok) {
				// For example, an endTime of 10.20 with a timestamp of 10.10 gives 0.1 * 150 = 15.
				float s = (endTime - float.Parse (result.timestamp)) * 150;//0.01->1.5
				score = s;
				score += getBestRoomScore ();
			} else {
				// A failed ping gets a fixed large score, so answered servers rank ahead unless
				// their own score is larger.
				score = 9999999;
			}
		}

		private float getBestRoomScore ()
		{
			// With an empty room list the result is 999999, and bestRoom keeps its default values.
			float score = 999999;
			foreach (var r in result.list) {
				float roomS = getRoomScore (r);
				if (roomS < score) {
					score = roomS;
					bestRoom = r;
				}
			}
			return score;
		}

		private float getRoomScore (PingResult.RoomInfo r)
		{
			// Lower is better. With a maxPlayerCount of 20 the cutoff is 16: 17 players returns
			// 170, while 6 players returns |6 - 10| = 4. Rooms near half full win, and rooms over
			// 80% full are pushed down.
			int halfMax = (int)(r.maxPlayerCount * 0.8f);
			if (r.currentCount > halfMax) {
				return r.currentCount * 10;
			}
			int wantCount = r.maxPlayerCount / 2;
			return Mathf.Abs (r.currentCount - wantCount);
		}

		internal void error (string s)
		{
			ok = false;
			setDone ();
		}

		/// <summary>
		/// The score is set before done, so waitAllPingResult never reads a bundle whose score has
		/// not been computed yet.
		/// </summary>
		void setDone ()
		{
			calcScore ();
			done = true;
			Destroy (ua.gameObject);
		}
	}
}
