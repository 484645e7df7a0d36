/*
 * Gives the article library page one AppHelper object shared by every page instance.
 */
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.Article;
using EvriLia.Maui.Views;
using System.Runtime.CompilerServices;

namespace GarriTix.Views.Article;

public partial class ArticleLibraryView : BaseContentPage
{

	/// <summary>
	/// Created once, when the class is first initialized.
	/// </summary>
	public static AppHelper appHelper =new AppHelper();
}
