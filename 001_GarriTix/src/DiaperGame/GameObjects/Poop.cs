using GarriTix.DiaperGame.Audio;
using GarriTix.DiaperGame.Engine;
using Microsoft.Maui.Graphics;

namespace GarriTix.DiaperGame.GameObjects;

/// <summary>
/// Falls from the top; caught by the diaper it scores a point, past the bottom it ends the game.
/// </summary>
public class Poop(IGameSceneManager gameSceneManager, AudioService audioService) : GameObject
{
    public const float Size = 40;
    public const float Speed = 0.3f;

    public override void Update(double millisecondsSinceLastUpdate)
    {
        Bounds = Bounds.Offset(0, (float)(Speed * millisecondsSinceLastUpdate));

        if (gameSceneManager.FindCollision(this) is Diaper)
        {
            CurrentScene.Remove(this);
            GamePage.HighScore++;
            _ = audioService.Play(AudioItem.PoopEffect);
        }
        else if (Bounds.Top > CurrentScene.Dimensions.Height)
        {
            CurrentScene.Remove(this);
            gameSceneManager.GameOver();
        }
    }

    public override void Render(ICanvas canvas, RectF dimensions)
    {
        canvas.FillColor = Colors.SaddleBrown;
        canvas.FillEllipse(Bounds);
    }
}
