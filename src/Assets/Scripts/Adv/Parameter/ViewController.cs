/*
 * Shows up to two parameter readouts, either gauges or numbers, and slides them in and out with
 * tweens. InitPrefab styles the prefab's views from the skin, and Init then activates the views
 * matching the parameter type and records them in currentViews. Init also collects the tweens, so
 * it must run before In or Out. In refreshes the values and plays the show tweens; Out hides the
 * panel one second later unless In cancels it. ChangeValue animates a value and then triggers Out.
 */
using System.Collections;
using Adv.Data.Book;
using UnityEngine;

namespace Adv.Parameter
{
    public class ViewController : UIBase
    {
        [SerializeField, ObjectSet("anime")]
        private GameObject goAnime;

        [SerializeField, ObjectSet("Parameter_Gauge_Top", "Parameter_Gauge_Bottom")]
        private GaugeViewController[] gauges;

        [SerializeField, ObjectSet("Parameter_Number_Left", "Parameter_Number_Right")]
        private NumberViewController[] numbers;

        /// <summary>
        /// Filled by Init from goAnime; PlayTween iterates it, so In and the delayed hide need Init
        /// to have run first.
        /// </summary>
        private UITweener[] tweens;

        /// <summary>
        /// True from the show tween (group 1) until the hide tween (group 2) starts; it keeps In
        /// from replaying the show animation while the panel is visible.
        /// </summary>
        private bool bIn;

        /// <summary>
        /// Pending delayed-hide coroutine; only one is kept, and In stops it to keep the panel
        /// visible.
        /// </summary>
        private Coroutine coOut;

        /// <summary>
        /// Slot i holds the active view bound to codes[i]; gauge views are stored here too, which
        /// compiles only because GaugeViewController is a NumberViewController.
        /// </summary>
        private NumberViewController[] currentViews = new NumberViewController[2];

        /// <summary>
        /// When set, Out does nothing, including the Out that ChangeValue attaches to
        /// DidChangeValue.
        /// </summary>
        public bool IsIgnoreOut { get; set; }

        /// <summary>
        /// Slot 0 takes parameterOutlineColor1 and slot 1 takes parameterOutlineColor2, as outline
        /// for gauges and as font colour for numbers; a null param leaves the prefab unchanged.
        /// </summary>
        public void InitPrefab(SkinParameter param)
        {
            if(param != null)
            {
                if(this.gauges != null)
                {
                    GaugeViewController view = this.gauges[0];
                    if(view != null)
                    {
                        view.InitPrefab();
                        view.SetFontOutline(param.parameterOutlineColor1);
                    }
                    
                    view = this.gauges[1];
                    if(view != null)
                    {
                        view.InitPrefab();
                        view.SetFontOutline(param.parameterOutlineColor2);
                    }
                }

                if(this.numbers != null)
                {
                    NumberViewController view = this.numbers[0];
                    if(view != null)
                    {
                        view.InitPrefab();
                        view.SetFontColor(param.parameterOutlineColor1);
                    }
                    
                    view = this.numbers[1];
                    if(view != null)
                    {
                        view.InitPrefab();
                        view.SetFontColor(param.parameterOutlineColor2);
                    }
                }
            }
        }

        /// <summary>
        /// A view is active only if its kind matches type. A slot with no code keeps its current
        /// state and entry. For example, type Number with one code activates numbers[0] bound to
        /// codes[0], hides gauges[0], and leaves numbers[1] and gauges[1] untouched.
        /// </summary>
        public void Init(Manager bookDataManager, Network.ParameterType type, string[] codes)
        {
            this.tweens = BehaviourBase.GetComponents<UITweener>(this.goAnime, true);

            if (this.gauges != null)
            {
                for(int i = 0; i < this.gauges.Length; i++)
                {
                    GaugeViewController view = this.gauges[i];
                    if (view == null)
                    {
                        continue;
                    }

                    if(i >= codes.Length)
                    {
                        continue;
                    }

                    view.gameObject.SetActive(type == Network.ParameterType.Gauge);

                    // activeSelf reflects the SetActive call just above, so this is effectively
                    // the type check.
                    if(view.gameObject.activeSelf)
                    {
                        view.Init(bookDataManager, codes[i]);
                        this.currentViews[i] = view;
                    }
                }
            }

            if (this.numbers != null)
            {
                for (int i = 0; i < this.numbers.Length; i++)
                {
                    NumberViewController view = this.numbers[i];
                    if (view == null)
                    {
                        continue;
                    }
                    
                    if (i >= codes.Length)
                    {
                        continue;
                    }

                    view.gameObject.SetActive(type == Network.ParameterType.Number);

                    if (view.gameObject.activeSelf)
                    {
                        view.Init(bookDataManager, codes[i]);
                        this.currentViews[i] = view;
                    }
                }
            }
        }

        /// <summary>
        /// Values are refreshed before any animation, so a re-entry while visible still shows
        /// current numbers.
        /// </summary>
        public void In()
        {
            foreach (var view in this.currentViews)
            {
                if (view != null)
                {
                    view.UpdateParameter();
                }
            }

            if (!this.bIn)
            {
                this.PlayTween(this.tweens, 1);
                this.bIn = true;
            }
            else if (this.coOut != null)
            {
                StopCoroutine(this.coOut);
                this.coOut = null;
            }
        }

        /// <summary>
        /// Restarting the timer means repeated calls push the hide to one second after the last
        /// call.
        /// </summary>
        public void Out()
        {
            if (this.IsIgnoreOut)
            {
                return;
            }

            if (this.coOut != null)
            {
                StopCoroutine(this.coOut);
                this.coOut = null;
            }
            this.coOut = StartCoroutine(this._Out());
        }

        /// <summary>
        /// Only recorded views with a matching ParameterCode change. The assignment replaces any
        /// earlier callback, so the panel hides once per change rather than once per call.
        /// </summary>
        public void ChangeValue(string code, int oldValue, int newValue)
        {
            for(int i = 0; i < this.currentViews.Length; i++)
            {
                NumberViewController view = this.currentViews[i];
                if(view != null && view.ParameterCode == code)
                {
                    view.ChangeParameter(oldValue, newValue);
                    view.DidChangeValue = () => { this.Out(); };
                }
            }
        }

        /// <summary>
        /// Tweens outside the group are rewound and disabled so a show tween and a hide tween never
        /// run together.
        /// </summary>
        private void PlayTween(UITweener[] tweens, int tweenGroup)
        {
            foreach (var tw in tweens)
            {
                if (tw.tweenGroup == tweenGroup)
                {
                    tw.PlayForward();
                }
                else
                {
                    tw.ResetToBeginning();
                    tw.enabled = false;
                }
            }
        }

        private IEnumerator _Out()
        {
            yield return new WaitForSeconds(1);

            // Cleared before the hide tween, so the next In plays the show tweens again.
            this.bIn = false;
            this.PlayTween(this.tweens, 2);
        }
    }
}
