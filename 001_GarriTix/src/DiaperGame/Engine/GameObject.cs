using Microsoft.Maui.Graphics;

namespace GarriTix.DiaperGame.Engine;

/// <summary>
/// Base of everything in a scene: bounds, the scene it is in, and no-op update and render.
/// </summary>
public abstract class GameObject : IGameObject
{
    public RectF Bounds { get; set; }
    public GameScene CurrentScene { get; set; }
    public virtual bool IsCollisionDetectionEnabled => false;

    public virtual void Render(ICanvas canvas, RectF dimensions)
    {
    }

    public virtual void Update(double millisecondsSinceLastUpdate)
    {
    }
}
