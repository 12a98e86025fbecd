/*
 * Dialog listing social-network login widgets, which are built into its stack by
 * ProfileForm.SpawnSupplementaryLoginWidgets. When a choose callback is given, the title switches
 * to the choose-network text and the callback is handed to those widgets. The onClose action runs
 * after the form is destroyed, however it was closed.
 */
using UnityEngine;
using Common;
using Logic;
using System;
using Gui;

namespace Gui
{
public sealed class SnLoginForm : DialogForm
{
    [BindWidget("sn_list")]
    private StackWidget connectStack;

    [BindWidget("form_title")]
    private TextWidget formTitleText;

    private Action onClose = null;

    public SnLoginForm()
    {
    }

    protected override void _ConstructHierarchy()
    {
        base._ConstructHierarchy();
        ApplyProto("SnLoginForm");
    }

    protected override void _OnDestroyed()
    {
        base._OnDestroyed();
        if (onClose != null)
        {
            onClose();
        }
    }

    public static SnLoginForm Show(Action onClose)
    {
        return SnLoginForm.Show(onClose, null);
    }

    public static SnLoginForm Show(Action onClose, Action<SocialApi> chooseSnCallback)
    {
        var self = Spawn<SnLoginForm>();

        // The stack is filled before onClose is stored, so the widgets already exist when Show
        // returns.
        ProfileForm.SpawnSupplementaryLoginWidgets(self.connectStack, chooseSnCallback);

        self.onClose = onClose;
        if (chooseSnCallback != null)
        {
            self.formTitleText.Text = TextManager.Singleton.ParseAndFormat("SN_LOGIN_CHOOSE_TITLE");
        }
        return self;
    }
}
}
