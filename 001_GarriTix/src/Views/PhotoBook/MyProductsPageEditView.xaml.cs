using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using System.Runtime.InteropServices;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Messages;
using EvriLia.Maui.Views;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Input;
using GarriTix.ViewModels.PhotoBook;
using CommunityToolkit.Mvvm.Messaging;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsPageEditView : EvriLia.Maui.Views.BaseContentPage
{
	public MyProductsPageEditView(MyProductsPageEditViewModel vm)
	{
		InitializeComponent();
		// Must be set before the controls are handed over below.
		this.BindingContext = vm;
		this.StatusbarBackgroundColor = EvriLia.Maui.Resources.Theming.AppColors.PageBackgroundColor;
		// The view model gets the canvas and range menu controls, which exist only after
		// InitializeComponent.
		if (((this.BindingContext) != null))
		{
			((((GarriTix.ViewModels.PhotoBook.MyProductsPageEditViewModel)((this.BindingContext))))!.SkiaCanvasView) = SkiaCanvasView;
			((((GarriTix.ViewModels.PhotoBook.MyProductsPageEditViewModel)((this.BindingContext))))!.RangeMenu) = RangeMenu;
		}
		// Registered with the weak-reference messenger, so the registration does not keep the page
		// alive after navigation.
		CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<EvriLia.Maui.Messages.TmScrollMessage>(CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default, this, new CommunityToolkit.Mvvm.Messaging.MessageHandler<object, EvriLia.Maui.Messages.TmScrollMessage>(async (_, m) =>
		{
			// Only acts on messages addressed to this view by name with ScrollTop set; other pages
			// receiving the same message type ignore it. Changing the view name string breaks
			// scrolling here.
			if (((((CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<EvriLia.Maui.Messages.ScrollInstruction>)((object)m)).Value.ViewName == "MyProductsPageEditView") && (((CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<EvriLia.Maui.Messages.ScrollInstruction>)((object)m)).Value.ScrollTop)))
			{
				await this.ScrollView.ScrollToAsync(0, 0, ((CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<EvriLia.Maui.Messages.ScrollInstruction>)((object)m)).Value.ScrollAnimate);
			}
		}));
	}
}
