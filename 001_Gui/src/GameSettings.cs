/*
 * Keeps game options and assorted per-player flags in Unity PlayerPrefs. The static constructor
 * loads each typed option from PlayerPrefs into an in-memory table, writing its default when no
 * key exists yet. Typed setters change the table and PlayerPrefs together and notify subscribers.
 * The other helpers each read or write their own keys directly, with no cached copy.
 */
using System;
using System.Collections.Generic;
using static Logic.Tutorial;
using UnityEngine;

public class GameSettings
{
    /// <summary>
    /// Each member's int value is its slot in vOptions, and its name from ToString is its
    /// PlayerPrefs key, so renaming a member leaves its saved value under the old key.
    /// </summary>
    public enum Options : int
    {
        CUR_FIGHT_REGION, // int
        SOUND_MUTE, // bool
        SOUND_MUTE_AMBIENT, // bool
    }

    /// <summary>
    /// newValue is a boxed bool or int, matching the type declared for that option in vOptionsList.
    /// </summary>
    public delegate void OnOptionUpdate(Options option, object newValue);

    public enum RenderQualityPreset
    {
        FAST,
        GOOD,
    }

    private struct OptionDesc
    {
        public Options name;
        public Type type;
        public object defValue;

        public OptionDesc(Options name, Type type, object defValue)
        {
            this.name = name;
            this.type = type;
            this.defValue = defValue;
        }
    }

    private struct OptionInfo
    {
        public Type type;
        public object defValue;
        public object value;
    }

    /// <summary>
    /// Holds the type and default for each option; order here doesn't matter because the
    /// constructor places entries by enum value.
    /// </summary>
    private static OptionDesc[] vOptionsList = new OptionDesc[]
    {
        new OptionDesc(Options.CUR_FIGHT_REGION, typeof(int), 0),
        new OptionDesc(Options.SOUND_MUTE, typeof(bool), false),
        new OptionDesc(Options.SOUND_MUTE_AMBIENT, typeof(bool), false),
    };
    
    /// <summary>
    /// Changing any of these key strings makes earlier saved values unreachable under the new key.
    /// </summary>
    private static readonly string sRQPresetParamName = "GameSettings_RenderQualityPreset";
    private static readonly string sFirstSession      = "GameSettings_FirstSession";
    private static readonly string sConversionPingSent = "GameSettings_ConversionPing";

    private static readonly string sNotificationLastTime = "Notification_LastTime";
    private static readonly string sChatShareLastTime    = "ChatShare.LastTime";
    private static readonly string sChatShareCount       = "ChatShare.Count";

    private static readonly string sConfirmedInvitedFriends = "GameSettings_ConfirmedInvites";

    /// <summary>
    /// -1 means not yet read from PlayerPrefs; GetRenderQuality fills it lazily.
    /// </summary>
    private static int renderQualityPreset = -1;
    private static OptionInfo[] vOptions;

    static GameSettings()
    {
        int nOptions = vOptionsList.Length;
        vOptions = new OptionInfo[nOptions];

        for (int i = 0; i < nOptions; ++i)
        {
            // Slots are found by enum value, so an Options member with no entry in vOptionsList
            // keeps a null type and fails every CheckOption.
            int idx = (int)vOptionsList[i].name;
            vOptions[idx].type = vOptionsList[i].type;
            vOptions[idx].defValue = vOptionsList[i].defValue;

            string optionName = vOptionsList[i].name.ToString();
            if (PlayerPrefs.HasKey(optionName))
            {
                // Bools are stored as ints: any nonzero reads as true.
                if (vOptions[idx].type == typeof(bool))
                {
                    var bValue = PlayerPrefs.GetInt(optionName) != 0;
                    vOptions[idx].value = bValue;
                }
                else if (vOptions[idx].type == typeof(int))
                {
                    var nValue = PlayerPrefs.GetInt(optionName);
                    vOptions[idx].value = nValue;
                }
                else
                {
                    // The value stays null here, so this option can't be read or set later.
                    Log.e("Unsuported option type: " + vOptions[idx].type); // fail
                }
            }
            else
            {
                if (vOptions[idx].type == typeof(bool))
                {
                    bool bValue = (bool)vOptions[idx].defValue;
                    PlayerPrefs.SetInt(optionName, bValue ? 1 : 0);
                    vOptions[idx].value = bValue;
                }
                else if (vOptions[idx].type == typeof(int))
                {
                    var nValue = (int)vOptions[idx].defValue;
                    PlayerPrefs.SetInt(optionName, nValue);
                    vOptions[idx].value = nValue;
                }
                else
                {
                    Log.e("Unsuported option type: " + vOptions[idx].type); // fail
                }

                // Save runs only in the branch that wrote a default.
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// Saves the preset and updates the cache, so later GetRenderQuality calls return it without
    /// reading PlayerPrefs.
    /// </summary>
    public static void SetRenderQuality(RenderQualityPreset preset)
    {
        renderQualityPreset = (int)preset;
        PlayerPrefs.SetInt(sRQPresetParamName, renderQualityPreset);
        PlayerPrefs.Save();

        switch (preset)
        {
            case RenderQualityPreset.FAST:
                break;

            case RenderQualityPreset.GOOD:
                break;
        }
    }

    public static RenderQualityPreset GetRenderQuality()
    {
        // On first call a saved preset is used; if none exists, GOOD is chosen and persisted so
        // later runs read the same value.
        if (renderQualityPreset == -1)
        {
            if (PlayerPrefs.HasKey(sRQPresetParamName))
            {
                renderQualityPreset = PlayerPrefs.GetInt(sRQPresetParamName);
            }
            else
            {
                renderQualityPreset = (int)RenderQualityPreset.GOOD;
                PlayerPrefs.SetInt(sRQPresetParamName, renderQualityPreset);
                PlayerPrefs.Save();
            }
        }

        return (RenderQualityPreset)renderQualityPreset;
    }

    private static event OnOptionUpdate vOnUpdateEvents;

    #region PUBLIC METHODS

    /// <summary>
    /// Returns true only when the stored value actually changed; a type mismatch or an equal value
    /// returns false with no save and no callback.
    /// </summary>
    public static bool SetBoolOption(Options optionName, bool bValue)
    {
        if (CheckOption(optionName, typeof(bool)))
        {
            bool bOldValue = (bool)vOptions[(int)optionName].value;
            if (bOldValue != bValue) // save only on value change
            {
                vOptions[(int)optionName].value = bValue;

                PlayerPrefs.SetInt(optionName.ToString(), bValue ? 1 : 0);
                PlayerPrefs.Save();

                // Callbacks run after the cache and PlayerPrefs are updated, so a handler calling
                // GetBoolOption sees the new value.
                InvokeCallbacks(optionName, bValue);

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same rules as SetBoolOption, for int options.
    /// </summary>
    public static bool SetIntOption(Options optionName, int nValue)
    {
        if (CheckOption(optionName, typeof(int)))
        {
            int nOldValue = (int)vOptions[(int)optionName].value;
            if (nOldValue != nValue) // save only on value change
            {
                vOptions[(int)optionName].value = nValue;

                PlayerPrefs.SetInt(optionName.ToString(), nValue);
                PlayerPrefs.Save();

                InvokeCallbacks(optionName, nValue);

                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Unlike the setters, this fires a callback for every option even when its value is already
    /// the default, and saves only once after all writes.
    /// </summary>
    public static void ResetAllOptions()
    {
        int nOptions = vOptionsList.Length;
        for (int i = 0; i < nOptions; ++i)
        {
            int idx = (int)vOptionsList[i].name;
            string optionName = vOptionsList[i].name.ToString();
            if (vOptions[idx].type == typeof(bool))
            {
                bool bValue = (bool)vOptions[idx].defValue;
                PlayerPrefs.SetInt(optionName, bValue ? 1 : 0);
                vOptions[idx].value = bValue;

                InvokeCallbacks(vOptionsList[i].name, bValue);
            }
            else if (vOptions[idx].type == typeof(int))
            {
                var nValue = (int)vOptions[idx].defValue;
                PlayerPrefs.SetInt(optionName, nValue);
                vOptions[idx].value = nValue;

                InvokeCallbacks(vOptionsList[i].name, nValue);
            }
            else
            {
                Log.e("Unsuported option type: " + vOptions[idx].type); // fail
            }
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// A type mismatch logs an error and yields false instead of throwing.
    /// </summary>
    public static bool GetBoolOption(Options optionName)
    {
        return CheckOption(optionName, typeof(bool)) ? (bool)vOptions[(int)optionName].value : false;
    }

    public static int GetIntOption(Options optionName)
    {
        // Returns 0 when the option isn't an int option.
        return CheckOption(optionName, typeof(int)) ? (int)vOptions[(int)optionName].value : 0;
    }

    public static void SubscribeOnOptionChange(OnOptionUpdate callback)
    {
        vOnUpdateEvents += callback;
    }

    public static void UnsubscribeOnOptionChange(OnOptionUpdate callback)
    {
        vOnUpdateEvents -= callback;
    }

    #endregion

    private static void InvokeCallbacks(Options option, object newValue)
    {
        // The event is null when nobody is subscribed, so it must be checked before invoking.
        if (vOnUpdateEvents != null)
        {
            vOnUpdateEvents(option, newValue);
        }
    }

    // return true if option exist and have requested type
    private static bool CheckOption(Options optionName, Type type)
    {
        // The enum value is used directly as an index, so optionName must be one of the declared
        // Options members.
        int idx = (int)optionName;
        if (vOptions[idx].type != type)
        {
            Log.e("Can't find option [" + optionName.ToString() + "] of type " + type.ToString()); // fail
            return false;
        }

        return true;
    }

    public static void ClearInvitedFriends()
    {
        PlayerPrefs.SetString(sConfirmedInvitedFriends, string.Empty);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stores IDs as one comma-joined string, e.g. ["a","b"] becomes "a,b"; a null list leaves the
    /// stored value unchanged, while an empty list stores an empty string.
    /// </summary>
    public static void SetInvitedFriends(List<string> socIds)
    {
        if (socIds == null)
            return;

        var str = String.Join(",", socIds.ToArray());
        PlayerPrefs.SetString(sConfirmedInvitedFriends, str);
        PlayerPrefs.Save();
    }

    public static void SubtractInvitedFriends(List<string> socIds)
    {
        if (socIds == null || socIds.Count <= 0)
            return;

        // Reads, edits and rewrites the whole list, so the stored string is replaced each time.
        var list = GetInvitedFriends();
        for (var i = 0; i < socIds.Count; ++i)
        {
            // List.Remove drops only the first match, so a duplicate ID in storage would stay.
            if (list.Contains(socIds[i]))
                list.Remove(socIds[i]);
        }
        SetInvitedFriends(list);
    }

    public static void AddInvitedFriends(List<string> socIds)
    {
        if (socIds == null || socIds.Count <= 0)
            return;

        var list = GetInvitedFriends();
        for (var i = 0; i < socIds.Count; ++i)
        {
            // The Contains check keeps IDs unique, including repeats inside socIds itself.
            if (!list.Contains(socIds[i]))
                list.Add(socIds[i]);
        }
        SetInvitedFriends(list);
    }

    public static List<string> GetInvitedFriends()
    {
        List<string> list = new List<string>();
        var str = PlayerPrefs.GetString(sConfirmedInvitedFriends);
        // A missing key or an empty string yields an empty list rather than one empty entry.
        if (!String.IsNullOrEmpty(str))
        {
            var arr = str.Split(new[] { ',' });
            for (var i = 0; i < arr.Length; ++i)
                list.Add(arr[i]);
        }

        return list;
    }

    /// <summary>
    /// True only while the key is absent; the same call sets it, so every later call returns false,
    /// even in the same session.
    /// </summary>
    public static bool IsFirstSession()
    {
        if (!PlayerPrefs.HasKey(sFirstSession))
        {
            PlayerPrefs.SetInt(sFirstSession, 1);
            PlayerPrefs.Save();
            return true;
        }
        return false;
    }

	public static bool IsConverstionPingSent()
	{
		// A missing key counts as not sent.
		if (!PlayerPrefs.HasKey(sConversionPingSent))
		{
			return false;
		}
		
		return PlayerPrefs.GetInt(sConversionPingSent) == 1;
	}
	
	/// <summary>
	/// Returns the state before marking: false on the first call, true on every call after it.
	/// </summary>
	public static bool SetConversionPingSent()
	{
		bool result = IsConverstionPingSent();

		PlayerPrefs.SetInt(sConversionPingSent, 1);
		PlayerPrefs.Save();

        return result;
	}
	
	protected static string _makePlatformAchievementsName(string platformName)
	{
		// For example "x" becomes "x_achievements".
		return platformName + "_achievements";
	}

    public static int GetNotificationTime(TutorialCondition condition)
    {
        // Each tutorial condition gets its own key, "Notification_LastTime." followed by the
        // condition name; a condition never set reads as 0.
        string key = sNotificationLastTime + "." + condition.ToString();
        return PlayerPrefs.GetInt(key);
    }

    public static void SetNotificationTime(TutorialCondition condition, int time)
    {
        string key = sNotificationLastTime + "." + condition.ToString();
        PlayerPrefs.SetInt(key, time);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads 0 when no share has been recorded.
    /// </summary>
    public static int GetChatShareCount()
    {
        return PlayerPrefs.GetInt(sChatShareCount);
    }

    public static int GetChatShareLastTime()
    {
        return PlayerPrefs.GetInt(sChatShareLastTime);
    }

    /// <summary>
    /// Count and time are written together and saved once, so they stay in step.
    /// </summary>
    public static void SetChatShare(int count, int time)
    {
        PlayerPrefs.SetInt(sChatShareCount, count);
        PlayerPrefs.SetInt(sChatShareLastTime, time);
        PlayerPrefs.Save();
    }

    private const string sBanner = "MARKETING_BANNER";

    /// <summary>
    /// The marketing banner kept from an earlier session, or null.
    /// </summary>
    public static Ext.MarketingStatistics.BannerInfo GetBanner()
    {
        // The four fields are newline-separated; a missing key gives an empty string, which splits
        // into one part and returns null, and fields past the fourth are ignored.
        string value = PlayerPrefs.GetString(sBanner, string.Empty);
        string[] parts = value.Split('\n');
        if (parts.Length < 4)
            return null;
        return new Ext.MarketingStatistics.BannerInfo(parts[0], parts[1], parts[2], parts[3]);
    }

    public static void SetBanner(Ext.MarketingStatistics.BannerInfo banner)
    {
        // Field order here must match the positions GetBanner reads back: landing, store, image,
        // then the format's name.
        PlayerPrefs.SetString(sBanner, string.Join("\n", new string[] { banner.LandingUrl, banner.StoreUrl, banner.ImageUrl, banner.Format.ToString() }));
        PlayerPrefs.Save();
    }

    public static void DeleteBanner()
    {
        // After this, GetBanner returns null until SetBanner runs again.
        PlayerPrefs.DeleteKey(sBanner);
        PlayerPrefs.Save();
    }
}
