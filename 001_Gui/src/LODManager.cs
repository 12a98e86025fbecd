/*
 * Keeps a global level-of-detail value in the range 0 to 1 that rises when the averaged frame rate
 * is low and falls when it is high. Each Update call reads the FPS from AverageFpsProvider plus
 * FpsBias, compares it with thresholds read from Config (with defaults), and moves the level by
 * about 0.01. Level returns the "lod" dev-state override instead whenever that is not negative.
 */
using UnityEngine;
using Graphics;

public class LODManager
{
    private static AverageFpsProvider mFpsProvider = new AverageFpsProvider ();
    private static float mFpsBias = 0.0f;
    private static float mOverrideLodLevel = -1.0f;
    private static float mLevel = 0.0f;

    private static float TargetFPS
    {
        get
        {
            return Config.GetValue<float>(ConfigParam.LOD_TargetFPS, 24.0f);
        }
    }

    private static float CriticallyLowFPS
    {
        get
        {
            return Config.GetValue<float>(ConfigParam.LOD_CriticallyLowFPS, 18.0f);
        }
    }

    private static float LowFPS
    {
        get
        {
            return Config.GetValue<float>(ConfigParam.LOD_LowFPS, 20.0f);
        }
    }

    private static float HiFPS
    {
        get
        {
            return Config.GetValue<float>(ConfigParam.LOD_HiFPS, 27.0f);
        }
    }

    static LODManager()
    {
        DevStateManager.Instance.SetProp("lod", "-1");
        DevStateManager.Instance.AddOnPropChangeEvent("lod", delegate (string prop, string value) 
        {
            // Text that is not a number sets -1, which hands control back to the computed level.
            if (false == float.TryParse (value, out mOverrideLodLevel))
            {
                mOverrideLodLevel = -1.0f;
            }			          
		});
    }


    public static void Update ()
    {
        float currentFPS = mFpsProvider.FPS + mFpsBias;
        if (currentFPS < CriticallyLowFPS)
        {
            // Below the critical rate the level climbs a fixed 0.01 per call, limited only by the
            // clamp.
            mLevel += 0.01f;
        }
        else if (currentFPS < LowFPS)
        {
            // The step grows the further the rate falls below target: with defaults 24 and 20 and
            // 19 FPS, it is 0.01 × 5 / 4 = 0.0125, applied only if the result stays under
            // LOD_MaximumLevel.
            float step = 0.01f * (TargetFPS - currentFPS) / (TargetFPS - LowFPS);
            if ((mLevel + step) < Config.GetValue<float>(ConfigParam.LOD_MaximumLevel, 0.75f))
            {
                mLevel += step;
            }
        }
        else if (currentFPS >= HiFPS)
        {
            // Between LowFPS and HiFPS (20 to 27 by default) the level is left unchanged.
            mLevel -= 0.01f;
        }

        mLevel = Mathf.Clamp01(mLevel);
    }
    

    public static float FpsBias
    {
        get { return mFpsBias; }
        set { mFpsBias = value; }
    }


    public static float Level
    {
        get { return mOverrideLodLevel < 0.0f ? mLevel : mOverrideLodLevel;  }
    }
}
