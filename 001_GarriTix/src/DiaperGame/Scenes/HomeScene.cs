using GarriTix.DiaperGame.Engine;

namespace GarriTix.DiaperGame.Scenes;

/// <summary>
/// The empty scene behind the title and the diaper selection.
/// </summary>
public class HomeScene : GameScene
{
}
