/*
 * Builds the login page, binds the given view model, and moves focus to the password entry once
 * email entry completes.
 */
using System;
using GarriTix.ViewModels.OnBoarding;
using EvriLia.Maui.Views;

namespace GarriTix.Views.OnBoarding;

public partial class LoginView : BaseContentPage
{
    public LoginView(LoginViewModel vm)
    {
        // Creates the XAML-declared controls, including EntryPassword, which the Completed handler
        // relies on.
        InitializeComponent();
        BindingContext = vm;
    }
    
    void EntryEmail_Completed(object sender, EventArgs e)
    {
        EntryPassword.EntryControl.Focus();
    }
}
