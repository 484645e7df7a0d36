using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;

namespace GarriTix.DiaperGame.Engine;

/// <summary>
/// Draws the loaded scene and runs the game loop: a dispatcher timer that updates the scene with
/// the elapsed time and redraws it.
/// </summary>
public class GameSceneView : GraphicsView
{
    private IDispatcherTimer timer;
    private DateTime lastTick;

    public GameScene Scene { get; private set; }

    public void LoadScene(GameScene scene)
    {
        Scene = scene;
        Drawable = scene;
        Invalidate();
    }

    public void Start()
    {
        if (timer == null)
        {
            timer = Dispatcher.CreateTimer();
            timer.Interval = TimeSpan.FromMilliseconds(16);
            timer.Tick += OnTick;
        }

        lastTick = DateTime.UtcNow;
        timer.Start();
    }

    public void Stop()
    {
        timer?.Stop();
    }

    private void OnTick(object sender, EventArgs e)
    {
        var now = DateTime.UtcNow;
        Scene.Dimensions = new RectF(0, 0, (float)Width, (float)Height);
        Scene.Update((now - lastTick).TotalMilliseconds);
        lastTick = now;
        Invalidate();
    }
}
