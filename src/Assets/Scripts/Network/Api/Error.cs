namespace Network.Api
{
	// 通信結果（OnFinish に渡す）
	public enum Error
	{
		/// <summary>
		/// Only None counts as success in the handlers shown.
		/// </summary>
		None,				// 成功 (api_status 1)
		NetworkError,		// 接続できない・タイムアウト
		HttpError,			// HTTP エラー応答
		InvalidResponse,	// 応答が読めない
		Refused,			// サーバーが拒否 (api_status 2)
		Maintenance,		// メンテナンス中 (api_status 3)
		Update,				// 強制アップデート (api_status 4)
		Canceled,			// Manager.Reset で取り消し
	}
}
