/*
 * Runs the diaper game page. The constructor subscribes to the scene manager's state changes,
 * loads the home scene into GameView and starts in drag input mode. Touch, drag and hold-button
 * events are forwarded to the UserInputManager. The play, pause, resume and quit buttons drive the
 * scene manager, and its state events then show or hide the title, selection, button and game-over
 * overlays. The static HighScore is reset on Loaded and Started, shown at GameOver and checked
 * there for a one-time points reward through the members service.
 */
using GarriTix.DiaperGame.Engine;
using GarriTix.DiaperGame.Scenes;
using GarriTix.Helpers;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.ApplicationModel;
using EvriLia.Maui.Views;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using Aspect = Microsoft.Maui.Aspect;
using Application = Microsoft.Maui.Controls.Application;
using Color = Microsoft.Maui.Graphics.Color;
using ImageSource = Microsoft.Maui.Controls.ImageSource;
using View = Microsoft.Maui.Controls.View;

namespace GarriTix.DiaperGame;

public partial class GamePage : BaseContentPage
{
    private readonly IGameSceneManager gameSceneManager;
    private readonly UserInputManager userInputManager;
    /// <summary>
    /// Gates TryRegisterCode so a reward attempt runs at most once per round; it is set back to
    /// true on every Started state.
    /// </summary>
    private bool allowRegister = true;
    private readonly IMemberService memberService = ServiceHelper.GetService<IMemberService>();

    public GamePage(IGameSceneManager gameSceneManager, UserInputManager userInputManager, GamePageViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        this.gameSceneManager = gameSceneManager;
        this.userInputManager = userInputManager;

        // Subscribing before LoadScene means any state change raised by the load is already
        // handled.
        gameSceneManager.StateChanged += OnGameSceneManagerStateChanged;
        gameSceneManager.LoadScene<HomeScene>(GameView);
        userInputManager.SetInputMode(UserInputMode.DragOnScreen);
        OverrideBackButtonBehaviour = false;
    }

    public static bool ShowBounds { get; private set; }

    public static int HighScore { get; set; }

    public static string diaperImage { get; private set; } = "";

    /// <summary>
    /// This is async void because it is an event handler. In the Started case, the steps after the
    /// fade run only once the 500 ms fade has finished.
    /// </summary>
    private async void OnGameSceneManagerStateChanged(object? sender, GameStateChangedEventArgs e)
    {
        switch (e.State)
        {
            case GameState.Loaded:
                HighScore = 0;
                TitleLabel.IsVisible = true;
                GameOverGrid.IsVisible = false;
                break;
            case GameState.Started:
                allowRegister = true;
                BackgroundImage2.IsVisible = true;
                SelectionStack.IsVisible = false;
                HighScore = 0;
                // Visibility is cleared only after the fade completes. Opacity is restored to 1
                // below so the title shows fully the next time it becomes visible.
                await Task.WhenAll(TitleLabel.FadeTo(0, 500, Easing.SinOut));
                TitleLabel.IsVisible = false;
                // The button panel appears only when button input was chosen through the switch.
                if (userInputManager.Mode == UserInputMode.Buttons)
                {
                    ButtonPanel.IsVisible = true;
                }
                GameOverGrid.IsVisible = false;
                TitleLabel.Opacity = 1;
                break;
            case GameState.Paused:
                TitleLabel.IsVisible = false;
                GameOverGrid.IsVisible = false;
                break;
            case GameState.GameOver:
                GameOverGrid.IsVisible = true;
                // The score text is the resource prefix followed by the number; a score of 120
                // gives the prefix followed by "120".
                PointsLabel.Text = AppResources.Your_Score + HighScore.ToString();
                ButtonPanel.IsVisible = false;
                // The task is discarded, so the game-over UI does not wait on the network call.
                // Exceptions from the call are caught inside TryRegisterCode.
                _ = TryRegisterCode();
                break;
        }
    }

    /// <summary>
    /// A reward needs a score above 99, so 100 qualifies and 99 does nothing. allowRegister is
    /// cleared before the settings check, which blocks a second attempt this round even if the
    /// reward was already received or the call fails. The persisted flag is set only on a
    /// successful response, so a failed request can be tried again in a later round.
    /// </summary>
    public async Task TryRegisterCode()
    {
        if (HighScore > 99 && allowRegister)
        {
            allowRegister = false;
            var settings = ServiceHelper.GetService<ISettingsService>();
            if (!settings.HasGotten100PointsFromDiaperGame)
            {
                var membersService = ServiceHelper.GetService<IClubAppMembers>();
                try
                {
                    var request = new GamificationRequest();
                    var response = await membersService.Gamification(request);
                    if (response.WasSuccessful)
                    {
                        settings.HasGotten100PointsFromDiaperGame = true;
                        var dialogService = ServiceHelper.GetService<IDialogService>();
                        dialogService.ShowToast(AppResources.You_Have_Recieved_100_Brivano_Points, 3);
                    }
                }
                catch (Exception e)
                {
                    // The error is logged with a property naming the failing call. The user is
                    // shown nothing.
                    Dictionary<string, object> properties = new Dictionary<string, object>() { { "Info", "Error in membersService.Gamification" } };
                    ServiceHelper.GetService<ILogService>().ReportError(e, properties);
                }
            }
        }
    }

    private void OnGameViewEndInteraction(object? sender, TouchEventArgs e)
    {
        userInputManager.FinishTouch();
    }

    private void OnGameViewStartInteraction(object? sender, TouchEventArgs e)
    {
        // Only the first touch point is used. Its X is passed together with the current view
        // width.
        userInputManager.HandleTouch(e.Touches.First().X, GameView.Width);
    }

    private void GameView_DragInteraction(object? sender, TouchEventArgs e)
    {
        userInputManager.HandleDrag(e.Touches.First().X);
    }

    /// <summary>
    /// A paused game is resumed through Start; any other state is paused.
    /// </summary>
    private void OnPauseButtonClicked(object? sender, EventArgs e)
    {
        if (gameSceneManager.State == GameState.Paused)
        {
            gameSceneManager.Start();
        }
        else
        {
            gameSceneManager.Pause();
        }
    }

    private void OnPlayButtonClicked(object? sender, EventArgs e)
    {
        // The static image name is set before MainScene is loaded, so the choice is already in
        // place when the scene loads and starts.
        diaperImage = "diaperOpen.png";
        gameSceneManager.LoadScene<MainScene>(GameView);
        gameSceneManager.Start();
    }

    private void OnPlayButtonV2Clicked(object? sender, EventArgs e)
    {
        diaperImage = "diaperPants.png";
        gameSceneManager.LoadScene<MainScene>(GameView);
        gameSceneManager.Start();
    }
    
    /// <summary>
    /// These are hold buttons: pressing slow down sets Left, pressing speed up sets Right, and
    /// releasing either one returns to None.
    /// </summary>
    private void OnSlowDownButtonPressed(object? sender, EventArgs e)
    {
        userInputManager.SetTouchMode(TouchMode.Left);
    }

    private void OnSlowDownButtonReleased(object? sender, EventArgs e)
    {
        userInputManager.SetTouchMode(TouchMode.None);
    }

    private void OnSpeedUpButtonPressed(object? sender, EventArgs e)
    {
        userInputManager.SetTouchMode(TouchMode.Right);
    }

    private void OnSpeedUpButtonReleased(object? sender, EventArgs e)
    {
        userInputManager.SetTouchMode(TouchMode.None);
    }

    private void OnResumeButtonClicked(object? sender, EventArgs e)
    {
        gameSceneManager.Start();
    }

    /// <summary>
    /// The page resets to the home scene and unsubscribes so it no longer reacts to state changes.
    /// It then navigates back on the main thread: a modal pop when the window's page is a Shell, or
    /// a regular pop when it is a NavigationPage. Any exception from navigation is ignored.
    /// </summary>
    private async void OnQuitButtonClicked(object? sender, EventArgs e)
    {
        gameSceneManager.LoadScene<HomeScene>(GameView);
        gameSceneManager.StateChanged -= OnGameSceneManagerStateChanged;
        try
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (Application.Current.Windows[0].Page is Shell currentShell && currentShell.Navigation is not null)
                {
                    await Shell.Current.Navigation.PopModalAsync();
                }
                else if (Application.Current.Windows[0].Page is NavigationPage currentNavigationPage)
                {
                    await currentNavigationPage.Navigation.PopAsync();
                }
            });
        }
        catch (Exception)
        {
        }

    }

    protected override bool OnBackButtonPressed()
    {
        // The back button is a second exit, so the page unsubscribes here as well.
        gameSceneManager.StateChanged -= OnGameSceneManagerStateChanged;
        return base.OnBackButtonPressed();
    }
    private void OnDebugSwitchToggled(object? sender, ToggledEventArgs e)
    {
        ShowBounds = e.Value;
    }

    private void OnShowButtonsSwitchToggled(object? sender, ToggledEventArgs e)
    {
        // One switch sets both the input mode and the panel visibility, so the two stay in step.
        userInputManager.SetInputMode(e.Value ? UserInputMode.Buttons : UserInputMode.DragOnScreen);
        ButtonPanel.IsVisible = e.Value;
    }

    private void Play_Again_Tapped(object sender, TappedEventArgs e)
    {
        // This returns to the home scene instead of starting a new round directly.
        gameSceneManager.LoadScene<HomeScene>(GameView);
    }

    private void Show_Selection_Tapped(object sender, TappedEventArgs e)
    {
        TitleLabel.IsVisible = false;
        SelectionStack.IsVisible = true;
        // The code is lowercased so the comparison ignores case. For "no", the third pants option
        // and its companion are hidden and their width is set to zero so they take no space.
        if (memberService.GetUserDetails().CountryIsoCode.ToLower() == "no")
        {
            PantsTouch3.IsVisible = false;
            PantsTouch3.WidthRequest = 0;
            PantsUpAndGo3.IsVisible = false;
            PantsUpAndGo3.WidthRequest = 0;
        }
        BackgroundImage1.IsVisible = false;
    }


    void GoToOffer(object sender, TappedEventArgs e)
    {
        // The default link is used for any country not matched below. dk, gl and fo share one
        // link, while no and fi each have their own. UTM parameters are appended using the page
        // type name, and the launch is not awaited.
        var offerUrl = "https://se.diaper-brand.example/capturepocket/";
        var countryCode = memberService.GetUserDetails().CountryIsoCode.ToLower();
        if (countryCode == "no")
        {
            offerUrl = "https://no.diaper-brand.example/capturepocket/";
        }
        else if (countryCode == "dk" || countryCode == "gl" || countryCode == "fo")
        {
            offerUrl = "https://dk.diaper-brand.example/capturepocket/";
        }
        else if (countryCode == "fi")
        {
            offerUrl = "https://fi.diaper-brand.example/capturepocket/";

        }
        Launcher.OpenAsync(new Uri(FireBaseAnalyticsEvents.AppendUtmParams(offerUrl, GetType().Name)));
    }
}
