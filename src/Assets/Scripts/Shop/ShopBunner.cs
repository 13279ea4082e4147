/*
 * One shop banner that loads its image, reports clicks with its banner data, and runs the
 * InitTimer callback while it is pressed or dragged. IsReady turns true once the image load ends,
 * whether or not a texture came back.
 */
using System;

using UnityEngine;

namespace Shop
{
	// ショップのバナー1枚 (ShopBunnerView が AddComponent する)
	public class ShopBunner : UIBase
	{
		private UITexture mTexture;

		private Network.Api.ShopGetList.Banner _bannerData = null;
		private Action<Network.Api.ShopGetList.Banner> _onClickEvent = null;
		private Action _initTimer = null;

		private bool _loadedTexture = false;
		private bool mIsPressed = false;

		public Action<Network.Api.ShopGetList.Banner> OnClickEvent
		{
			set { _onClickEvent = value; }
		}

		public Action InitTimer
		{
			set { _initTimer = value; }
		}

		public int Width
		{
			get
			{
				if (mTexture == null) { return 0; }
				return mTexture.width;
			}
		}

		protected override void Awake()
		{
			mTexture = GetComponentInChildren<UITexture>(true);
		}

		private void Update()
		{
			// Runs the callback on every frame while the banner is held, not only when the press
			// starts.
			if (mIsPressed && _initTimer != null)
			{
				_initTimer();
			}
		}

		protected override void OnDestroy()
		{
			_initTimer = null;
			_onClickEvent = null;

			base.OnDestroy();
		}

		public void Initialize(Network.Api.ShopGetList.Banner banner)
		{
			_bannerData = banner;

			GeneralImage.Manager.Load(banner.image, (Texture2D tex) =>
			{
				if (tex != null && mTexture != null)
				{
					mTexture.mainTexture = tex;
				}
				// Set even when tex is null, so a failed load still lets IsReady return true.
				_loadedTexture = true;
			});
		}

		public bool IsReady()
		{
			return _loadedTexture;
		}

		private void OnPress(bool pressed)
		{
			mIsPressed = pressed;
			if (_initTimer != null)
			{
				_initTimer();
			}
		}

		private void OnDrag(Vector2 delta)
		{
			if (_initTimer != null)
			{
				_initTimer();
			}
		}

		private void OnClick()
		{
			// Clears the pressed flag so that Update stops calling InitTimer once the banner is
			// clicked.
			mIsPressed = false;
			if (_onClickEvent != null)
			{
				_onClickEvent(_bannerData);
			}
		}
	}
}
