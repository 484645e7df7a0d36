/*
 * Holds the one current scene and the view that runs it, and routes every state change through
 * SetState, which updates State before raising StateChanged. LoadScene must run before Start,
 * Pause, Stop or GameOver, because those use the view without a null check. Scenes are resolved by
 * type from the container, so each one must be registered, as RegisterScenes does.
 */
using GarriTix.DiaperGame.Engine;
using Microsoft.Extensions.DependencyInjection;

namespace GarriTix.DiaperGame;

/// <summary>
/// Loads scenes (from DI) into a GameSceneView, starts and stops its loop, and reports each state.
/// </summary>
public class GameSceneManager(IServiceProvider services) : IGameSceneManager
{
    private GameScene scene;
    private GameSceneView gameSceneView;

    public GameState State { get; private set; } = GameState.Empty;

    public event EventHandler<GameStateChangedEventArgs> StateChanged;

    /// <summary>
    /// Returns null instead of throwing when no scene is loaded yet.
    /// </summary>
    public IGameObject FindCollision(GameObject gameObject) => scene?.FindCollision(gameObject);

    public void GameOver()
    {
        gameSceneView.Stop();
        SetState(GameState.GameOver);
    }

    public void LoadScene<TScene>(GameSceneView gameSceneView) where TScene : IGameScene
    {
        LoadScene(typeof(TScene), gameSceneView);
    }

    public void LoadScene(Type sceneType, GameSceneView gameSceneView)
    {
        // Stops the timer of the view loaded before, which may be the same view, so an old loop
        // does not keep ticking into the new scene.
        this.gameSceneView?.Stop();
        this.gameSceneView = gameSceneView;
        scene = (GameScene)services.GetRequiredService(sceneType);
        gameSceneView.LoadScene(scene);
        SetState(GameState.Loaded);
    }

    public void Pause()
    {
        gameSceneView.Stop();
        SetState(GameState.Paused);
    }

    public void Start()
    {
        gameSceneView.Start();
        SetState(GameState.Started);
    }

    public void Stop()
    {
        gameSceneView.Stop();
        SetState(GameState.Loaded);
    }

    private void SetState(GameState state)
    {
        State = state;
        StateChanged?.Invoke(this, new GameStateChangedEventArgs(state));
    }
}
