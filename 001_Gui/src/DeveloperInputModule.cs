using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using System;

public class DeveloperInputModule : BaseInputModule
{
    #region Variables

    [SerializeField]
    private GameObject ConsolePrefab;

    private GameObject ConsoleInstance;

    private GuiSystemInputModule GuiSystemInput;

    private static DateTime CurrentTime;

    private int LastTouchCount;

    private int TouchCount;

    private bool IsTildaPressed;

    private bool IsTildaUp;

    private DateTime LastControlPressTime;

    #endregion

    #region Properties

    bool IsControlPressed
    {
        get
        {
            // Ctrl counts as held for 100 ms after its last sighting, so Ctrl then backquote on
            // nearby frames still matches.
            var delta = CurrentTime - LastControlPressTime;
            return (delta.TotalMilliseconds < 100);
        }
    }

    bool IsConsoleEnabled
    {
        get
        {
            bool value;

            // A positive config value forces the console on and a negative one forces it off; zero
            // falls back to the server's development flag.
            var config = Config.GetValue(ConfigParam.DevConsole, 0);
            if (config > 0)
            {
                value = true;
            }
            else if (config < 0)
            {
                value = false;
            }
            else
            {
                value = Config.Server.Development;
            }

            return value;
        }
    }

    #endregion

    #region BaseInputModule implementation

    protected override void Awake()
    {
        base.Awake();

        // Possibly GuiSystem is attached to this module. If so we can enable/disable it when console
        // is activated. This way all the gui events lost in the void when console is up.
        GuiSystemInput = GetComponent<GuiSystemInputModule>();
    }

    public override void UpdateModule()
    {
        base.UpdateModule();

        // When touches are issued at 60FPS there are moments when nothing we can pull of touchCount.
        // Therefore we have to remeber two state injo the past.
        CurrentTime = DateTime.Now;
        LastTouchCount = TouchCount;
        TouchCount = Input.touchCount;
        IsTildaPressed = Input.GetKey(KeyCode.BackQuote);
        IsTildaUp = Input.GetKeyUp(KeyCode.BackQuote);

        if (Input.GetKey(KeyCode.LeftControl))
        {
            LastControlPressTime = CurrentTime;
        }
    }

    public override bool ShouldActivateModule()
    {
        bool result = false;

        if (base.ShouldActivateModule() && IsConsoleEnabled)
        {
            // More than two touches on the last frame activates the module, so the four-finger
            // release check in Process can run.
            result = (LastTouchCount > 2 || (IsControlPressed && (IsTildaPressed || IsTildaUp)));
        }

        return result;
    }

    public override void Process()
    {
        // This system process event every frame so iven when we have substituted the touches we still
        // can catch infintely printed events. The dirty soluton is just check the previous counter.
        if ((LastTouchCount == 4 && LastTouchCount > TouchCount) || (IsControlPressed && IsTildaUp)) // Actually, this is event after no more touches are detected.
        {
            if (!ConsoleInstance)
            {
                ConsoleInstance = GameObject.Instantiate(ConsolePrefab) as GameObject;
            }
            else if (ConsoleInstance)
            {
                Destroy(ConsoleInstance);
                ConsoleInstance = null;
            }

            // Disable GUI event processing if exists.
            if (GuiSystemInput)
            {
                // GUI input stays off while the console exists and comes back when it is
                // destroyed.
                GuiSystemInput.IsEnabled = (ConsoleInstance == null);
            }
        }
        else
        {
            UpdateSelectedObject();
        }
    }

    #endregion

    #region BaseInputModule overload

    bool UpdateSelectedObject()
    {
        bool used = false;

        if (eventSystem.currentSelectedGameObject != null)
        {
            BaseEventData data = GetBaseEventData();
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);
            used = data.used;
        }

        return used;
    }

    #endregion
}
