/*
 * First-boot modal that offers the genres sent by the server and reports the one chosen. Init
 * fills the labels and button handlers from the response and hides the content. Start then loads
 * each genre image in turn while advancing the shared loading progress, and shows the content once
 * loading is off. A genre is chosen with two taps on the same button, which raises OnSelectGenre
 * and removes the handlers from all buttons.
 */
using UnityEngine;
using System.Collections;
using Common.Modal;
using Common.Loading;
using Network;
using Network.Api;
using Sound;
using System;
using GeneralImage;
using System.Collections.Generic;

namespace Root.Modal
{

    public class SelectGenre : UIBase
    {

        public Action<BookGetFirstGenre.List> OnSelectGenre;

        public GameObject modalDataTransferFirstBootPrefab;

        #region Inspector

        [SerializeField, ObjectSet("Label_Title")]
        private UILabel labelTitle;
        [SerializeField, ObjectSet("Label_Text")]
        private UILabel labelText;

        [SerializeField, ObjectSet("Label_Genre_01", "Label_Genre_02")]
        private UILabel[] labelGenres;

        [SerializeField, ObjectSet("Button_DataTransfer")]
        private UIButton buttonDataTransfer;
        [SerializeField, ObjectSet("Button_Genre_01", "Button_Genre_02")]
        private UIButton[] buttonGenres;
        [SerializeField, ObjectSet("Texture_Genre_Left", "Texture_Genre_Right")]
        private UITexture[] textureGenres;

        [SerializeField, ObjectSet("set")]
        private GameObject goSet;

        #endregion

        public bool IsFinished
        {
            get;
            private set;
        }

        private BookGetFirstGenre.List[] response;
        public void Init(BookGetFirstGenre.ResponseData data)
        {
            SetText(labelTitle, LocalizeManager.GetUi("MODAL_TITLE_0102"));
            SetText(labelText, Messages.GetServerMessage(ServerMessageType.FirstGenre));

            // Entries beyond the label or button arrays are skipped, and a null entry gets an
            // empty label but still gets a handler. If the list is missing, response stays null
            // and no genre button is connected.
            if (data.first_genre != null && data.first_genre.list != null)
            {
                response = data.first_genre.list;
                for (int i = 0; i < response.Length; ++i)
                {
                    if (i < labelGenres.Length)
                        SetText(labelGenres[i], response[i] != null ? response[i].genre_name : string.Empty);
                    if (i < buttonGenres.Length)
                        SetButtonListener(buttonGenres[i], OnClickGenre(i, response[i]), false);
                }
            }

            SetButtonListener(buttonDataTransfer, OnClickDataTransfer, false);

            BehaviourBase.SetActive(goSet, false);
        }

        /// <summary>
        /// -1 means no genre has been tapped yet.
        /// </summary>
        private int selectIndex = -1;

        /// <summary>
        /// Splits what is left of the loading bar evenly across the genres. Example: progress at 40
        /// leaves 60, so with two genres each loaded image adds 30. Entries with no image, or
        /// beyond the texture array, add nothing, so the bar is set to 100 and its finish awaited
        /// before loading is turned off and the content is shown.
        /// </summary>
        IEnumerator Start()
        {
            Progress progress = Common.Loading.Manager.Progress;
            float remaining = 0f;
            if(progress != null)
            {
                remaining = 100 - progress.Current;
            }

            if (textureGenres != null && response != null)
            { 
                for (int i = 0; i < response.Length; ++i)
                {
                    var genre = response[i];
                    if (i >= textureGenres.Length || string.IsNullOrEmpty(genre.image))
                        continue;

                    // Each load is awaited before the loop moves on, so the callback reads
                    // textureGenres[i] while i still holds this entry's index.
                    bool bFinished = false;
                    GeneralImage.Manager.Load(genre.image, (tex) => {
                        if (tex != null && textureGenres[i] != null)
                            textureGenres[i].mainTexture = tex;
                        bFinished = true;
                    }, GeneralImage.Manager.LoadType.LoadOrDownload, string.Empty);
                    yield return new WaitWhile(() => !bFinished);

                    if(progress != null)
                    {
                        progress.AddCurrent(remaining / response.Length);
                    }
                }
            }

            if(progress != null)
            {
                progress.SetCurrent(100f);
                yield return progress.WaitFinish();
            }
         
            Common.Loading.Manager.Off();
            BehaviourBase.SetActive(goSet, true);

            yield break;
        }

        /// <summary>
        /// The first tap on a genre selects it: its label shows the go text, and all other labels
        /// show their genre names again. A second tap on the same genre raises OnSelectGenre with
        /// its entry and calls Finish. Tapping a different genre only moves the selection.
        /// </summary>
        private EventDelegate.Callback OnClickGenre(int index, BookGetFirstGenre.List list)
        {
            return () =>
            {
                if (selectIndex != index)
                {
                    selectIndex = index;
                    for (int i = 0; i < response.Length; ++i)
                    {
                        if (i >= labelGenres.Length)
                            break;
                        if (selectIndex == i)
                        {
                            SetText(labelGenres[i], LocalizeManager.GetUi("BUT_GO_0102"));
                        }
                        else
                        {
                            SetText(labelGenres[i], response[i] != null ? response[i].genre_name : string.Empty);
                        }
                    }
                }
                else
                {
                    if (OnSelectGenre != null)
                        OnSelectGenre(list);
                    Finish();
                }
            };
        }

        /// <summary>
        /// Opens the DataTransfer modal as a child of this one and initializes it.
        /// </summary>
        void OnClickDataTransfer()
        {
            var modal = Instantiate<DataTransfer>(modalDataTransferFirstBootPrefab, transform);
            modal.Init();
        }

        /// <summary>
        /// Clears every button listener so no further taps are handled, then sets IsFinished.
        /// </summary>
        void Finish()
        {
            SetButtonListener(buttonDataTransfer, null, false);
            foreach (var button in buttonGenres)
            {
                SetButtonListener(button, null, false);
            }
            IsFinished = true;
        }

    }
}
