using GarriTix.DiaperGame.Engine;
using Microsoft.Maui.Graphics;

namespace GarriTix.DiaperGame.GameObjects;

/// <summary>
/// The player's diaper at the bottom of the scene, steered by buttons (left/right) or by dragging.
/// </summary>
public class Diaper(UserInputManager userInputManager) : GameObject
{
    public const float Width = 100;
    public const float Height = 60;
    public const float Speed = 0.5f;

    public string Image { get; set; } = "";

    public override bool IsCollisionDetectionEnabled => true;

    public override void Update(double millisecondsSinceLastUpdate)
    {
        var dimensions = CurrentScene.Dimensions;
        var x = Bounds.Width == 0 ? (dimensions.Width - Width) / 2 : Bounds.X;
        switch (userInputManager.TouchMode)
        {
            case TouchMode.Left:
                x -= (float)(Speed * millisecondsSinceLastUpdate);
                break;
            case TouchMode.Right:
                x += (float)(Speed * millisecondsSinceLastUpdate);
                break;
            case TouchMode.Dragging:
                x = userInputManager.DragPosX - Width / 2;
                break;
        }

        x = Math.Clamp(x, 0, Math.Max(0, dimensions.Width - Width));
        Bounds = new RectF(x, dimensions.Height - Height - 20, Width, Height);
    }

    public override void Render(ICanvas canvas, RectF dimensions)
    {
        // No art here: the pants diaper is drawn blue, the open one white.
        canvas.FillColor = Image == "diaperPants.png" ? Colors.LightBlue : Colors.White;
        canvas.FillRoundedRectangle(Bounds, 12);
        canvas.StrokeColor = Colors.Gray;
        canvas.DrawRoundedRectangle(Bounds, 12);
    }
}
