#if ANDROID
using Android.App;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
#endif
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls;
using Exception = System.Exception;
using ScrollView = Microsoft.Maui.Controls.ScrollView;
#if ANDROID
using View = Android.Views.View;
using Rect = Android.Graphics.Rect;
#endif

namespace EvriLia.Maui.Controls;

/// <summary>
/// Adds a bottom margin equal to the on-screen keyboard's height so the content stays above the
/// keyboard.
/// </summary>
public class KeyboardAlignedScrollView : ScrollView
{
#if ANDROID
    private Activity mActivity;
    private View mChildOfContent;
    private int usableHeightPrevious;
    private FrameLayout.LayoutParams frameLayoutParams;
#endif
    public static BindableProperty AlignedScrollViewProperty = BindableProperty.Create(nameof(AlignedScrollView), typeof(bool), typeof(KeyboardAlignedScrollView), default(bool), BindingMode.TwoWay);

    /// <summary>
    /// Must be created while an activity is current and its content frame has a child, or the
    /// lookups below throw.
    /// </summary>
    public KeyboardAlignedScrollView()
    {
#if ANDROID
        mActivity = Platform.CurrentActivity;
        var content = (FrameLayout)Platform.CurrentActivity.FindViewById(Android.Resource.Id.Content);
        mChildOfContent = content.GetChildAt(0);
        // Every layout pass of the window content triggers a recheck, until the view is torn down.
        mChildOfContent.ViewTreeObserver.GlobalLayout += OnGlobalLayout;
        frameLayoutParams = (FrameLayout.LayoutParams)mChildOfContent.LayoutParameters;
#endif
    }

#if ANDROID
    private void OnGlobalLayout(object? sender, EventArgs e) => PossiblyResizeChildOfContent();

    /// <summary>
    /// The content root outlives this view, so its layout handler is dropped when the view loses
    /// its handler, and added again when it gets one.
    /// </summary>
    protected override void OnHandlerChanging(HandlerChangingEventArgs args)
    {
        base.OnHandlerChanging(args);
        mChildOfContent.ViewTreeObserver.GlobalLayout -= OnGlobalLayout;
        if (args.NewHandler != null)
        {
            mChildOfContent.ViewTreeObserver.GlobalLayout += OnGlobalLayout;
        }
    }
#endif

    /// <summary>
    /// Reading or writing false clears the top and bottom margins; the left and right margins are
    /// kept.
    /// </summary>
    public bool AlignedScrollView
    {
        get
        {
            if ((bool)GetValue(AlignedScrollViewProperty) == false)
            {
                Margin = new Thickness(Margin.Left, 0, Margin.Right, 0);
            }
            return (bool)GetValue(AlignedScrollViewProperty);
        }
        set
        {
            SetValue(AlignedScrollViewProperty, value);
            if (value == false)
            {
                Margin = new Thickness(Margin.Left, 0, Margin.Right, 0);
            }
        }
    }

#if ANDROID
    /// <summary>
    /// usableHeightPrevious starts at 0, so the first layout pass always applies a margin. Later
    /// passes with an unchanged visible height do nothing.
    /// </summary>
    private void PossiblyResizeChildOfContent()
    {
        try
        {
            if (mActivity == null || mChildOfContent == null || frameLayoutParams == null)
            {
                return;
            }

            int heightRemovedByVirtualKeys = 0;
            if (IsHaveSoftKey(mActivity))
            {
                heightRemovedByVirtualKeys = GetBottomSoftKeysHeight(mActivity);
            }

            int usableHeightNow = ComputeUsableHeight();
            if (usableHeightNow != usableHeightPrevious)
            {
                int usableHeightSansKeyboard = mChildOfContent.RootView.Height;
                int heightDifference = usableHeightSansKeyboard - usableHeightNow;

                // With AlignedScrollView off no keyboard margin is added. Otherwise a drop of more
                // than a quarter of the root height counts as the keyboard. With a root of 2000 px,
                // 1100 px visible, 120 px of soft keys and a density of 2.625, the bottom margin is
                // (900 - 120) / 2.625 ≈ 297 units.
                if (AlignedScrollView && heightDifference > (usableHeightSansKeyboard / 4))
                {
                    // keyboard probably just became visible
                    Margin = new Thickness(Margin.Left, Margin.Top, Margin.Right, (heightDifference - heightRemovedByVirtualKeys) / DeviceDisplay.MainDisplayInfo.Density);
                }
                else
                {
                    // Top and bottom margins are both cleared here, not only the bottom.
                    Margin = new Thickness(Margin.Left, 0, Margin.Right, 0);
                }
                mChildOfContent.RequestLayout();
                // Stored after the margin is applied, so the same height is not handled twice.
                usableHeightPrevious = usableHeightNow;
            }
        }
        catch (Exception ex)
        {
            //Guard because the presence of Bottom SoftKeys can case the Device.DisplayMetrics to fail.
        }
    }

    /// <summary>
    /// Any gap between the real and the app display size counts, in either dimension, including a
    /// side bar in landscape. Returns false for a null activity or when the metrics cannot be read.
    /// </summary>
    public static bool IsHaveSoftKey(Activity activity)
    {
        try
        {
            if (activity == null)
            {
                return false;
            }

            var display = activity.WindowManager.DefaultDisplay;

            var realMetrics = new DisplayMetrics();
            display.GetRealMetrics(realMetrics);
            var realHeight = realMetrics.HeightPixels;
            var realWidth = realMetrics.WidthPixels;

            var displayMetrics = new DisplayMetrics();
            display.GetMetrics(displayMetrics);
            var displayHeight = displayMetrics.HeightPixels;
            var displayWidth = displayMetrics.WidthPixels;

            return (realWidth - displayWidth) > 0 || (realHeight - displayHeight) > 0;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    /// <summary>
    /// Counts only the height gap; a bar beside the content gives 0. For example, 2400 real minus
    /// 2274 app pixels gives 126.
    /// </summary>
    public static int GetBottomSoftKeysHeight(Activity activity)
    {
        try
        {
            if (activity == null)
            {
                return 0;
            }

            var display = activity.WindowManager.DefaultDisplay;

            var realMetrics = new DisplayMetrics();
            display.GetRealMetrics(realMetrics);
            var realHeight = realMetrics.HeightPixels;

            var displayMetrics = new DisplayMetrics();
            display.GetMetrics(displayMetrics);
            var displayHeight = displayMetrics.HeightPixels;

            return realHeight - displayHeight;
        }
        catch (Exception ex)
        {
            return 0;
        }
    }

    /// <summary>
    /// The visible frame excludes the keyboard, so its height shrinks while the keyboard is shown.
    /// Returns 0 if the frame cannot be read.
    /// </summary>
    private int ComputeUsableHeight()
    {
        try
        {
            var r = new Rect();
            mChildOfContent.GetWindowVisibleDisplayFrame(r);
            return (r.Bottom - r.Top);
        }
        catch (Exception ex)
        {
            return 0;
        }
    }
#endif
}
