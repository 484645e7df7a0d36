namespace GarriTix.DiaperGame
{
    /// <summary>
    /// Represents the different modes of user input
    /// </summary>
    public enum UserInputMode
    {
        /// <summary>
        /// TouchOnScreen is the first member and so is the default value of a UserInputMode.
        /// </summary>
        TouchOnScreen,
        Buttons,
        DragOnScreen,
    }
}
