// Rules of the diaper game, through its own classes registered as the app registers them.
using GarriTix.DiaperGame;
using GarriTix.DiaperGame.Audio;
using GarriTix.DiaperGame.Engine;
using GarriTix.DiaperGame.GameObjects;
using GarriTix.DiaperGame.Scenes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Plugin.Maui.Audio;
using Xunit;

namespace GarriTix.Tests.Game;

/// <summary>
/// xUnit makes a new instance for each test, so each test gets its own provider, scene manager and
/// MainScene.
/// </summary>
public class DiaperGameTests
{
    readonly ServiceProvider services;
    readonly IGameSceneManager manager;
    readonly GameSceneView view = new();
    /// <summary>
    /// Collects, in order, every state the manager raises through StateChanged, so
    /// ManagerReportsEachState can compare the whole sequence.
    /// </summary>
    readonly List<GameState> states = new();

    public DiaperGameTests()
    {
        var collection = new ServiceCollection();
        collection.AddSingleton<UserInputManager>();
        collection.AddSingleton<IAudioManager>(AudioManager.Current);
        collection.AddSingleton(FileSystem.Current);
        collection.AddSingleton<AudioService>();
        collection.RegisterGameObjects();
        collection.RegisterScenes();
        collection.AddSingleton<IGameSceneManager, GameSceneManager>();
        services = collection.BuildServiceProvider();
        manager = services.GetRequiredService<IGameSceneManager>();
        manager.StateChanged += (_, e) => states.Add(e.State);
        // HighScore is static, so it is reset here; otherwise a catch scored in one test would
        // carry into the next.
        GamePage.HighScore = 0;
        manager.LoadScene<MainScene>(view);
        view.Scene.Dimensions = new RectF(0, 0, 400, 800);
        view.Scene.Update(0); // places the diaper at the bottom centre (x 150-250, y 720-780)
    }

    /// <summary>
    /// Resolves a Poop from the container and places its top-left corner at (x, y) with the poop's
    /// fixed size; the caller's Update then decides between a catch and a miss.
    /// </summary>
    Poop Drop(float x, float y)
    {
        var poop = services.GetRequiredService<Poop>();
        poop.Bounds = new RectF(x, y, Poop.Size, Poop.Size);
        view.Scene.Add(poop);
        return poop;
    }

    [Fact]
    public void CatchScoresAPoint()
    {
        // x 180 lies inside the diaper's 150-250 span.
        Drop(180, 670).Update(100);
        Assert.Equal(1, GamePage.HighScore);
        Assert.NotEqual(GameState.GameOver, manager.State);
    }

    [Fact]
    public void MissEndsTheGame()
    {
        // x 0 starts left of the diaper's 150-250 span, so this poop lands outside it.
        Drop(0, 790).Update(100);
        Assert.Equal(GameState.GameOver, manager.State);
        Assert.Equal(0, GamePage.HighScore);
    }

    [Fact]
    public void DraggingSteersTheDiaper()
    {
        var input = services.GetRequiredService<UserInputManager>();
        input.SetInputMode(UserInputMode.DragOnScreen);
        input.HandleDrag(340);
        // The scene must update after the drag so the diaper is at its new place before the poop
        // at x 330 arrives.
        view.Scene.Update(0);
        Drop(330, 670).Update(100);
        Assert.Equal(1, GamePage.HighScore);
    }

    [Fact]
    public void ManagerReportsEachState()
    {
        manager.Pause();
        manager.GameOver();
        manager.LoadScene<HomeScene>(view);
        // The constructor's LoadScene already raised Loaded, so the list starts with it before
        // Paused and GameOver.
        Assert.Equal([GameState.Loaded, GameState.Paused, GameState.GameOver, GameState.Loaded], states);
    }
}
