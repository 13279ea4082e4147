/*
 * An NGUI root that registers each instance in a static list, and Current returns the one added
 * most recently. Awake forces constrained scaling to 750 by 1334, fitted to height. It also sets
 * every child camera's clip planes to -100 to 100, turns off multi-touch, and uses 2D UI events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UI
{
    public class Root : UIRoot
    {
        //
        // プロパティ
        //

        public static Root Current
        {
            get
            {
                // If the newest root is destroyed, the one added before it becomes Current.
                if (roots.Count > 0)
                { return roots[roots.Count - 1]; }
                return null;                
            }
        }
        
        //
        // メソッド
        //
        
        protected override void Awake()
        {
            // Registered before base.Awake, so Current already points here during it.
            roots.Add(this);
            base.Awake();

            scalingStyle = UIRoot.Scaling.Constrained;
            fitWidth = false;
            fitHeight = true;
            manualWidth = 750;
            manualHeight = 1334;
            
            // UICameraとカメラの設定
            var cameras = GetComponentsInChildren<Camera>(true);
            foreach(var cam in cameras)
            {
                cam.nearClipPlane = -100f;
                cam.farClipPlane = 100f;
            }
            var uiCameras = GetComponentsInChildren<UICamera>(true);
            foreach (var uiCam in uiCameras)
            {
                uiCam.allowMultiTouch = false;
                uiCam.eventType = UICamera.EventType.UI_2D;
            }
        }

        protected virtual void OnDestroy()
        {
            if (roots.Contains(this))
            { roots.Remove(this); }
        }

        /// <summary>
        /// 実際に画面に表示されたときの画面サイズを取得する
        /// </summary>
        /// <returns></returns>
        public Vector2 GetActualScreenSize()
        {
            // Scales the real screen by the UI height ratio. For a 1080x1920 screen with
            // activeHeight 1334, ratioH is about 0.695, giving about 750 by 1334.
            float ratioH = activeHeight / (float)Screen.height;
            return new Vector2(Screen.width * ratioH, Screen.height * ratioH);
        }
        private static List<Root> roots = new List<Root>();
    }
}
