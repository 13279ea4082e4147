/*
 * Base class for NGUI screens, with static helpers that set label text and color, sprite names,
 * click listeners and press sounds and quietly do nothing for null widgets, and helpers that
 * restart tweens of one tweenGroup and can wait for them to finish.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// NGUI を使う画面の基底（ボタン・ラベル・トゥイーンのヘルパー）
/// </summary>
public class UIBase : BehaviourBase
{
	public static void SetText( UILabel label, string text )
	{
		if( label != null ) { label.text = text; }
	}

	public static void SetTextColor( UILabel label, Color color )
	{
		if( label != null ) { label.color = color; }
	}

	public static void SetSpriteName( UISprite sprite, string spriteName )
	{
		if( sprite != null ) { sprite.spriteName = spriteName; }
	}

	public static void SetButtonListener( UIButton button, EventDelegate.Callback callback, bool oneShot = false )
	{
		if( button == null ) { return; }
		// Clearing first leaves the button with only this callback; a null callback leaves it with
		// none.
		button.onClick.Clear();
		if( callback != null ) { EventDelegate.Add( button.onClick, callback, oneShot ); }
	}

	/// <summary>
	/// ボタン押下時の SE を設定する
	/// </summary>
	public static void SetButtonSE( UIButton button, int seId )
	{
		if( button == null ) { return; }
		var info = button.GetComponent<Sound.ButtonInfo>();
		// The sound component is added only when missing, so repeated calls reuse it and just
		// change the id.
		if( info == null ) { info = button.gameObject.AddComponent<Sound.ButtonInfo>(); }
		info.seId = seId;
	}

	/// <summary>
	/// The enum overloads pass their value cast to int as the same sound id.
	/// </summary>
	public static void SetButtonSE( UIButton button, Sound.ButtonInfo.eType type ) { SetButtonSE( button, (int)type ); }
	public static void SetButtonSE( UIButton button, Sound.Manager.SEType type ) { SetButtonSE( button, (int)type ); }

	/// <summary>
	/// tweenGroup が一致するトゥイーンを再生し、全て終わるまで待つ
	/// </summary>
	public static IEnumerator PlayTweensAndWait( UITweener[] tweens, int tweenGroup = 1 )
	{
		// Starts the matching tweens, then waits a frame at a time until each one in the group is
		// no longer enabled; tweens of other groups are neither played nor awaited.
		PlayTween( tweens, tweenGroup );
		if( tweens == null ) { yield break; }
		foreach( var tween in tweens )
		{
			while( tween != null && tween.tweenGroup == tweenGroup && tween.enabled ) { yield return null; }
		}
	}

	public static void PlayTween( UITweener[] tweens, int tweenGroup )
	{
		if( tweens == null ) { return; }
		foreach( var tween in tweens )
		{
			if( tween == null || tween.tweenGroup != tweenGroup ) { continue; }
			// Reset first so a replay starts from the beginning rather than where the tween
			// stopped.
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}

	/// <summary>
	/// ボタンの押下表示（On 側のオブジェクト）を出す／戻す
	/// </summary>
	public void PushedBtnAnimation( GameObject onObject ) { SetActive( onObject, true ); }
	/// <summary>
	/// Both only switch the active state of the given object through SetActive.
	/// </summary>
	public void PushedBtnReverseAnimation( GameObject onObject ) { SetActive( onObject, false ); }
}
