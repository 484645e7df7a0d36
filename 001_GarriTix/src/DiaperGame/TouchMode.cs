namespace GarriTix.DiaperGame
{
    /// <summary>
    /// Represents the different modes that the screen can be touched
    /// </summary>
    public enum TouchMode
    {
        /// <summary>
        /// None is the first member and so is the default value of a TouchMode.
        /// </summary>
        None,
        Left,
        Right,
        Dragging
    }
}
