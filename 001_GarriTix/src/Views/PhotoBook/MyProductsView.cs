/*
 * Page that receives its view model through the constructor, builds its layout, binds to that
 * model, colours the status bar to match the page, and subscribes to scroll-to-top messages.
 */
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.CodeDom.Compiler;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;
using Microsoft.Maui.Graphics;

namespace GarriTix.Views.PhotoBook
{
	public partial class MyProductsView : BaseContentPage
	{
		public MyProductsView (MyProductsViewModel vm)
		{
			InitializeComponent ();

			BindingContext = vm;
			StatusbarBackgroundColor = AppColors.PageBackgroundColor;
            SubscribeToScrollToTopMessage();
            OverrideBackButtonBehaviour = false;
			
		}

		/// <summary>
		/// The body is empty, so a call here leaves the page's scroll position unchanged.
		/// </summary>
		public override void ScrollToTopAction()
		{
		}
	}
}
