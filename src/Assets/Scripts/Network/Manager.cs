/*
 * Sends API calls as JSON POSTs one at a time. AddQueue appends a call and starts Run if it is
 * idle, and Run sends the head of the queue until the queue is empty. Before each send the common
 * post fields are filled from the stored player id and session. The reply is turned into an Error
 * from the network state and api_status. A successful user/login reply updates the session and
 * player id used by later calls. Failures may open modals and wait for them, and one of them
 * offers a retry. Reset cancels every pending call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Network
{
	/// <summary>
	/// API 通信。キューの順に一つずつ POST し、結果を OnFinish で一度だけ返す
	/// </summary>
	public class Manager : BehaviourSingleton<Manager>
	{
		private const string PlayerIdKey = "Network.PlayerId";
		private const int VersionId = 1;
		/// <summary>
		/// Passed to UnityWebRequest.timeout, where 0 would mean no timeout.
		/// </summary>
		private const int TimeoutSeconds = 10;	// 実時間

		// user/login で受け取るセッション
		private static string sessionId;

		// メンテ・アップデートの案内（重ねて出さない）
		private static Common.Modal.Object appStatusModal;

		// 先頭が送信中
		private readonly List<Api.Base> queue = new List<Api.Base>();
		/// <summary>
		/// True while a Run coroutine is active. AddQueue checks it so that only one loop sends at
		/// a time.
		/// </summary>
		private bool isRunning;
		/// <summary>
		/// Kept in a field so that Reset and OnDestroy can dispose a request that is still in
		/// flight.
		/// </summary>
		private UnityWebRequest request;

		/// <summary>
		/// user/login の player.id。次のログインまでセーブの場所が変わらないよう PlayerPrefs に残す
		/// </summary>
		public static int PlayerId
		{
			// Gives 0 until a login reply with a non-zero player id has been stored.
			get { return PlayerPrefs.GetInt(PlayerIdKey, 0); }
			private set
			{
				PlayerPrefs.SetInt(PlayerIdKey, value);
				PlayerPrefs.Save();
			}
		}

		public static void AddQueue(Api.Base api)
		{
			var self = Instance;
			self.queue.Add(api);
			if (!self.isRunning)
			{
				self.isRunning = true;
				self.StartCoroutine(self.Run());
			}
		}

		/// <summary>
		/// T が送信待ちか送信中
		/// </summary>
		public static bool ExistQueue<T>() where T : Api.Base
		{
			// Checks IsExist first. The call being sent counts too, because it stays at the head
			// of the queue until it finishes.
			return IsExist && Instance.queue.Any(a => a is T);
		}

		/// <summary>
		/// キューとセッションを捨てる（残っていた通信は Canceled で終わる）
		/// </summary>
		public static void Reset()
		{
			// Cleared even when there is no instance, so the next call goes out with an empty
			// session id.
			sessionId = null;
			if (!IsExist) { return; }

			var self = Instance;
			self.StopAllCoroutines();
			self.isRunning = false;
			self.DisposeRequest();

			// The queue is copied and cleared before any OnFinish runs. A callback that queues a
			// new call therefore starts a fresh Run on an empty queue, and the copy being iterated
			// does not change.
			var canceled = self.queue.ToArray();
			self.queue.Clear();
			foreach (var api in canceled) { Finish(api, Api.Error.Canceled, 0); }
		}

		protected override void OnDestroy()
		{
			DisposeRequest();
			base.OnDestroy();
		}

		private IEnumerator Run()
		{
			while (queue.Count > 0)
			{
				// The head is removed only inside Request, so a retry resends the same object.
				yield return Request(queue[0]);
			}
			isRunning = false;
		}

		private IEnumerator Request(Api.Base api)
		{
			while (true)
			{
				// Filled again on every pass, so a retry carries a fresh local_time and checksum.
				FillPost(api.Post);

				// system/getUrl だけは最初の URL へ
				string url = (api is Api.SystemGetUrl) ? ServerConfig.DefaultApiUrl : ServerConfig.ApiUrl;
				if (!url.EndsWith("/")) { url += "/"; }

				request = new UnityWebRequest(url + api.ApiPath, "POST");
				request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(api.PostToJson()));
				request.downloadHandler = new DownloadHandlerBuffer();
				request.SetRequestHeader("Content-Type", "application/json");
				request.timeout = TimeoutSeconds;
				request.SendWebRequest();
				while (!request.isDone) { yield return null; }

				// Read before DisposeRequest releases the request object.
				long responseCode = request.responseCode;
				Api.Error error = ReadResponse(api, request);
				DisposeRequest();

				if (error == Api.Error.None)
				{
					KeepLogin(api);
				}
				else if (error == Api.Error.Maintenance || error == Api.Error.Update)
				{
					if (api.IsDisplayModalIfFailed) { OpenAppStatusModal(api, error); }
					// Waits for an open maintenance or update modal even when this call did not
					// open it, so later calls do not go out while it is shown. The call then
					// finishes with its error.
					while (appStatusModal != null && appStatusModal.IsOpen) { yield return null; }
				}
				else if (error == Api.Error.Refused && api.IsDisplayModalIfFailed)
				{
					// サーバーが受け付けなかった：知らせる
					Common.Modal.Object modal = Common.Modal.Manager.OpenOneButton(
						LocalizeManager.GetUi("NETWORK_REFUSED_TITLE"), LocalizeManager.GetUi("NETWORK_REFUSED_TEXT"), LocalizeManager.GetUi("OK"));
					while (modal != null && modal.IsOpen) { yield return null; }
				}
				else if (error != Api.Error.Refused && api.IsDisplayModalIfFailed)
				{
					// 通信失敗：リトライするか聞く
					bool retry = false;
					Common.Modal.Object modal = Common.Modal.Manager.OpenYesNoText(
						LocalizeManager.GetUi("NETWORK_00001"), LocalizeManager.GetUi("NETWORK_00003"),
						LocalizeManager.GetUi("NETWORK_00004"), () => retry = true,
						LocalizeManager.GetUi("NO"), null);
					while (modal != null && modal.IsOpen) { yield return null; }
					// A retry returns to the top and sends the same call again. Choosing No falls
					// through and finishes with the error.
					if (retry) { continue; }
				}

				// Removed before Finish, so an OnFinish callback sees a queue without this call.
				queue.Remove(api);
				Finish(api, error, responseCode);
				yield break;
			}
		}

		private static void FillPost(Api.Base.PostBase post)
		{
			if (post == null) { return; }

			post.player_id = PlayerId;
			post.session_id = sessionId ?? string.Empty;
			post.version_id = VersionId;
			post.local_time = Api.Base.DateTimeToStr(GameTimer.Now);
			// Hashes the player id, session id and local time joined as text. For example, player
			// 12 with an empty session and time t hashes the string "12" followed by t.
			post.check_sum = Crypt.MD5.Hash(post.player_id + post.session_id + post.local_time);
		}

		private static Api.Error ReadResponse(Api.Base api, UnityWebRequest req)
		{
			// Transport and HTTP errors are checked before the body, so an error response is never
			// parsed as JSON.
			if (req.isNetworkError) { return Api.Error.NetworkError; }
			if (req.isHttpError) { return Api.Error.HttpError; }

			string text = (req.downloadHandler != null) ? req.downloadHandler.text : null;
			if (string.IsNullOrEmpty(text)) { return Api.Error.InvalidResponse; }
			try
			{
				api.ResponseFromJson(text);
			}
			catch (Exception e)
			{
				Debug.LogWarning(api.ApiPath + ": " + e.Message);
				return Api.Error.InvalidResponse;
			}

			var response = api.Response;
			// Any status that matches none of Success, Maintenance or Update ends as Refused,
			// including values the client does not know.
			if (response == null || response.api_status == null) { return Api.Error.InvalidResponse; }
			if (response.api_status.Is(AppStatus.Success)) { return Api.Error.None; }
			if (response.api_status.Is(AppStatus.Maintenance)) { return Api.Error.Maintenance; }
			if (response.api_status.Is(AppStatus.Update)) { return Api.Error.Update; }
			return Api.Error.Refused;
		}

		// user/login の結果からプレイヤーとセッションを取る
		private static void KeepLogin(Api.Base api)
		{
			var login = api as Api.UserLogin;
			if (login == null || login.response_data == null) { return; }

			if (login.response_data.session != null) { sessionId = login.response_data.session.id; }
			// A player id of 0 is ignored, so a reply without a real player keeps the stored id.
			if (login.response_data.player != null && login.response_data.player.id != 0) { PlayerId = login.response_data.player.id; }
		}

		private static void OpenAppStatusModal(Api.Base api, Api.Error error)
		{
			// Returns while such a modal is open, so maintenance and update notices are never
			// stacked.
			if (appStatusModal != null && appStatusModal.IsOpen) { return; }

			if (error == Api.Error.Maintenance)
			{
				appStatusModal = Common.Modal.Manager.OpenMaintenance(
					LocalizeManager.GetUi("NETWORK_MAINTENANCE_TITLE"), LocalizeManager.GetUi("NETWORK_MAINTENANCE_TEXT"));
			}
			else
			{
				// 強制アップデート：ストアへ
				UrlConfigs.SetStoreUrl(api.Response.store_url);
				appStatusModal = Common.Modal.Manager.OpenOneButton(
					LocalizeManager.GetUi("NETWORK_UPDATE_TITLE"), LocalizeManager.GetUi("NETWORK_UPDATE_TEXT"),
					LocalizeManager.GetUi("OK"), () => { if (!string.IsNullOrEmpty(UrlConfigs.StoreUrl)) { Application.OpenURL(UrlConfigs.StoreUrl); } });
			}
		}

		private static void Finish(Api.Base api, Api.Error error, long responseCode)
		{
			try
			{
				// Exceptions thrown by a callback are logged, so one failing OnFinish cannot stop
				// Run or the cancel loop in Reset.
				api.OnFinish(error, responseCode);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		private void DisposeRequest()
		{
			if (request == null) { return; }
			request.Dispose();
			request = null;
		}
	}
}
