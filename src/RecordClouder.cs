/*
 * Keeps the locally stored player record in step with the cloud service through one shared
 * instance that is created lazily. sync sends the local uid and data version, and a
 * SyncDataHandler decides the outcome; if the user is not logged in, the done callback runs
 * straight away. updateData uploads the serialized record only when the record is bound to the
 * cloud and the user is logged in. createData marks the record bound first, and CreateDataHandler
 * reverts that flag if the upload fails. A successful upload stores the returned data version in
 * PlayerPrefs.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 玩家遊戲紀錄雲端同步
/// </summary>
public class RecordClouder
{
	private static RecordClouder instance;
	private static readonly string KEY_DATA_VERSION = "playerDataVERSION";

	Record loadR ()
	{
		return RecordStoreUtils.getInstance ().load ();
	}
	/// <summary>
	/// 同步本機與遠端資料。
	/// </summary>
	/// <param name="doneA">Done a.</param>
	public void sync (Action doneA, Action goToLoginPage)
	{
		XGunService s = XGunService.getInstance ();
		if (s.isLogin ()) {
			XGunService.SyncRequestDto d = new XGunService.SyncRequestDto ();
			Record r = loadR ();
			d.dataVersion = r.dataVersion;
			d.uid = r.uid;
		
			SyncDataHandler sdh = new SyncDataHandler (this, doneA, goToLoginPage);
			s.syncData (d, sdh, sdh.onNotLogin);
		} else { //unable to sync
			doneA ();
		}
	}

	public bool updateData ()
	{
		if (loadR ().cloudBinded && XGunService.getInstance ().isLogin ()) {
			XGunService.PlayerUpdateDto d = getPlayerUpdateDto ();
			UpdateDataHandler ur = new UpdateDataHandler ();
			// Unlike sync, this call passes no third callback.
			XGunService.getInstance ().updateData (d, ur, null);
			return true;
		} else {
			return false;
		}
	}

	public void createData (Action<bool> onOk)
	{
		loadR ().cloudBinded = true;
		XGunService.PlayerUpdateDto d = getPlayerUpdateDto ();
		CreateDataHandler ur = new CreateDataHandler (this, onOk);
		XGunService.getInstance ().createData (d, ur);
	}

	XGunService.PlayerUpdateDto getPlayerUpdateDto ()
	{
		XGunService.PlayerUpdateDto r = new XGunService.PlayerUpdateDto ();
		r.data = RecordStoreUtils.getInstance ().save (loadR ());
		r.uid = loadR ().uid;
		r.dataVersion = loadR ().dataVersion;
		r.schemaVersion = RecordStoreUtils.SCHEMA_VERSION;
		return r;
	}

	private class UpdateDataHandler : XGunService.RestHandler<string>
	{
		public void onError (Exception e)
		{
			Debug.Log ("UpdateDataHandler=" + e);
		}

		public void onException (DrabeTixErrorDto dto)
		{
			Debug.Log ("UpdateDataHandler=" + dto);
		}

		public void onOk (string dto)
		{
			// The reply text is read as the new data version and kept under KEY_DATA_VERSION.
			PlayerPrefs.SetInt (KEY_DATA_VERSION, int.Parse (dto));
		}
	}

	private class CreateDataHandler : XGunService.RestHandler<string>
	{
		Action<bool> onRight;
		RecordClouder outer;

		public CreateDataHandler (RecordClouder outer, Action<bool> onRight)
		{
			this.outer = outer;
			this.onRight = onRight;
		}

		public void onError (Exception e)
		{
			revertBind ();
		}

		public void onException (DrabeTixErrorDto dto)
		{
			revertBind ();
		}

		public void onOk (string dto)
		{
			PlayerPrefs.SetInt (KEY_DATA_VERSION, int.Parse (dto));
			onRight (true);
		}

		/// <summary>
		/// The cleared flag is saved back through RecordStoreUtils so the unbound state lasts, and
		/// only then is false reported.
		/// </summary>
		private void revertBind ()
		{
			outer.loadR ().cloudBinded = false;
			RecordStoreUtils.getInstance ().save (outer.loadR ());
			onRight (false);
		}
	}

	public class AlreadyBindedException : Exception
	{
	}

	public static RecordClouder getInstance ()
	{
		if (instance == null) {
			instance = new RecordClouder ();
		}
		return instance;
	}
}
