/*
 * Event data that carries a GameState value, set once in the constructor and read-only afterward.
 */
using System;

namespace GarriTix.DiaperGame
{
    public class GameStateChangedEventArgs : EventArgs
    {
        public GameState State { get; }
        
        public GameStateChangedEventArgs(GameState state)
        {
            State = state;
        }
    }
    
}
