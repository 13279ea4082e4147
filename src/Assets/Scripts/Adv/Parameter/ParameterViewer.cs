/*
 * Shows a short-lived balloon, either for a parameter value or for a trophy, that plays its
 * tweens, raises OnFinish and then destroys itself. InitPrefab caches the child tweeners into a
 * serialized field, which the later tween waits use.
 */
using System.Collections;
using UnityEngine;

namespace Adv.Parameter
{
	public class Balloon : UIBase
	{
		public System.Action OnFinish;

		[ObjectSet("Icon_Parameter")]					[SerializeField] private UITexture textureIcon;
		[ObjectSet("Label_ParameterNumber")]			[SerializeField] private UILabel labelNumber;
		[ObjectSet("Base_Balloon")]						[SerializeField] private UISprite spriteBase;

		[HideInInspector] [SerializeField] private UITweener[] tweens;
		
		public void InitPrefab()
		{
			if (textureIcon != null)
			{
				textureIcon.mainTexture = null;
			}
			tweens = GetComponentsInChildren<UITweener>(true);
		}

		public void Init(Data.Chapter.DispParameter parameterData, string parameterName, string number, SkinParameter skinParam, string code)
		{
			if (textureIcon != null)
			{
				Loader.LoadParameterIcon(code, textureIcon);
			}
			SetText(labelNumber, parameterName + number);
			StartCoroutine(WaitTween());
			Sound.Manager.PlaySE(7);

			// The parameter's index picks the look: index 0 keeps the default base sprite and
			// takes outline color 1, index 1 takes the alternate sprite and outline color 2, and
			// any other index takes the alternate sprite with the outline unchanged.
			int paramIndex = parameterData.GetIndex(code);
			if (paramIndex != 0)
			{
				SetSpriteName(spriteBase, "adv_parameter_02_balloon_base");
			}
			if (labelNumber != null && skinParam != null)
			{
				if (paramIndex == 0)
				{
					labelNumber.effectColor = new Color(
						skinParam.parameterOutlineColor1.r,
						skinParam.parameterOutlineColor1.g,
						skinParam.parameterOutlineColor1.b,
						labelNumber.effectColor.a);
				}
				if (paramIndex == 1)
				{
					labelNumber.effectColor = new Color(
						skinParam.parameterOutlineColor2.r,
						skinParam.parameterOutlineColor2.g,
						skinParam.parameterOutlineColor2.b,
						labelNumber.effectColor.a);
				}
			}
		}
		
		public void InitForTrophy(string imagePath, string title)
		{
			if(tweens != null)
			{	
				foreach(UITweener tween in tweens)
				{
					// The tweens are stopped here so the trophy balloon stays still until its icon
					// has loaded.
					tween.enabled = false;
				}
			}
				
			SetText(labelNumber, title);
			SetSpriteName(spriteBase, "adv_balloon_base_trophy");
			StartCoroutine(_LoadTrophyIcon(imagePath));
		}
		
		private IEnumerator _LoadTrophyIcon(string imagePath)
		{
			if(textureIcon != null)
			{
				bool bFinished = false;
				GeneralImage.Manager.Load(imagePath, (Texture2D tex) => { textureIcon.mainTexture = tex; bFinished = true;}, GeneralImage.Manager.LoadType.LoadOrDownload);
				// The load callback sets the flag; without an icon texture the wait is skipped and
				// the tweens start at once.
				yield return new WaitWhile(() => { return !bFinished; });
			}
			
			Sound.Manager.PlaySE(7);
			
			foreach(UITweener tween in tweens)
			{
				tween.PlayForward();
			}
			yield return WaitTween();
		}

		private IEnumerator WaitTween()
		{
			if (tweens != null)
			{
				foreach (UITweener tween in tweens)
				{
					// A UITweener disables itself when it finishes, so waiting on each in turn
					// ends once all of them are done.
					while (tween.enabled)
					{
						yield return null;
					}
				}
			}
			
			if (OnFinish != null)
			{
				OnFinish();
			}
			
			Destroy(gameObject);
		}
	}

}
