/*
 * Defines contracts for the game: objects that render, update and expose bounds, a scene and a
 * collision flag; containers that add and remove objects; and a drawable scene that finds a
 * colliding object.
 */
using GarriTix.DiaperGame.Engine;
using Microsoft.Maui.Graphics;

namespace GarriTix.DiaperGame;

public interface IGameObject : IRender, IUpdate
{
    RectF Bounds { get; }
    GameScene CurrentScene { get; set; }
    bool IsCollisionDetectionEnabled { get; }

}

public interface IGameObjectContainer : IRender, IUpdate
{
    void Add(GameObject gameObject);
    void Remove(GameObject gameObject);
}
public interface IGameScene : IDrawable, IGameObjectContainer
{
    IGameObject FindCollision(GameObject gameObject);

}
