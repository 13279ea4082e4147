/*
 * Static helpers that load a modal prefab from Resources and parent it under the given transform,
 * or the current UI root. They set the title and text, then lay out buttons. Each returns the
 * modal's Object, or null when the prefab fails to load.
 */
using System;
using UnityEngine;



namespace Common.Modal
{
	public static class Manager
	{
		public static Object Open( string title, string text, Transform parent = null )
		{
			return Open( "Common/Modal_YN", title, text, parent );
		}

		public static Object Open( string prefabName, string title, string text, Transform parent = null )
		{
			var modal = Resources.Load<GameObject>( prefabName );
			if( modal == null ) { return null; }
			// With no parent and no current root, the modal is instantiated with a null parent.
			if( parent == null && UI.Root.Current != null ) { parent = UI.Root.Current.transform; }
			var modalControllerCmp = BehaviourBase.Instantiate<Object>( modal, parent );
			return modalControllerCmp.SetTitleAndText( title, text );
		}

		public static Object OpenOneButton( string title, string text, string buttonText, EventDelegate.Callback onClick = null )
		{
			// A null or empty title picks the prefab without a title.
			var modal = Open( string.IsNullOrEmpty( title ) ? "Common/Modal_YN_NoTitle" : "Common/Modal_YN", title, text, null );
			if( modal == null ) { return null; }

			return modal.SetOneButton( buttonText, onClick );
		}

		public static Object OpenYesNoSprite( string title, string text, EventDelegate.Callback onClickOk, EventDelegate.Callback onClickNo )
		{
			var modal = Open( title, text );
			if( modal == null ) { return null; }

			return modal.SetYesNoSprite( onClickOk, onClickNo );
		}

		public static Object OpenYesNoText( string title, string text, string buttonTextOk, EventDelegate.Callback onClickOk, string buttonTextNo, EventDelegate.Callback onClickNo )
		{
			var modal = Open( title, text );
			if( modal == null ) { return null; }

			return modal.SetYesNoText( buttonTextOk, onClickOk, buttonTextNo, onClickNo );
		}
		/// <summary>
		/// Adds no button setup, so buttons stay as the maintenance prefab has them.
		/// </summary>
		public static Object OpenMaintenance( string title, string text )
		{
			var modal = Open( "Common/Modal_Maintenance", title, text );
			if( modal == null ) { return null; }
			
			return modal;
		}
	}
}
