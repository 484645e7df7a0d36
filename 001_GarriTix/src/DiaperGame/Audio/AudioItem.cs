/*
 * Sound asset file names for the game; both constants hold the same file name.
 */
namespace GarriTix.DiaperGame.Audio
{
    public static class AudioItem
    {
        public const string PoopEffect = "shortfart.m4a";        
	    public const string PoopEffect2 = "shortfart.m4a";

    }
}
