/*
 * Binds a checklist view model to the page and, only while the page is visible, handles
 * invalidate-checklist messages by making the Checklists element re-measure its layout.
 */
using GarriTix.Messages;
using GarriTix.ViewModels.Checklists;
using Microsoft.Maui;
using EvriLia.Maui.Views;
using EvriLia.Maui.Resources.Theming;
using CommunityToolkit.Mvvm.Messaging;

namespace GarriTix.Views.Checklists;

public partial class ChecklistTasksView : BaseContentPage
{
    public ChecklistTasksView(ChecklistTasksViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }

    public void SubscribeToInvalidateMessage()
    {
        // The messenger throws on a second registration of the same recipient and message type, so
        // this depends on OnDisappearing unregistering first.
        WeakReferenceMessenger.Default.Register<InvalidateChecklistMessage>(this, (_, _) =>
        {
            ((IView)Checklists)?.InvalidateMeasure();
        });
    }

    protected override void OnAppearing()
    {
        SubscribeToInvalidateMessage();
        
        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        // Pairs with the OnAppearing registration so that the next appearance can register again.
        WeakReferenceMessenger.Default.Unregister<InvalidateChecklistMessage>(this);
        
        base.OnDisappearing();
    }
}
