// The reader: SceneAdv (Adv.Loader on its root, Adv.Main at "Main", the directions' screen filter at "ui_root/ScreenFilter") and the prefabs it and its views hold.
using UnityEngine;

namespace Player
{
	public static partial class Builder
	{
		static partial void AddReader()
		{
			Scenes["SceneAdv"] = typeof(SceneAdv);

			Prefabs["SceneAdv.screenAdvPrefab"] = typeof(Screen_Adv);
			Prefabs["SceneAdv.viewCharaFramePrefab"] = typeof(Adv.CharaFrame);
			Prefabs["SceneAdv.viewMessagePrefab"] = typeof(Adv.Message.Message);
			Prefabs["SceneAdv.viewTextChoiceButtonPrefab"] = typeof(Adv.Select.Text.SelectView);
			Prefabs["SceneAdv.viewImageChoiceButtonPrefab"] = typeof(Adv.Select.Image.SelectView);
			Prefabs["SceneAdv.viewSnsPrefab"] = typeof(Adv.Sns.ViewController);
			Prefabs["SceneAdv.viewFeelingChoiceButtonPrefab"] = typeof(Adv.Select.Feeling.SelectView);
			Prefabs["SceneAdv.viewNameSettingPrefab"] = typeof(Adv.NameSetting);
			Prefabs["SceneAdv.viewParameterPrefab"] = typeof(Adv.Parameter.ViewController);
			Prefabs["SceneAdv.viewParameterBalloonPrefab"] = typeof(Adv.Parameter.Balloon);
			Prefabs["SceneAdv.viewSignboardPrefab"] = typeof(Adv.SignboardViewController);
			Prefabs["SceneAdv.tapRequestPrefab"] = typeof(UISprite);
			Prefabs["SceneAdv.feelingEffectPrefab"] = typeof(Adv.Character.FeelingEffect);
			Prefabs["SceneAdv.modalEndChapterPrefab"] = typeof(Adv.Modal.EndChapter);
			Prefabs["SceneAdv.modalGiveDiamondPrefab"] = typeof(Adv.Modal.GiveDiamond);
			Prefabs["SceneAdv.modalNextRecommendPrefab"] = typeof(Adv.Modal.NextRecommend);
			Prefabs["SceneAdv.modalBuyDiamondPrefab"] = typeof(Adv.Modal.BuyDiamond);
			Prefabs["SceneAdv.modalTutorialPrefab"] = typeof(Adv.Modal.Tutorial);
			Prefabs["SceneAdv.modalStageDirectionPrefab"] = typeof(Adv.Message.StageDirection);
			Prefabs["SceneAdv.modalOptionsPrefab"] = typeof(Adv.Modal.Options);
			Prefabs["SceneAdv.viewShopPrefab"] = typeof(Shop.ShopMain);
			Prefabs["SceneAdv.viewShopCloseButton"] = typeof(Adv.ShopCloseButton);

			// the direction effects Adv.Direction.Manager loads by id
			Prefabs["Adv/Direction/Direction_1"] = typeof(Adv.Direction.Object.ShakeBg);
			Prefabs["Adv/Direction/Direction_2"] = typeof(Adv.Direction.Object.ShakeCharacter);
			Prefabs["Adv/Direction/Direction_3"] = typeof(Adv.Direction.Object.Slash);
			Prefabs["Adv/Direction/Direction_4"] = typeof(Adv.Direction.Object.Transition);
			Prefabs["Adv/Direction/Direction_5"] = typeof(Adv.Direction.Object.Video);

			// prefabs the reader's views hold
			Prefabs["ViewController.itemPrefab"] = typeof(Adv.Sns.Item);
			Prefabs["SelectView.listItemImagePrefab"] = typeof(Adv.Select.Image.SelectItem);
			Prefabs["SelectView.listItemCharaPrefab"] = typeof(Adv.Select.Character.SelectItem);
			Prefabs["SelectView.listItemFeelingButtonPrefab"] = typeof(Adv.Select.Feeling.SelectItem);
			Prefabs["EndChapter.modalItemShortagePrefab"] = typeof(Shop.ShopItemShortage);

			// the full-screen filter the transition direction draws on
			Also["SceneAdv:ui_root/ScreenFilter"] = new[] { typeof(Adv.Direction.ScreenFilter) };

			// components the views look up on their children
			Also["Message:label_message"] = new[] { typeof(TypewriterEffect) };
			Also["StageDirection:label_message"] = new[] { typeof(TypewriterEffect) };
			// the text choices' slide-in (tween group 1)
			Also["SelectView:button_1"] = new[] { typeof(ChoiceInTween) };
			Also["SelectView:button_2"] = new[] { typeof(ChoiceInTween) };
			Also["SelectView:button_3"] = new[] { typeof(ChoiceInTween) };
			// a choice with a parameter condition shows its icon and number, and is locked while the parameter is short; a paid one shows its price
			foreach (var b in new[] { "button_1", "button_2", "button_3" })
			{
				Also["Adv.Select.Text.SelectView:" + b + "/Button_Parameter"] = new[] { typeof(Adv.Select.Text.SelectItemButtonParameterAndDiamond) };
				Also["Adv.Select.Text.SelectView:" + b + "/Button_Parameter&Diamond"] = new[] { typeof(Adv.Select.Text.SelectItemButtonParameterAndDiamond) };
				Also["Adv.Select.Text.SelectView:" + b + "/Button_Diamond"] = new[] { typeof(Adv.Select.Text.SelectItemButtonParameterAndDiamond) };
			}
			Also["ViewController:anime_scrollView/bg"] = new[] { typeof(BoxCollider2D) };   // the SNS screen's tap area
			// the name input's closing tween (group 2)
			Also["NameSetting"] = new[] { typeof(NameSettingOutTween) };
			// the parameter and trophy balloon's tween, which it stays up for
			Also["Balloon"] = new[] { typeof(BalloonTween) };
		}

		// the slide-in a choice item's prefab carries (tween group 1)
		public class ChoiceInTween : TweenPosition
		{
			public ChoiceInTween() { tweenGroup = 1; duration = 0.3f; }
		}

		// the balloon's rise, which it waits for before it goes
		public class BalloonTween : TweenPosition
		{
			public BalloonTween() { to = new Vector3(0f, 60f, 0f); duration = 2f; }
		}

		// the closing tween the name input's prefab carries (tween group 2)
		public class NameSettingOutTween : TweenScale
		{
			public NameSettingOutTween() { tweenGroup = 2; duration = 0.2f; }
		}
	}
}
