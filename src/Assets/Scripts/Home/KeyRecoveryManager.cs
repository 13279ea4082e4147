/*
 * Tracks free key regeneration on a fixed period. SetServerTimeParameter anchors the last recovery
 * time to server time and enables recovery. From then on, each Update while the game timer is not
 * resetting grants one FreeKey per full period elapsed, below the KeyRecoveryMax cap, and keeps
 * RecoveryTime as the seconds left until the next key.
 */
using UnityEngine;
using System;

namespace Home {
  // Home Key回復管理クラス
  public class KeyRecoveryManager : BehaviourBase {

    /// <summary>
    /// Stays at MaxValue until SetServerTimeParameter runs; Update does nothing before then because
    /// isAllowedRecovery is still false.
    /// </summary>
    static private DateTime lastKeyRecoveryTime = DateTime.MaxValue;

    static private double _recoveryTime;
    static private bool isAllowedRecovery = false;

    public static double RecoveryTime {
      get { return _recoveryTime; }
    }

    void Update() {
      if (isAllowedRecovery && GameTimer.isResetTimer == false) {
        UpdateKeyRecoveryTime();
      }
    }

    protected override void OnDestroy() {
      base.OnDestroy();
    }

    static public void SetServerTimeParameter(Network.Api.Base.ResponseBase.ServerTime server_time) {
      if (server_time == null) {
        return;
      }
      // App再起動時
      if (server_time.BaseTime >= server_time.FullTime) {
        return;
      }

      // 前回Key回復からの現在の時間
      double total_time = (server_time.FullTime - server_time.BaseTime).TotalSeconds;
      // Example with a 300-second period: 1000 seconds between BaseTime and FullTime leave 100, so
      // offset is 200 and the last recovery is set 200 seconds before BaseTime. A remainder under
      // one second truncates to 0 and counts as a full 300, making offset 0.
      _recoveryTime = total_time % SystemConfigs.KeyRecoverySeconds;
      if ((int)(_recoveryTime) == 0) {
        _recoveryTime = SystemConfigs.KeyRecoverySeconds;
      }
      double offset_seconds = SystemConfigs.KeyRecoverySeconds - _recoveryTime;

      // 前回の回復時間を丸めて表現
      lastKeyRecoveryTime = server_time.BaseTime.AddSeconds(-offset_seconds);

      // Key回復を始める
      isAllowedRecovery = true;
    }

    // Key回復状態の更新
    private void UpdateKeyRecoveryTime() {
      // Keyが最大保持数になっていたら回復処理をとばす
      if (KeyParam.TotalKey >= SystemConfigs.KeyRecoveryMax) {
        return;
      }

      // 経過時間を計算
      DateTime now = GameTimer.Now;
      TimeSpan span_time = now - lastKeyRecoveryTime;
      double seconds = span_time.TotalSeconds;
      // Each pass grants one key and moves the anchor forward by exactly one period, so leftover
      // time carries over; with a 300-second period and 700 seconds elapsed, two keys are added
      // and 100 seconds remain.
      while (seconds >= SystemConfigs.KeyRecoverySeconds) {
        // Keyが最大保持数になっていたら回復処理をとばす
        if (KeyParam.TotalKey >= SystemConfigs.KeyRecoveryMax) {
          _recoveryTime = 0;
          // 上限になった時は時間情報をリセットする（これがないと上限突破した瞬間にIconが出現する）
          lastKeyRecoveryTime = GameTimer.Now;
          return;
        }
        // Key回復
        seconds -= SystemConfigs.KeyRecoverySeconds;
        lastKeyRecoveryTime = lastKeyRecoveryTime.Add(TimeSpan.FromSeconds(SystemConfigs.KeyRecoverySeconds));
        KeyParam.FreeKey++;
      }
      // Seconds until the next key; in the example above, 300 − 100 = 200.
      _recoveryTime = SystemConfigs.KeyRecoverySeconds - seconds;
    }

  }
}
