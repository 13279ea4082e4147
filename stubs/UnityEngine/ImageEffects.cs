// Part of the stand-in for the Unity engine: the Standard Assets image effects the game switches on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class PostEffectsBase : MonoBehaviour
    {
        protected bool supportHDRTextures = true;
        protected bool supportDX11;
        protected bool isSupported = true;

        public virtual bool CheckResources() { return isSupported; }
        protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create) { return m2Create ?? (s == null ? null : new Material(s)); }
        /// <summary>
        /// CheckSupport always gives true here, while the Standard Assets version tests what the
        /// device supports and can switch the effect off.
        /// </summary>
        protected bool CheckSupport() { return true; }
        protected bool CheckSupport(bool needDepth) { return true; }
        protected void ReportAutoDisable() { }
    }

    [RequireComponent(typeof(Camera))]
    public class MotionBlur : PostEffectsBase
    {
        public static MotionBlur Instance { get; private set; }

        public Shader shader;
        [Range(0f, 0.92f)] public float blurAmount = 0.8f;
        public bool extraBlur;

        protected virtual void Awake() { Instance = this; }
        protected virtual void OnDestroy() { if (Instance == this) Instance = null; }
    }

    [RequireComponent(typeof(Camera))]
    public class Blur : PostEffectsBase
    {
        [Range(0, 10)] public int iterations = 3;
        [Range(0f, 1f)] public float blurSpread = 0.6f;
        public Shader blurShader;
    }

    [RequireComponent(typeof(Camera))]
    public class BlurOptimized : PostEffectsBase
    {
        public enum BlurType { StandardGauss = 0, SgxGauss = 1 }
        [Range(0, 2)] public int downsample = 1;
        [Range(0f, 10f)] public float blurSize = 3f;
        [Range(1, 4)] public int blurIterations = 2;
        public BlurType blurType = BlurType.StandardGauss;
        public Shader blurShader;
    }
}
