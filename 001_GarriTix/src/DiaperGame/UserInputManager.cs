/*
 * Turns touch, drag and button input into a TouchMode for the game, gated by the current
 * UserInputMode. Each handler returns without any change unless the mode matches, so SetInputMode
 * should be called first. TouchMode and DragPosX keep their values until another accepted call
 * changes them.
 */
namespace GarriTix.DiaperGame
{
    public enum UserInputMode
    {
        Touch,
        Buttons,
        DragOnScreen

    }
    public enum TouchMode
    {
        None,
        Left,
        Right,
        Dragging
    }
    public class UserInputManager
    {
        public UserInputMode Mode { get; set; }
        public TouchMode TouchMode { get; private set; }
        public float DragPosX { get; set; }

        public void SetInputMode(UserInputMode userInputMode)
        {
            Mode = userInputMode;
        }

        public void SetTouchMode(TouchMode touchMode)
        {
            // Only button mode accepts an explicit TouchMode; in touch or drag mode this call
            // leaves TouchMode unchanged.
            if (Mode != UserInputMode.Buttons)
            {
                return;
            }

            TouchMode = touchMode;
        }

        public void HandleTouch(float touchX, double gameViewWidth)
        {
            if (Mode != UserInputMode.Touch)
            {
                return;
            }

            // Touches at or right of half the width count as Right: with width 400 the middle is
            // 200, so touchX 200 maps to Right and 199.9 to Left.
            var middle = gameViewWidth / 2;

            if (touchX >= middle)
            {
                TouchMode = TouchMode.Right;
            }
            else
            {
                TouchMode = TouchMode.Left;
            }
        }

        public void HandleDrag(float dragPosX)
        {
            if (Mode != UserInputMode.DragOnScreen)
            {
                return;
            }

            DragPosX = dragPosX;
            TouchMode = TouchMode.Dragging;
        }

        public void FinishTouch()
        {
            // Button mode is excluded, so a TouchMode set through SetTouchMode stays until
            // SetTouchMode changes it.
            if (Mode != UserInputMode.Touch &&
                Mode != UserInputMode.DragOnScreen)
            {
                return;
            }

            TouchMode = TouchMode.None;
        }
    }
}
