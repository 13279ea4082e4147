/*
 * Base for full-screen home views: In and Out push or pop the view on the crash reporting view
 * stack, block all UI input while the subclass's _In or _Out runs, and ignore a second call made
 * before the first one finishes.
 */
using System.Collections;
using UnityEngine;

// ホーム上の全画面ビュー（ヘルプ・設定・ショップ等）の基底
public abstract class MainBase : UIBase
{
	private bool mInRequest = false;
	private bool mOutRequest = false;

	protected abstract string ViewName { get; }
	protected abstract IEnumerator _In();
	protected abstract IEnumerator _Out();

	public IEnumerator In()
	{
		// 多重に In されてしまった
		if( mInRequest ) { yield break; }
		mInRequest = true;

		Fabric.Crashlytics.Crashlytics.PushView( ViewName, true );

		UICamera.ignoreAllEvents = true;
		yield return _In();
		UICamera.ignoreAllEvents = false;

		mInRequest = false;
	}

	public IEnumerator Out()
	{
		// 多重に Out されてしまった
		if( mOutRequest ) { yield break; }
		mOutRequest = true;

		Fabric.Crashlytics.Crashlytics.PopView();

		UICamera.ignoreAllEvents = true;
		yield return _Out();
		UICamera.ignoreAllEvents = false;

		mOutRequest = false;
	}
}
