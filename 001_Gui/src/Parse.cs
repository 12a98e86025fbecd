/*
 * Tracks consent for push notifications and keeps the push service's subscription in line with it.
 * The state lives in PlayerPrefs on Android and in the editor, while on iOS outside the editor it
 * is read from native code on every access. Setting pushState saves it and then subscribes or
 * unsubscribes. trySubscribe queues a polling task that, once the player is on a suitable screen
 * and enough time has passed, calls RequestActivation, whose answer is written back through
 * pushState. OnPushStateChanged records the hero id and locale that subscribe compares against to
 * skip repeated updates.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using Gui;

public class Parse {
	
    /// <summary>
    /// The numbers must match what native iOS returns through IOSNative.GetPushState and what is
    /// stored under PUSH_STATE; PS_UNKNOWN is another name for 0.
    /// </summary>
    public enum PushState { 
        PS_UNDEFINED = 0,
        PS_UNKNOWN = PS_UNDEFINED,
        PS_ALLOWED = 1,
        PS_DISALLOWED_BY_DIALOG = 2,
        PS_DISALLOWED_BY_OPTION = 3,
    };

    static ConfirmDialogForm confirmForm;

    /// <summary>
    /// These are PlayerPrefs keys; PUSH_HERO_ID and PUSH_LANG hold the pair last saved by
    /// OnPushStateChanged(true).
    /// </summary>
    static readonly string propRequesTime = "PUSH_LAST_REQUEST_TIME";
    static readonly string propPushState = "PUSH_STATE";
    static readonly string propPushHeroId = "PUSH_HERO_ID";
    static readonly string propPushLang = "PUSH_LANG";

    public static PushState pushState {
        get {
            // On an iOS build outside the editor the stored pref is not read, so a value written
            // by the setter comes back only if the native state agrees.
            if (Config.Platform.iOS && !Config.Platform.Editor) {
                return (PushState)IOSNative.GetPushState();
            }
            return (PushState)PlayerPrefs.GetInt(propPushState, (int)PushState.PS_UNDEFINED);
        }
        // Every assignment saves the pref and then subscribes or unsubscribes, even when the value
        // is unchanged; PS_ALLOWED reads GameData.hero.id, so hero must be set.
        set {
            Log.i("changed push state to {0}", value);
            PlayerPrefs.SetInt(propPushState, (int)value);
            PlayerPrefs.Save();

            if (Config.Platform.Editor) {
            } else if (Config.Platform.Android) {
                AndroidJavaWrapper.ParseSDK.setState(value == PushState.PS_ALLOWED);
            }

            if (value == PushState.PS_ALLOWED) {
                subscribe(Logic.GameData.hero.id, GameCore.getLocaleShort());
            } else {
                unsubscribe();
            }
        }
    }

    /// <summary>
    /// Запрашиваем у игрока
    /// </summary>
    /// <param name="callback">функция OnChannelSubscribed(bool userCallback)</param>
    public static void RequestActivation(Action<bool> callback) {
        // Only PS_UNDEFINED and PS_DISALLOWED_BY_DIALOG lead anywhere; other states return without
        // calling callback.
        var state = pushState;
        Log.i("request for push activation, pushState = {0}", state);
        if (state == PushState.PS_UNDEFINED || state == PushState.PS_DISALLOWED_BY_DIALOG) {
            if (Config.Platform.Editor || Config.Platform.Android) {
                // While a dialog is open, a further call is ignored and its callback is not
                // attached, so only the first caller hears the answer.
                if (confirmForm == null) {
                    confirmForm = Widget.Spawn<ConfirmDialogForm>();
                    confirmForm.setTitleText("PUSH_MESSAGE_CAPTION");
                    confirmForm.setMessageText("PUSH_MESSAGE_MESSAGE");
                    confirmForm.setOKText("PUSH_MESSAGE_ALLOW_BTN");
                    confirmForm.setCancelText("PUSH_MESSAGE_DISALLOW_BTN");
                    // callback receives the dialog result; onClose only clears confirmForm so that
                    // the next request can spawn a new dialog.
                    confirmForm.dialogResultAction += callback;
                    confirmForm.onClose += () => {
                        confirmForm = null;
                    };
                    confirmForm.setCloseAsCancel(false);
                }
            } else if (Config.Platform.iOS) {
                // On iOS no dialog is shown and callback is never called; subscribe runs directly.
                subscribe(Logic.GameData.hero.id, GameCore.getLocaleShort());
            }
        }
    }

    /// <summary>
    /// Регистрация локальных уведомлений (отсчет начинается при вызове метода)
    /// </summary>
    /// <param name="afterSecond">Через сколько секунд сработает</param>
    /// <param name="key_msg">Ключ локализации</param>
    public static void RegisterLocalPush(int afterSecond, string key_msg) {
        Log.i("register local push {0} for {1} sec", key_msg, afterSecond);
        if (Config.Platform.Editor) {
        } else if (Config.Platform.Android) {
            // Android's call takes the key first, while the iOS wrapper takes seconds first.
            AndroidJavaWrapper.ParseSDK.registerLocalPush(key_msg, afterSecond);
        } else if (Config.Platform.iOS) {
            IOSNative.ParseRegisterLocalPush(afterSecond, key_msg);
        }
    }

    /// <summary>
    /// While this is true, the prompt scheduled by trySubscribe is never shown.
    /// </summary>
    public static bool storyQuestPresent = true;

    static void subscribe(int heroId, string locale) {
        Log.d("Parse.subscribe: locale = {0}, heroId = {1}", locale, heroId);
        // Example: with hero 42 and "en" stored, subscribe(42, "en") sends nothing and
        // subscribe(42, "ru") sends an update. The stored pair is written only by
        // OnPushStateChanged(true), so until then every call sends.
        if (PlayerPrefs.GetInt(propPushHeroId, 0) != heroId || PlayerPrefs.GetString(propPushLang, string.Empty) != locale) {
            if (Config.Platform.Editor) {
            } else if (Config.Platform.Android) {
                var data = new Dictionary<string, object>();
                data.Add("language", locale );
                data.Add("heroId", heroId);
                data.Add("enabled", true);
                AndroidJavaWrapper.ParseSDK.update(data);
            } else if (Config.Platform.iOS) {
                IOSNative.ParseUpdate (locale, heroId);
            }
        }
    }

    /// <summary>
    /// Событие об изменении состояния push-сервисов
    /// </summary>
    /// <param name="isPushEnable">Включен ли пуш</param>
    public static void OnPushStateChanged(bool isPushEnable) {
        ProfileForm.OnPushStateChange (isPushEnable);
        // Only an enabled state saves the hero id and locale; a disabled one leaves the previous
        // pair in place.
        if (isPushEnable) {
            PlayerPrefs.SetInt (propPushHeroId, Logic.GameData.hero.id);
            PlayerPrefs.SetString (propPushLang, GameCore.getLocaleShort());
            PlayerPrefs.Save ();
        }
    }

    /// <summary>
    /// Android receives only enabled=false; the stored hero id and locale are kept, so subscribe's
    /// skip check still compares against them.
    /// </summary>
    static void unsubscribe() {
        Log.d("Parse.unsubscribe");
        if (Config.Platform.Editor) {
        } else if (Config.Platform.Android) {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("enabled", false);
            AndroidJavaWrapper.ParseSDK.update(data);
        } else if (Config.Platform.iOS) {
            Log.d("Parse.unsubscribe not available on iOS");
        }
    }

    public static void trySubscribe(int heroId) {
        Log.i("Parse.trySubscribe for hero: " + heroId);
        // A hero id of 0 means there is nothing to subscribe.
        if (heroId == 0) return;
        switch (pushState) {
            case PushState.PS_ALLOWED:
                subscribe(heroId, GameCore.getLocaleShort());
                break;
            case PushState.PS_UNDEFINED:
            case PushState.PS_DISALLOWED_BY_DIALOG:
            case PushState.PS_DISALLOWED_BY_OPTION:
                // lastTime and userDeclined are captured when the task is queued, while pushState
                // inside the task is read again on each check.
                int lastTime = PlayerPrefs.GetInt(propRequesTime, 0);
                bool userDeclined = pushState == PushState.PS_DISALLOWED_BY_DIALOG || pushState == PushState.PS_DISALLOWED_BY_OPTION;
                int callCount = 0;
                // The condition returns false on 25 calls in a row and evaluates only on the 26th,
                // then resets: call 1 sees 0, call 25 sees 24 and raises it to 25, and call 26
                // sees 25 and checks.
                GameCore.LogicSession.addTask(new Logic.CustomTask(() => {
                    if (callCount != 25) {
                        callCount++;
                        return false;
                    }
                    callCount = 0;
                    int now = (int)(GameCore.LogicSession.serverTimeL / 1000);
                    // now is in server seconds. Example: lastTime 10000 and now 100000 give 90000,
                    // which passes the 86400 wait when not declined but fails the 2629800 one
                    // after a decline. One of the listed forms must be open and no DialogForm
                    // shown.
                    bool show = !storyQuestPresent && TutorialForm.isMainTutorialFinished && (userDeclined ? now - lastTime > 2629800 : now - lastTime > 86400) && pushState == PushState.PS_UNDEFINED && Form.IsAny(form => form is StudioForm || form is Gui.Hud.HudForm || form is CityShopForm) && Form.IsAll(form => !(form is DialogForm));
                    if (show) {
                        // The request time is saved as soon as the prompt is chosen, before the
                        // player answers, so the next wait counts from this moment.
                        PlayerPrefs.SetInt(propRequesTime, now);
                        PlayerPrefs.Save();
                    }
                    return show;
                }, () => {
                    // Yes maps to PS_ALLOWED and no to PS_DISALLOWED_BY_DIALOG; the setter then
                    // subscribes or unsubscribes.
                    RequestActivation(isAllow => {
                        if (isAllow) {
                            pushState = PushState.PS_ALLOWED;
                        } else {
                            pushState = PushState.PS_DISALLOWED_BY_DIALOG;
                        }
                    });
                }, "ParsePushState"));
                break;
        }
    }
}
