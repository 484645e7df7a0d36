using System;

using Microsoft.Maui.Controls;

using EvriLia.Shared;

namespace GarriTix.Views;

/// <summary>
/// A content page for the Startup Brivano View.
/// </summary>
public partial class StartupBrivanoView
{
	/// <summary>
	/// Constructor for the StartupBrivanoView class.
	/// </summary>
	public StartupBrivanoView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Raised by the SKLottieView in the page markup, whose RepeatCount of zero plays the logo
	/// once, so this fires a single time per page.
	/// </summary>
	private void SKLottieView_OnAnimationCompleted(object sender, EventArgs e)
	{
		// Only ever sets the flag to true; nothing here resets it.
		BramezoGlobals.LottieAnimationDone = true;
	}
}
