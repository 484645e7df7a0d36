/*
 * Lists the states of a game's lifecycle, from nothing loaded through running and paused to game
 * over.
 */
namespace GarriTix.DiaperGame;

public enum GameState
{
    Empty,
    Loaded,
    Started,
    Paused,
    GameOver,
}
