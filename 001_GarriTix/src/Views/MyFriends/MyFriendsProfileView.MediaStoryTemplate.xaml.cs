namespace GarriTix.Views.MyFriends;

using global::System.ComponentModel;
using global::System.Net;
using global::System.Text;
using GarriTix.Controls;
using GarriTix.LocalDatabase;
using GarriTix.Util;
using GarriTix.ViewModels.MyFriends;
using EvriLia.ClientStore.Services;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.TemplatedPopups.UI.View;
using EvriLia.Maui.Views;

[XamlFilePath("Views/MyFriends/MyFriendsProfileView.xaml")]
public partial class MyFriendsProfileView : BaseContentPage
{
	/// <summary>
	/// Inicializa una nueva instancia de la clase <see cref="MyFriendsProfileView"/>.
	/// </summary>
	/// <param name="viewModel">
	/// Instancia del modelo de vista que implementa la lógica para mostrar y actualizar
	/// la información de los amigos en la interfaz de usuario.
	/// </param>
	public MyFriendsProfileView(MyFriendsProfileViewModel viewModel)
	{
		InitializeComponent();

		Setup(viewModel);
	}

	/// <summary>
	/// Método de configuración para suscribir eventos y invocar operaciones necesarias
	/// en la vista, antes de su primera visualización.
	/// </summary>
	/// <param name="viewModel">
	/// Instancia del modelo de vista que implementa la lógica para mostrar y actualizar
	/// la información de los amigos en la interfaz de usuario.
	/// </param>
	private void Setup(MyFriendsProfileViewModel viewModel)
	{
		BindingContext = viewModel;
	}

	/// <summary>
	/// Crea la plantilla de cada publicación del amigo: cabecera, texto, etiquetas,
	/// carrusel de medios, "me gusta" y línea separadora.
	/// </summary>
	private DataTemplate CreateStoryItemTemplate()
	{
		return new DataTemplate(() =>
		{
			var grid = new Grid
			{
				Style = (Style)GetResource("StoryItemGrid16X0Style"),
				RowDefinitions =
				{
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(new GridLength(400d)),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
				},
			};

			// Each child is placed by row index into the six rows above, so adding or reordering a
			// section means updating these indexes and the row definitions together.
			var header = new UserPostHeaderView();
			Grid.SetRow(header, 0);
			grid.Children.Add(header);

			var text = new UserPostTextView
			{
				Margin = new Thickness(0d),
			};
			Grid.SetRow(text, 1);
			grid.Children.Add(text);

			var tagsGrid = new Grid
			{
				Margin = new Thickness(0d, 16d, 0d, 0d),
				ColumnSpacing = 8d,
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Star),
				},
			};
			Grid.SetRow(tagsGrid, 2);
			// The whole tags row collapses when the post has no tags, and its Auto height then
			// leaves no gap.
			tagsGrid.SetBinding(VisualElement.IsVisibleProperty, "HasTags");

			var tagsIcon = new Label
			{
				Margin = new Thickness(0d),
				Style = (Style)GetResource("LabelStyleIconFontMedium"),
				TextColor = AppColors.Primary500Color,
				LineHeight = 1d,
				VerticalOptions = LayoutOptions.Fill,
				VerticalTextAlignment = TextAlignment.Center,
				Text = "\uEA4C",
			};
			tagsGrid.Children.Add(tagsIcon);

			var withSpan = new Span
			{
				Style = (Style)GetResource("SpanStyleNormalSmall"),
			};
			withSpan.SetBinding(Span.TextProperty, "With");

			var tagsSpan = new Span
			{
				Style = (Style)GetResource("SpanStyleNormalSmall"),
			};
			tagsSpan.SetBinding(Span.TextProperty, "TagsText");

			var formattedTags = new FormattedString();
			formattedTags.Spans.Add(withSpan);
			formattedTags.Spans.Add(tagsSpan);

			// One line with tail truncation keeps a long tag list from pushing the media row down.
			var tagsLabel = new Label
			{
				Margin = new Thickness(0d, 0d, 0d, 0d),
				VerticalOptions = LayoutOptions.Center,
				LineHeight = 1d,
				LineBreakMode = LineBreakMode.TailTruncation,
				MaxLines = 1,
				FormattedText = formattedTags,
			};
			Grid.SetColumn(tagsLabel, 1);
			tagsGrid.Children.Add(tagsLabel);

			grid.Children.Add(tagsGrid);

			// The negative horizontal margin cancels the item grid's side padding so the media
			// spans the full width, while the fixed row height keeps every post's gallery the same
			// size.
			var mediaCarousel = new CarouselView
			{
				Margin = new Thickness(-16d, 16d),
				Loop = false,
				ItemTemplate = CreateMediaItemTemplate(),
			};
			Grid.SetRow(mediaCarousel, 3);
			mediaCarousel.SetBinding(ItemsView.ItemsSourceProperty, "MediaList");
			grid.Children.Add(mediaCarousel);

			var likes = new UserPostLikeView();
			Grid.SetRow(likes, 4);
			grid.Children.Add(likes);

			var separator = new BoxView
			{
				Style = (Style)GetResource("StoryItemSeparatorLineTopStyle"),
			};
			Grid.SetRow(separator, 5);
			grid.Children.Add(separator);

			// The template returns a ViewCell wrapping the grid rather than the grid itself.
			return new ViewCell
			{
				View = grid,
			};
		});
	}

	/// <summary>
	/// Busca un recurso por su clave en la página y, si no existe, en la aplicación.
	/// </summary>
	/// <param name="key">Clave del recurso.</param>
	private object GetResource(string key)
	{
		// Page resources are checked first, so a page-level key overrides an application-level one
		// with the same name.
		if (Resources.TryGetValue(key, out var value))
		{
			return value;
		}

		// Application.Current can be null, for example in design-time or test contexts.
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
		{
			return value;
		}

		// A missing key yields null, and the Style casts above then leave the control with no
		// style instead of throwing.
		return null;
	}
}
