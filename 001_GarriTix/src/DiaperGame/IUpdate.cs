/*
 * Contract for objects advanced by the milliseconds elapsed since their last update.
 */
namespace GarriTix.DiaperGame
{
    public interface IUpdate
    {
        void Update(double millisecondsSinceLastUpdate);
    }
}
