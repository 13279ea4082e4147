/*
 * Holds system settings tuned by the server: key recovery time and cap, wait times before the
 * store, SNS and survey prompts come back, ad design, ad display and ad rate, scroll type, and how
 * long before a quest popup comes back. Each has a built-in default, read through static read-only
 * properties on the singleton instance. Setup copies values from a server-status response over
 * these fields, so any setting the response lacks keeps its current value. The flag-like ints
 * become bools by comparing with 1, so 0, 2 or any other value reads as false.
 */
using Network.Api;

/// <summary>
/// システム設定
/// </summary>
public class SystemConfigs : Singleton<SystemConfigs>
{
    /// <summary>
    /// 次回ストアに行かせるまでの秒数
    /// </summary>
    private double _reReviewSeconds = 0;

    /// <summary>
    /// 次回SNS案内をさせるまでの秒数
    /// </summary>
    private double _reSnsSeconds = 0;

    /// <summary>
    /// 次回アンケートに答えさせるまでの秒数
    /// </summary>
    private double _reEnqueteSeconds = 0;

    /// <summary>
    /// 鍵の復活にかかる時間
    /// </summary>
    private double _keyRecoverySeconds = 60;

    /// <summary>
    /// 鍵の最大所持数
    /// </summary>
    private int _keyRecoveryMax = 100;

    /// <summary>
    /// 広告デザイン（0=既存、1=CM）
    /// </summary>
    private int _adDesign = 0;

    /// <summary>
    /// ボタンの見た目スクロールが出来るか
    /// </summary>
    private int _scrollType = 1;

    /// <summary>
    /// 広告ボタンを表示するか（0=非表示、1=表示）
    /// </summary>
    private int _adDisplay = 1;

    /// <summary>
    /// 広告プレイ準備率（0～100）
    /// </summary>
    private int _adRate = 100;
    
    /// <summary>
    /// クエストのポップアップが再度発生するまでの時間（単位：秒）
    /// </summary>
    private double _questRepopTime = 0;

    /// <summary>
    /// 鍵の復活にかかる時間
    /// </summary>
    public static double KeyRecoverySeconds { get { return Instance._keyRecoverySeconds; } }

    /// <summary>
    /// 鍵の最大所持数
    /// </summary>
    public static int KeyRecoveryMax { get { return Instance._keyRecoveryMax; } }

    /// <summary>
    /// 次回ストアに行かせるまでの秒数
    /// </summary>
    public static double ReReviewSeconds { get { return Instance._reReviewSeconds; } }

    /// <summary>
    /// 次回SNS案内をさせるまでの秒数
    /// </summary>
    public static double ReSnsSeconds { get { return Instance._reSnsSeconds; } }

    /// <summary>
    /// 次回アンケートに答えさせるまでの秒数
    /// </summary>
    public static double ReEnqueteSeconds { get { return Instance._reEnqueteSeconds; } }

    /// <summary>
    /// 広告デザインを変更するかどうか？
    /// </summary>
    public static bool IsChangedAdDesign { get { return (Instance._adDesign == 1); } }

    /// <summary>
    /// ボタンのスクロール表示ができるかどうか
    /// </summary>
    public static bool IsScrollTypeEnable { get { return (Instance._scrollType == 1); } }

    /// <summary>
    /// 広告ボタンを表示するかどうか？
    /// </summary>
    public static bool IsAdDisplay { get { return (Instance._adDisplay == 1); } }

    /// <summary>
    /// 広告プレイ準備率（0～100）
    /// </summary>
    public static int AdRate { get { return Instance._adRate; } }
    
    /// <summary>
    /// クエストのポップアップが再度発生するまでの時間（単位：秒）
    /// </summary>
    public static double QuestRepopTime { get { return Instance._questRepopTime; } }

    /// <summary>
    /// セットアップ
    /// </summary>
    /// <param name="response">サーバーステータス取得のレスポンス</param>
    public static void Setup(SystemGetServerStatus.ResponseData response)
    {
        // レスポンスの中に欲しいデータが入っていなければ無視する
        if (response == null) { return; }
        // A missing status or list abandons the whole update, so every setting stays as it was.
        if (response.status == null) { return; }
        if (response.status.list == null) { return; }

        // レスポンスの中に欲しいデータが入っていれば処理する
        foreach (SystemGetServerStatus.List status in response.status.list)
        {
            // A null entry is skipped on its own, so it does not stop the entries after it.
            if (status == null) { continue; }
            // The id is cast to the enum, and ids with no case here fall through and are ignored.
            // Entries are applied in list order, so a repeated id ends with the last value.
            switch ((Network.ServerStatusType)status.id)
            {
                case Network.ServerStatusType.KeyRecoverySec:
                    // Values are stored as sent, with no range check: a KeyRecoverySec entry of
                    // 300 makes KeyRecoverySeconds return 300.
                    Instance._keyRecoverySeconds = status.value;
                    break;
                case Network.ServerStatusType.KeyRecoveryMax:
                    Instance._keyRecoveryMax = status.value;
                    break;
                case Network.ServerStatusType.ReReviewSec:
                    Instance._reReviewSeconds = status.value;
                    break;
                case Network.ServerStatusType.ReSnsSec:
                    Instance._reSnsSeconds = status.value;
                    break;
                // AdDesign, ScrollType and AdDisplay are stored raw. Their bool properties treat
                // only 1 as true.
                case Network.ServerStatusType.AdDesign:
                    Instance._adDesign = status.value;
                    break;
                case Network.ServerStatusType.ScrollType:
                    Instance._scrollType = status.value;
                    break;
                case Network.ServerStatusType.AdDisplay:
                    Instance._adDisplay = status.value;
                    break;
                case Network.ServerStatusType.AdRate:
                    // AdRate is not clamped here, so a value outside 0 to 100 reaches callers
                    // unchanged.
                    Instance._adRate = status.value;
                    break;
                case Network.ServerStatusType.QuestRepopTime:
                    Instance._questRepopTime = status.value;
                    break;
                case Network.ServerStatusType.ReEnqueteSec:
                    Instance._reEnqueteSeconds = status.value;
                    break;
            }
        }
    }
}
