/*
 * Keeps one lazily made instance that posts JSON to host:port through a URestApi it creates on
 * first use. A 2xx body is handed to onOk, deserialized to T unless T is string; a failed request
 * goes to onError, a 401 to onNotLogin when one is given, and any other reply to onException.
 * relogin wraps its handler in LoginKeeper, which stores the returned token before passing the
 * result on.
 */
using System;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Account service client: sign-in and the cloud copy of the record. The session token rides in
/// the query string; a 401 reply means the session is missing or expired.
/// </summary>
public class XGunService
{
	private static XGunService instance;
	public string host = "127.0.0.1";
	public int port = Constant.SERVER_BATEL_PORT;
	private string token;
	private URestApi rest;

	public class SyncRequestDto
	{
		public int dataVersion;
		public string uid;
	}

	public class PlayerUpdateDto
	{
		public string data;
		public string uid;
		public int dataVersion;
		public int schemaVersion;
	}

	public class SyncPlayerData
	{
		public enum State
		{
			SYNCED,
			TOO_NEW,
			TOO_OLD,
			NOT_CREATED
		}

		public State state;
		public string uid;
		public string data;
		public int schemaVersion;
	}

	public interface RestHandler<T>
	{
		void onOk (T dto);

		void onError (Exception e);

		void onException (DrabeTixErrorDto dto);
	}

	public interface LoginHandler : RestHandler<LoginResultDto>
	{
	}

	public bool isLogin ()
	{
		// Being logged in only means the stored record has an email; the token is not checked.
		return !string.IsNullOrEmpty (RecordStoreUtils.getRecord ().email);
	}

	public void syncData (SyncRequestDto d, RestHandler<SyncPlayerData> h, Action onNotLogin)
	{
		post ("/account/sync", d, h, onNotLogin);
	}

	public void updateData (PlayerUpdateDto d, RestHandler<string> h, Action onNotLogin)
	{
		post ("/account/update", d, h, onNotLogin);
	}

	public void createData (PlayerUpdateDto d, RestHandler<string> h)
	{
		post ("/account/create", d, h, null);
	}

	public void relogin (LoginHandler h)
	{
		Record r = RecordStoreUtils.getRecord ();
		// The email and password come from the stored record, so relogin repeats the saved
		// sign-in.
		post<LoginResultDto> ("/account/login", new { email = r.email, password = r.password }, new LoginKeeper (this, h), null);
	}

	/// <summary>
	/// A reply with no response is a failed request; without onNotLogin a 401 is an error body.
	/// </summary>
	void post<T> (string path, object body, RestHandler<T> h, Action onNotLogin)
	{
		if (rest == null) {
			rest = new GameObject ("XGunService").AddComponent<URestApi> ();
		}
		// Host and port are copied on every call, so changes to this object's fields reach the
		// next request.
		rest.host = host;
		rest.port = port;
		// Before any login the token is null and the query carries an empty token=.
		rest.postJson (path + "?token=" + Uri.EscapeDataString (token ?? ""), body, s => {
			h.onOk (typeof(T) == typeof(string) ? (T)(object)s : JsonConvert.DeserializeObject<T> (s));
		}, (string s, HTTPRequestStates st, HTTPResponse res) => {
			if (res == null) {
				h.onError (new Exception (s));
			} else if (res.StatusCode == 401 && onNotLogin != null) {
				onNotLogin ();
			} else {
				h.onException (JsonConvert.DeserializeObject<DrabeTixErrorDto> (res.DataAsText));
			}
		});
	}

	private class LoginKeeper : RestHandler<LoginResultDto>
	{
		XGunService outer;
		LoginHandler h;

		public LoginKeeper (XGunService outer, LoginHandler h)
		{
			this.outer = outer;
			this.h = h;
		}

		public void onOk (LoginResultDto dto)
		{
			// The token is stored before the handler runs, so requests the handler makes carry it.
			outer.token = dto.token;
			h.onOk (dto);
		}

		public void onError (Exception e)
		{
			h.onError (e);
		}

		public void onException (DrabeTixErrorDto dto)
		{
			h.onException (dto);
		}
	}

	public static XGunService getInstance ()
	{
		if (instance == null) {
			instance = new XGunService ();
		}
		return instance;
	}
}
