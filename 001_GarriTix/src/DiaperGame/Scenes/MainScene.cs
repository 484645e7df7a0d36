using GarriTix.DiaperGame.Engine;
using GarriTix.DiaperGame.GameObjects;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Graphics;

namespace GarriTix.DiaperGame.Scenes;

/// <summary>
/// The round: the player's diaper at the bottom and a poop dropped from the top every interval.
/// </summary>
public class MainScene : GameScene
{
    public const double PoopInterval = 1200;

    private readonly IServiceProvider services;
    private readonly Random random = new();
    private double sinceLastPoop = PoopInterval;

    public MainScene(Diaper diaper, IServiceProvider services)
    {
        this.services = services;
        diaper.Image = GamePage.diaperImage;
        Add(diaper);
    }

    public override void Update(double millisecondsSinceLastUpdate)
    {
        // Nothing plays until the view has a size.
        if (Dimensions.Width <= 0 || Dimensions.Height <= 0)
        {
            return;
        }

        sinceLastPoop += millisecondsSinceLastUpdate;
        if (sinceLastPoop >= PoopInterval)
        {
            sinceLastPoop = 0;
            var poop = services.GetRequiredService<Poop>();
            var x = (float)random.NextDouble() * (Dimensions.Width - Poop.Size);
            poop.Bounds = new RectF(x, -Poop.Size, Poop.Size, Poop.Size);
            Add(poop);
        }

        base.Update(millisecondsSinceLastUpdate);
    }
}
