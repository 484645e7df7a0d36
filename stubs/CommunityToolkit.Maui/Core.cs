// Stand-in for CommunityToolkit.Maui.Core (not served here): StatusBarStyle, colour and keyboard extensions, media states.
using System.Runtime.CompilerServices;

namespace CommunityToolkit.Maui.Core
{
    public enum StatusBarStyle { Default, LightContent, DarkContent }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class ColorConversionExtensions
    {
        public static Color WithRed(this Color baseColor, double newR) => Color.FromRgba(newR, baseColor.Green, baseColor.Blue, baseColor.Alpha);
        public static Color WithGreen(this Color baseColor, double newG) => Color.FromRgba(baseColor.Red, newG, baseColor.Blue, baseColor.Alpha);
        public static Color WithBlue(this Color baseColor, double newB) => Color.FromRgba(baseColor.Red, baseColor.Green, newB, baseColor.Alpha);
    }
}

namespace CommunityToolkit.Maui.Core.Platform
{
    // No device keyboard here: which inputs have it showing is kept in memory.
    public static class KeyboardExtensions
    {
        static readonly ConditionalWeakTable<ITextInput, object> showing = new();

        public static bool IsSoftKeyboardShowing(this ITextInput targetView) => showing.TryGetValue(targetView, out _);

        /// <summary>
        /// The token is ignored here and the call always reports success, whereas the toolkit's
        /// version acts on the platform keyboard.
        /// </summary>
        public static Task<bool> ShowKeyboardAsync(this ITextInput targetView, CancellationToken token = default)
        {
            showing.AddOrUpdate(targetView, targetView);
            return Task.FromResult(true);
        }

        public static Task<bool> HideKeyboardAsync(this ITextInput targetView, CancellationToken token = default) => Task.FromResult(showing.Remove(targetView));
    }
}

namespace CommunityToolkit.Maui.Core.Primitives
{
    public enum MediaElementState { None, Opening, Buffering, Playing, Paused, Stopped, Failed }

    public class MediaStateChangedEventArgs(MediaElementState previousState, MediaElementState newState) : EventArgs
    {
        public MediaElementState PreviousState { get; } = previousState;
        public MediaElementState NewState { get; } = newState;
    }
}

namespace CommunityToolkit.Maui.Extensions
{
    // Only imported by the app; nothing in it is called.
    public static class ExtensionsNamespace
    {
    }
}
