/*
 * Handles the service's answer to a sync request. On TOO_NEW it uploads the local record, on
 * TOO_OLD it replaces that record with the server data, and on NOT_CREATED it creates cloud data;
 * after each of these it calls the done callback. Errors also end with the done callback. When the
 * service reports no login, it logs in again and on success restarts the whole sync. A failed
 * relogin calls goToLoginPage instead of done.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class SyncDataHandler : XGunService.RestHandler<XGunService.SyncPlayerData>
{
	RecordClouder recordClouder;
	Action doneA;
	Action goToLoginPage;

	public SyncDataHandler (RecordClouder rc, Action da, Action gtp)
	{
		goToLoginPage = gtp;
		recordClouder = rc;
		doneA = da;
	}

	public void onError (Exception e)
	{
		Debug.Log ("UpdateDataHandler=" + e);
		doneA ();
	}

	public void onException (DrabeTixErrorDto dto)
	{
		Debug.Log ("UpdateDataHandler=" + dto);
		doneA ();
	}

	public void onNotLogin ()
	{
		LoginHandlerImpl l = new LoginHandlerImpl (this);
		XGunService.getInstance ().relogin (l);
	}

	/// <summary>
	/// Raises the ok event.
	/// 屬於本地端版本落後
	/// 屬於遠負端版本落後
	/// 資料不存在。
	/// 無法連線到伺服器
	/// </summary>
	/// <param name="dto">Dto.</param>
	public void onOk (XGunService.SyncPlayerData dto)
	{
		if (dto.state == XGunService.SyncPlayerData.State.TOO_NEW) {
			//模擬localData解決，直接從cache的資料傳遞到server。
			recordClouder.updateData ();
		} else if (dto.state == XGunService.SyncPlayerData.State.TOO_OLD) {
			RecordStoreUtils.getInstance ().setData (dto.uid, dto.data, dto.schemaVersion);
		} else if (dto.state == XGunService.SyncPlayerData.State.NOT_CREATED) {
			recordClouder.createData (ok => {
				Debug.Log ("refix create data=" + ok);
			});
		}
		// doneA runs without waiting for the upload or create started above to finish.
		doneA ();
	}

	private class LoginHandlerImpl : XGunService.RestHandler<LoginResultDto>, XGunService.LoginHandler
	{
		SyncDataHandler outer;

		public LoginHandlerImpl (SyncDataHandler s)
		{
			this.outer = s;
		}

		public void onError (Exception e)
		{
			outer.goToLoginPage ();
		}

		public void onException (DrabeTixErrorDto dto)
		{
			outer.goToLoginPage ();
		}

		public void onOk (LoginResultDto dto)
		{
			RecordClouder.getInstance ().sync (outer.doneA, outer.goToLoginPage);
		}
	}
}
