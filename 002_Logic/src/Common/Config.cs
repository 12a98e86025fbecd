using System;
using System.Collections.Generic;

/// <summary>
/// Client settings. The external resources config/shared_config and config/client_config are
/// plain text, one "NAME=value" per line, NAME being a ConfigParam name; empty lines and lines
/// starting with '#' are skipped. A client value overrides a shared one. Values are read with
/// Common.Convert.Parse, so "true", "0.75" and "100" fit bool, float and int settings.
/// </summary>
public static class Config
{
    /// <summary>Where the client runs.</summary>
    public static class Platform
    {
        public static bool Editor { get { return UnityEngine.Application.isEditor; } }
        /// <summary>Built for Android (also in the editor with that target).</summary>
        public static bool Android { get { return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android; } }
        public static bool iOS { get { return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer; } }
        /// <summary>Running on an Android device, not in the editor.</summary>
        public static bool Android_Device { get { return Android && !Editor; } }
        public static bool iOS_Device { get { return iOS && !Editor; } }
    }

    public static class Server
    {
        /// <summary>Development setup (guest name overrides, developer console): the editor.</summary>
        public static bool Development { get { return Platform.Editor; } }
    }

    private static readonly Dictionary<string, string> mValues = new Dictionary<string, string>();
    private static event Action<bool> mClientConfigRefresh;

    /// <summary>
    /// Replaces the settings with those of the two files (either may be null), then calls the
    /// subscribers; isObsolete is true when neither file was there, so the old values stay.
    /// </summary>
    public static void SetupClinetConfigData(string clientConfig, string sharedConfig)
    {
        bool isObsolete = clientConfig == null && sharedConfig == null;
        if (!isObsolete)
        {
            lock (mValues)
            {
                mValues.Clear();
                Read(sharedConfig);
                Read(clientConfig);
            }
        }
        Action<bool> handlers = mClientConfigRefresh;
        if (handlers != null)
            handlers(isObsolete);
    }

    public static void SubscribeOnClientConfigRefresh(Action<bool> handler)
    {
        mClientConfigRefresh += handler;
    }

    /// <summary>The setting, or <paramref name="defaultValue"/> when it is absent or does not parse as T.</summary>
    public static T GetValue<T>(ConfigParam param, T defaultValue)
    {
        string text;
        lock (mValues)
        {
            if (!mValues.TryGetValue(param.ToString(), out text))
                return defaultValue;
        }
        try
        {
            return (T)Common.Convert.Parse(typeof(T), text);
        }
        catch (Exception e)
        {
            Log.e("Config {0}: bad value \"{1}\" ({2})", param, text, e.Message);
            return defaultValue;
        }
    }

    private static void Read(string text)
    {
        if (string.IsNullOrEmpty(text))
            return;
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line[0] == '#')
                continue;
            int eq = line.IndexOf('=');
            if (eq <= 0)
            {
                Log.w("Config: line without NAME=value: \"{0}\"", line);
                continue;
            }
            mValues[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
        }
    }
}

/// <summary>Names of the settings read through Config.GetValue.</summary>
public enum ConfigParam
{
    BattleDisableAbilitySelectConstraints,
    CHANGE_STYLE_COST,
    DevConsole,
    EN_SYSLOG,
    EN_ULOG,
    FullAutoBattle,
    IGNORE_SHIELD_IN_REVENGE,
    Ios9XGameCenterAuthTimeOutFixEnabled,
    Ios9XGameCenterAuthTimeOutFixMaxTimeSec,
    LOD_CriticallyLowFPS,
    LOD_HiFPS,
    LOD_LowFPS,
    LOD_MaximumLevel,
    LOD_TargetFPS,
    LOD_WIDGET_SNOW_SPEED,
    LOG_SYSLOG_IP,
    LOG_SYSLOG_PORT,
    LOW_QUALITY_GUITAR_WIDGET_THRESHOLD,
    MIRROR_IS_RETURN_ATTACK,
    MIRROR_REVENGE_ATTACK_TIMEOUT,
    MUSBOX_FICTIC_RENDER_COEFF,
    MusboxWaveMinLod,
    RATINGEVENT_COUNTDOWN_DISPLAY_SEC,
    RATINGEVENT_COUNTDOWN_TIME_SECS,
    RE_ENERGY_COST,
    RE_ENERGY_KOEF,
    RE_START_KOEF,
    RE_START_PRICE,
    cSocNetwork
}
