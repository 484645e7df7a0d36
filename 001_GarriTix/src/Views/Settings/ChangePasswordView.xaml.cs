/*
 * Hosts a password-change page bound to an injected view model. Its two Completed handlers move
 * keyboard focus forward: one to the new-password field, the other to the repeat-password field.
 */
using System;
using GarriTix.ViewModels.Settings;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;


namespace GarriTix.Views.Settings;

public partial class ChangePasswordView : BaseContentPage
{
    public ChangePasswordView(ChangePasswordViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        this.StatusbarBackgroundColor = AppColors.PageBackgroundColor;
        
    }
    private void BrivanoEntryCtl_Completed(object sender, EventArgs e)
    {
        // Focus goes to the entry exposed through EntryControl, not to the named wrapper itself.
        EntryNewPassword.EntryControl.Focus();
    }

    private void entryNewPassword_Completed(object sender, EventArgs e)
    {
        EntryRepeatPassword.EntryControl.Focus();
    }
}
