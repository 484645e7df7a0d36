/*
 * Contract for the game's scene controller. It exposes the current GameState and raises
 * StateChanged when that state changes. It loads scenes into a GameSceneView, either by generic
 * type or by a runtime Type. It also provides a collision lookup for a GameObject, along with
 * Start, Pause, Stop and GameOver control.
 */
using GarriTix.DiaperGame.Engine;

namespace GarriTix.DiaperGame
{


    public interface IGameSceneManager
    {
        GameState State { get; }

        event EventHandler<GameStateChangedEventArgs> StateChanged;

        IGameObject FindCollision(GameObject gameObject);
        void GameOver();
        void LoadScene<TScene>(GameSceneView gameSceneView) where TScene : IGameScene;
        void LoadScene(Type sceneType, GameSceneView gameSceneView);
        void Pause();

        void Start();

        void Stop();
    }
}
