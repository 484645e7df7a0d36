/*
 * Holds an origin, a destination and a speed as points, each fixed at construction; speed is a
 * PointF too, so it has separate X and Y parts.
 */
using Microsoft.Maui.Graphics;

namespace GarriTix.DiaperGame
{
	public class Movement
	{
		private readonly PointF origin;
		private readonly PointF destination;
		private readonly PointF speed;

		public Movement(PointF origin, PointF destination, PointF speed)
		{
			this.origin = origin;
			this.destination = destination;
			this.speed = speed;
		}
	}
}
