/*
 * Startup shell whose content comes only from its XAML markup.
 */
namespace EvriLia.Maui.Views;

public partial class EmptyStartupShell : Shell
{
	public EmptyStartupShell()
	{
		InitializeComponent();
	}
}
