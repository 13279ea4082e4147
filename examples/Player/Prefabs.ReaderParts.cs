// The reader's views and modals (SceneAdv's prefab fields and the prefabs those views hold). Called from
// AddReader. The prefabs carried, beside what their fields name: the typewriter on the message label, the
// in-tween (group 1) of each text choice, the diamond/parameter kind of the choice buttons, the out-tween
// (group 2) of the name dialog and the collider of the SNS background.
using UnityEngine;

namespace Player
{
	public static partial class Builder
	{
		static void AddReaderParts()
		{
			Prefabs["SceneAdv.screenAdvPrefab"] = typeof(Screen_Adv);
			Prefabs["SceneAdv.viewMessagePrefab"] = typeof(Adv.Message.Message);
			Prefabs["SceneAdv.modalStageDirectionPrefab"] = typeof(Adv.Message.StageDirection);
			Also["Message:label_message"] = new[] { typeof(TypewriterEffect) };
			Also["StageDirection:label_message"] = new[] { typeof(TypewriterEffect) };

			Prefabs["SceneAdv.viewTextChoiceButtonPrefab"] = typeof(ReaderLayout.TextChoiceView);
			Prefabs["SceneAdv.viewImageChoiceButtonPrefab"] = typeof(Adv.Select.Image.SelectView);
			Prefabs["SelectView.listItemImagePrefab"] = typeof(Adv.Select.Image.SelectItem);
			Prefabs["SelectView.listItemCharaPrefab"] = typeof(Adv.Select.Character.SelectItem);
			Prefabs["SceneAdv.viewFeelingChoiceButtonPrefab"] = typeof(Adv.Select.Feeling.SelectView);
			Prefabs["SelectView.listItemFeelingButtonPrefab"] = typeof(Adv.Select.Feeling.SelectItem);

			Prefabs["SceneAdv.viewSnsPrefab"] = typeof(ReaderLayout.SnsView);
			Prefabs["ViewController.itemPrefab"] = typeof(Adv.Sns.Item);

			Prefabs["SceneAdv.viewNameSettingPrefab"] = typeof(ReaderLayout.NameSettingView);
			Prefabs["SceneAdv.viewParameterPrefab"] = typeof(Adv.Parameter.ViewController);
			Prefabs["SceneAdv.viewParameterBalloonPrefab"] = typeof(Adv.Parameter.Balloon);
			Prefabs["SceneAdv.viewSignboardPrefab"] = typeof(Adv.SignboardViewController);
			Prefabs["SceneAdv.feelingEffectPrefab"] = typeof(Adv.Character.FeelingEffect);

			Prefabs["SceneAdv.modalEndChapterPrefab"] = typeof(Adv.Modal.EndChapter);
			Prefabs["SceneAdv.modalGiveDiamondPrefab"] = typeof(Adv.Modal.GiveDiamond);
			Prefabs["SceneAdv.modalNextRecommendPrefab"] = typeof(Adv.Modal.NextRecommend);
			Prefabs["SceneAdv.modalBuyDiamondPrefab"] = typeof(Adv.Modal.BuyDiamond);
			Prefabs["SceneAdv.modalTutorialPrefab"] = typeof(Adv.Modal.Tutorial);
			Prefabs["SceneAdv.modalOptionsPrefab"] = typeof(Adv.Modal.Options);
			Prefabs["SceneAdv.viewShopCloseButton"] = typeof(Adv.ShopCloseButton);
		}
	}
}

namespace Player.ReaderLayout
{
	// the text/timed choice view: buttons 1..3, each with its normal, diamond, parameter and parameter+diamond button
	public class TextChoiceView : MonoBehaviour
	{
		[ObjectSet("button_1/Button_Diamond", "button_1/Button_Parameter", "button_1/Button_Parameter&Diamond",
			"button_2/Button_Diamond", "button_2/Button_Parameter", "button_2/Button_Parameter&Diamond",
			"button_3/Button_Diamond", "button_3/Button_Parameter", "button_3/Button_Parameter&Diamond")]
		Adv.Select.Text.SelectItemButtonParameterAndDiamond[] paidButtons;
		[ObjectSet("")] Adv.Select.Text.SelectView view;
		[ObjectSet("button_1", "button_2", "button_3")] InTween[] inTweens;
	}

	// a choice's slide-in (tween group 1)
	public class InTween : TweenPosition
	{
		public InTween() { tweenGroup = 1; duration = 0.25f; }
	}

	// the name dialog and its closing scale (tween group 2)
	public class NameSettingView : MonoBehaviour
	{
		[ObjectSet("")] Adv.NameSetting view;
		[ObjectSet("Centering")] OutTween outTween;
	}

	public class OutTween : TweenScale
	{
		public OutTween() { tweenGroup = 2; duration = 0.25f; }
	}

	// the SNS room; its background takes the taps through a screen-wide collider
	public class SnsView : MonoBehaviour
	{
		[ObjectSet("")] Adv.Sns.ViewController view;
		[ObjectSet("anime_scrollView/bg")] BoxCollider2D bgCollider;
	}
}
