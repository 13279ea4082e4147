using System.Collections;
using UnityEngine;

using Common.Loading;
using Fabric.Crashlytics;
using Adv;
using Adv.Data.Chapter;
using Adv.Select.Feeling;
using Adv.Select.Image;
using Adv.Select.Character;
using Adv.Character;
using Adv.Data.Book;
using Adv.Parameter;
using InfoGetHomeData = Network.Api.InfoGetHomeData;
using InfoGetMetaData = Network.Api.InfoGetMetaData;
using InGamePollingManager = Network.InGamePollingManager;
using AssetBundles;
using System;

public class SceneAdv : SceneBase
{
    public static SceneOption Option = new SceneOption();

    public class SceneOption
    {
        public int bookId { get; set; }

        public int chapterId { get; set; }

        public string chapterCode { get; set; }

        public ScriptData Script { get; set; }

        public SceneId NextScene { get; set; }

        public int ChapterVersion { get; set; }

        public void Clear()
        {
            this.bookId = 0;
            this.chapterId = 0;
            this.Script = null;
            this.ChapterVersion = 0;
            this.NextScene = SceneId.SceneRoot;
        }
    }

    public GameObject screenAdvPrefab;

    public GameObject viewCharaFramePrefab;
        
    public GameObject viewMessagePrefab;
        
    public GameObject viewTextChoiceButtonPrefab;

    public GameObject viewImageChoiceButtonPrefab;

    public GameObject viewSnsPrefab;

    public GameObject viewFeelingChoiceButtonPrefab;

    public GameObject viewNameSettingPrefab;

    public GameObject viewParameterPrefab;

    public GameObject viewParameterBalloonPrefab;

    public GameObject viewSignboardPrefab;
        
    public GameObject tapRequestPrefab;

    public GameObject feelingEffectPrefab;

    public GameObject modalEndChapterPrefab;

    public GameObject modalGiveDiamondPrefab;

    public GameObject modalNextRecommendPrefab;

    public GameObject modalBuyDiamondPrefab;

    public GameObject modalTutorialPrefab;

    public GameObject modalStageDirectionPrefab;

    public GameObject modalOptionsPrefab;

    public GameObject viewShopPrefab;

    public GameObject viewShopCloseButton;

    [SerializeField, ObjectSet("Main")]
    Main main;

    [ObjectSet("ui_root")]
    public Transform transUiRoot;

    [ObjectSet("")]
    public Adv.Loader loader;

    public static string GetLocalize(string key)
    {
        return LocalizeManager.GetUi(key);
    }
    
    public static void ClearChapterData(int chapterId)
    {
        if(InGamePollingManager.BookMetaChache == null)
        {
            return;
        }

        InfoGetMetaData.Chapter chapter = InGamePollingManager.BookMetaChache.GetChapter(chapterId);
        if(chapter == null)
        {
            return;
        }

        ClearChapterData(chapter.code);
    }

    public static void ClearChapterData(string code)
    {
        var cdm = new Adv.Data.Chapter.Manager();
        cdm.DeleteFile(code);
    }

    public static void ClearBookData(int bookId)
    {
        var bdm = new Adv.Data.Book.Manager();
        bdm.DeleteFile(bookId);

        InfoGetHomeData.ResponseData responseData = InGamePollingManager.HomeDataChache;
        if (responseData != null)
        {
            InfoGetHomeData.Book book = responseData.GetBook(bookId);
            if (book != null && book.chapter != null)
            {
                foreach (var chapter in book.chapter)
                {
                    ClearChapterData(chapter.id);
                }
            }
        }
    }

    public static bool IsExistChapterData(int chapterId)
    {
        if(InGamePollingManager.BookMetaChache == null)
        {
            return false;
        }

        InfoGetMetaData.Chapter chapter = InGamePollingManager.BookMetaChache.GetChapter(chapterId);
        if(chapter == null)
        {
            return false;
        }

        if (string.IsNullOrEmpty(chapter.code))
        {
            return false;
        }

        var cdm = new Adv.Data.Chapter.Manager();
        return cdm.Load(chapter.code);
    }

    IEnumerator Start()
    {
#if !UNITY_EDITOR
        Crashlytics.SetKeyValue("Book ID", Option.bookId.ToString());
        Crashlytics.SetKeyValue("Chapter ID", Option.chapterId.ToString());
#endif
        yield return GeneralImage.Manager.ClearCacheWithout(Common.Loading.Manager.AdvTexture);
        System.GC.Collect();
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();

        if(!LocalizeManager.IsLoaded("ui"))
        {
            bool bFinished = false;
            LocalizeManager.Load("ui", () =>
            {
                bFinished = true;
            });

            yield return new WaitWhile(() => { return !bFinished; });

            if(!LocalizeManager.IsLoaded("ui"))
            {
                LocalizeManager.LoadFromResources();
            }
        }

        int skinId = 1;
        if (InGamePollingManager.BookMetaChache != null)
        {
            InfoGetMetaData.Book book = InGamePollingManager.BookMetaChache.GetBook(Option.bookId);
            if (book != null)
            {
                skinId = book.skin;
                if (skinId < 1)
                {
                    skinId = 1;
                }
            }
        }

        if (this.loader != null)
        {
            //読み込み中はこのシーンの上にAdv用Loadingを出しておく
            Common.Loading.Manager.AdvOn(Common.Loading.Manager.AdvTexture);
            this.loader.Init(Option);

            AssetData skin = null;
            Adv.AssetData script = null;

            if (skinId > 0)
            {
                skin = new AssetData { type = AssetData.AssetType.AssetBundle, name = AssetBundles.Utility.GetSkinAssetBundleName(skinId) };
                this.loader.AddQueue(skin, false);
                yield return new WaitWhile(() => { return this.loader.IsExistQueue(skin); });
            }

            if(Option.bookId > 0 && Option.chapterId > 0 &&
                InGamePollingManager.BookMetaChache != null)
            {
                InfoGetMetaData.Chapter chapter = InGamePollingManager.BookMetaChache.GetChapter(Option.chapterId);
                if (chapter != null)
                {
                    script = new AssetData { type = AssetData.AssetType.AssetBundle, name = AssetBundles.Utility.GetScriptAssetBundleName(ScriptData.GetFileName(chapter.code)) };
                    this.loader.AddQueue(script, true);
                    yield return new WaitWhile(() => { return this.loader.IsExistQueue(script); });

                    AssetBundles.Operation ope = Adv.Loader.LoadScript(chapter.code);
                    yield return ope;

                    Option.Script = ope.GetAsset<ScriptData>();
                }
            }
        }

        SkinParameter skinParam = null;

        if (skinId > 0)
        {
            {
                UIAtlas[] atlas = new UIAtlas[3];
                for (int i = 0; i < atlas.Length; i++)
                {
                    AssetBundles.Operation ope = Adv.Loader.LoadSkin(skinId, "Skin_" + (i + 1).ToString("D2") + "_Atlas");
                    yield return ope;

                    if(ope.Error == AssetBundleError.None)
                    {
                        GameObject go = ope.GetAsset<GameObject>();
                        if (go != null)
                        {
                            atlas[i] = go.GetComponent<UIAtlas>();
                        }
                    }
                }

                ChangeAtlas(this.screenAdvPrefab, atlas);
				ChangeAtlas(this.viewCharaFramePrefab, atlas);
				ChangeAtlas(this.viewMessagePrefab, atlas);
				ChangeAtlas(this.viewTextChoiceButtonPrefab, atlas);
				ChangeAtlas(this.viewImageChoiceButtonPrefab, atlas);
				ChangeAtlas(this.feelingEffectPrefab, atlas);
				ChangeAtlas(this.viewFeelingChoiceButtonPrefab, atlas);
				ChangeAtlas(this.viewNameSettingPrefab, atlas);
				ChangeAtlas(this.viewParameterPrefab, atlas);
				ChangeAtlas(this.viewParameterBalloonPrefab, atlas);
				ChangeAtlas(this.modalTutorialPrefab, atlas);
				ChangeAtlas(this.modalBuyDiamondPrefab, atlas);
                ChangeAtlas(this.modalOptionsPrefab, atlas);
                ChangeAtlas(this.modalStageDirectionPrefab, atlas);

				if(this.viewImageChoiceButtonPrefab != null)
				{
					Adv.Select.Image.SelectView sv = viewImageChoiceButtonPrefab.GetComponent<Adv.Select.Image.SelectView>();
					if(sv != null)
					{
						ChangeAtlas(sv.listItemCharaPrefab, atlas);
						ChangeAtlas(sv.listItemImagePrefab, atlas);	
					}
				}

				if(this.viewFeelingChoiceButtonPrefab != null)
				{
					Adv.Select.Feeling.SelectView sv = viewFeelingChoiceButtonPrefab.GetComponent<Adv.Select.Feeling.SelectView>();

					if(sv != null)
					{
						ChangeAtlas(sv.listItemFeelingButtonPrefab, atlas);
					}
				}
            }

            if(this.feelingEffectPrefab != null)
            {
                FeelingEffect effect = this.feelingEffectPrefab.GetComponent<FeelingEffect>();
                if(effect != null)
            	{
                    string[] files =
                    {
                        "efe_feeling_01",
                        "efe_feeling_06_02",
                        "efe_feeling_07",
                    };

                    Texture2D[] textures = new Texture2D[files.Length];

                    for (int i = 0; i < files.Length; i++)
                    {
                        AssetBundles.Operation ope = Adv.Loader.LoadSkin(skinId, files[i]);
                        yield return ope;

                        if (ope.Error == AssetBundleError.None)
                        {
                            textures[i] = ope.GetAsset<Texture2D>();
                        }
                    }

                    effect.InitPrefab(textures);
            	}
            }

            {
                AssetBundles.Operation ope = Adv.Loader.LoadSkin(skinId, "SkinParameter");
                yield return ope;

                if (ope.Error == AssetBundleError.None)
                {
                    skinParam = ope.GetAsset<SkinParameter>();
                    if (viewParameterPrefab != null)
                    {
                        var parameter = viewParameterPrefab.GetComponent<Adv.Parameter.ViewController>();
                        parameter.InitPrefab(skinParam);
                    }
                }
            }

            string[] maskNames =
            {
                "adv_chara_frame_my_mask",
                "adv_chara_frame_opponent_mask",
            };

            Texture2D[] masks = new Texture2D[maskNames.Length];

            for (int i = 0; i < maskNames.Length; i++)
            {
                AssetBundles.Operation ope = Adv.Loader.LoadSkin(skinId, maskNames[i]);
                yield return ope;

                if (ope.Error == AssetBundleError.None)
                {
                    Texture2D tex = ope.GetAsset<Texture2D>();
                    if (tex != null)
                    {
                        masks[i] = tex;
                    }
                }
            }

            if (viewCharaFramePrefab != null)
            {
                CharaFrame frame = viewCharaFramePrefab.GetComponent<CharaFrame>();
                if(frame != null)
                {
                    for(int i = 0; i < masks.Length; i++)
                    {
                        if(i >= frame.textureMasks.Length)
                        {
                            break;
                        }

                        if(masks[i] != null)
                        {
                            frame.textureMasks[i] = masks[i];
                        }
                    }
                }
            }

            // custom時の立ち絵選択のマスク用
			if(viewImageChoiceButtonPrefab != null)
			{
				Adv.Select.Image.SelectView sv = viewImageChoiceButtonPrefab.GetComponent<Adv.Select.Image.SelectView>();
				if(sv != null)
				{
					Adv.Select.Character.SelectItem si = sv.listItemCharaPrefab.GetComponent<Adv.Select.Character.SelectItem>();
					if(si != null)
					{
						si.InitPrefab(masks[0]);	
					}
				}
			}
        }

        if(viewCharaFramePrefab != null)
        {
            CharaFrame frame = viewCharaFramePrefab.GetComponent<CharaFrame>();
            if(frame != null)
            {
                frame.InitPrefab();
            }
        }

        if(viewParameterBalloonPrefab != null)
        {
            Balloon balloon = viewParameterBalloonPrefab.GetComponent<Balloon>();
            if(balloon != null)
            {
                balloon.InitPrefab();
            }
        }

        if(screenAdvPrefab != null)
        {
            var adv = Instantiate<Screen_Adv>(screenAdvPrefab, this.transUiRoot);
            adv.Init();
        }

        if(main != null)
        {
            main.Init(this, skinParam, Option);
        }

		UICamera.ignoreAllEvents = false;

		Option.Clear();
	}

	public override IEnumerator WillUnload()
	{
#if !UNITY_EDITOR
        Crashlytics.SetKeyValue("Book ID", string.Empty);
        Crashlytics.SetKeyValue("Chapter ID", string.Empty);
        Crashlytics.SetKeyValue("Command ID", string.Empty);
#endif
        yield break;
	}

	void ChangeAtlas(GameObject prefab, UIAtlas[] atlases)
	{
		if(prefab == null)
		{
			return;
		}

        if(atlases == null)
        {
            return;
        }

		UISprite[] sprites = prefab.GetComponentsInChildren<UISprite>(true);
		for(int i = 0; i < sprites.Length; i ++)
		{
			UISprite sprite = sprites[i];
			if(sprite.atlas == null)
			{
				continue;
			}

			UIAtlas atlas = System.Array.Find(atlases, a => a != null && a.name == sprite.atlas.name);
			if(atlas != null)
			{
				sprite.atlas = atlas;
			}
		}
    }
}
