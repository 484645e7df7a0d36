/*
 * MAUI content view whose layout comes entirely from its paired XAML markup.
 */
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.Article;
using Microsoft.Maui.Layouts;

namespace GarriTix.Controls;

public partial class ArticlePopularCaruselView : ContentView
{
	public ArticlePopularCaruselView()
	{
		// Builds the XAML-declared controls; named elements are null until this runs.
		InitializeComponent();
	}
}
