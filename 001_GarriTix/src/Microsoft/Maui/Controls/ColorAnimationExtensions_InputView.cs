using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Graphics;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace Microsoft.Maui.Controls;

[GeneratedCode("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
[ExcludeFromCodeCoverage]
static class ColorAnimationExtensions_InputView
{
	public static Task<bool> TextColorTo(this InputView element, Color color, uint rate = 16, uint length = 250, Easing? easing = null, CancellationToken token = default)
	{
		token.ThrowIfCancellationRequested();

		ArgumentNullException.ThrowIfNull(element, nameof(element));
		ArgumentNullException.ThrowIfNull(color, nameof(color));

		if (element is not ITextStyle)
		{
			throw new ArgumentException("Element must implement ITextStyle", nameof(element));
		}

		if (element.TextColor is null)
		{
			element.TextColor = Colors.Transparent;
		}

		var animationCompletionSource = new TaskCompletionSource<bool>();

		try
		{
			var animation = new Animation();
			animation.Add(0, 1, element.NewTextColorTo_AnimationRed(color.Red));
			animation.Add(0, 1, element.NewTextColorTo_AnimationGreen(color.Green));
			animation.Add(0, 1, element.NewTextColorTo_AnimationBlue(color.Blue));
			animation.Add(0, 1, element.NewTextColorTo_AnimationAlpha(color.Alpha));
			animation.Commit(element, "TextColorTo", rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
		}
		catch (ArgumentException exception)
		{
			Trace.WriteLine($"{exception.GetType().Name} thrown in {typeof(ColorAnimationExtensions_InputView).FullName}: {exception.Message}");
			animationCompletionSource.SetResult(false);
		}

		return animationCompletionSource.Task.WaitAsync(token);
	}

	internal static Animation NewTextColorTo_AnimationRed(this InputView element, float targetRed) => new(
			callback: v => element.TextColor = element.TextColor.WithRed(v),
			start: element.TextColor.Red,
			end: targetRed);

	internal static Animation NewTextColorTo_AnimationGreen(this InputView element, float targetGreen) => new(
			callback: v => element.TextColor = element.TextColor.WithGreen(v),
			start: element.TextColor.Green,
			end: targetGreen);

	internal static Animation NewTextColorTo_AnimationBlue(this InputView element, float targetBlue) => new(
			callback: v => element.TextColor = element.TextColor.WithBlue(v),
			start: element.TextColor.Blue,
			end: targetBlue);

	internal static Animation NewTextColorTo_AnimationAlpha(this InputView element, float targetAlpha) => new(
			callback: v => element.TextColor = element.TextColor.WithAlpha((float)v),
			start: element.TextColor.Alpha,
			end: targetAlpha);
}
