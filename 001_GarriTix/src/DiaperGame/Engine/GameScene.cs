/*
 * Keeps a scene's objects in insertion order and updates and renders them in that order. Draw is
 * the drawing callback the view reaches through its Drawable, and it hands the canvas to Render.
 */
using Microsoft.Maui.Graphics;

namespace GarriTix.DiaperGame.Engine;

/// <summary>
/// A set of game objects that update and render together; Dimensions is the area they play in.
/// </summary>
public abstract class GameScene : IGameScene
{
    private readonly List<GameObject> gameObjects = new();

    public RectF Dimensions { get; set; }

    public void Add(GameObject gameObject)
    {
        // CurrentScene lets the object read the scene's Dimensions and remove itself, as Poop
        // does.
        gameObject.CurrentScene = this;
        gameObjects.Add(gameObject);
    }

    public void Remove(GameObject gameObject)
    {
        gameObjects.Remove(gameObject);
    }

    public IGameObject FindCollision(GameObject gameObject)
    {
        // Returns the first other object in insertion order whose collision flag is on and whose
        // bounds overlap, or null if there is none. The caller's own flag is not checked, so a
        // poop, whose flag is off, still finds the diaper.
        return gameObjects.FirstOrDefault(o => o != gameObject && o.IsCollisionDetectionEnabled && o.Bounds.IntersectsWith(gameObject.Bounds));
    }

    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        Render(canvas, dirtyRect);
    }

    public virtual void Render(ICanvas canvas, RectF dimensions)
    {
        foreach (var gameObject in gameObjects.ToList())
        {
            gameObject.Render(canvas, dimensions);
            if (GamePage.ShowBounds)
            {
                canvas.StrokeColor = Colors.Red;
                canvas.DrawRectangle(gameObject.Bounds);
            }
        }
    }

    public virtual void Update(double millisecondsSinceLastUpdate)
    {
        // Loops over a copy, so an object can add or remove objects during its Update, as Poop
        // does, without breaking the loop.
        foreach (var gameObject in gameObjects.ToList())
        {
            gameObject.Update(millisecondsSinceLastUpdate);
        }
    }
}
