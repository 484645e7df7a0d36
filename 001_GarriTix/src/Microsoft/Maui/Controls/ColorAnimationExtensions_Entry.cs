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
static class ColorAnimationExtensions_Entry
{
	/// <summary>
	/// Creates a color animation that will transition any teTextColorible <see cref="TextColor"/> from its current state to a target color.
	/// </summary>
	/// <param name="element">Any element that implements ITextStyle (<see cref="Button"/>, <see cref="DatePicker"/>, <see cref="Editor"/>, <see cref="Entry"/>, <see cref="InputView"/>, <see cref="Label"/>, <see cref="Picker"/>, <see cref="RadioButton"/>, <see cref="SearchBar"/>, <see cref="Span"/> or <see cref="TimePicker"/>) </param>
	/// <param name="color">The target color.</param>
	/// <param name="rate">The rate to use. The default value is 16 which means 16 steps per seconds are performed in the animation.</param>
	/// <param name="length">The duration of the animation in milliseconds. The default value is 250.</param>
	/// <param name="easing">The easing function to use to control the speed at which the animation is done at. The default method is the <see cref="Easing.Linear"/> method.</param>
	/// <param name="token">A <see cref="CancellationToken"/> that can be used to cancel an ongoing animation.</param>
	/// <returns>
	/// <para>A <see cref="Task{Boolean}"/> that resolves to <see cref="Boolean"/> that is true if the animation ran to completion without being cancelled. It will be the false if the animation was cancelled before completion because another animation was committed, <see cref="IAnimatable.AbortAnimation" /> was called or the <see cref="CancellationToken"/> was cancelled.</para>
	/// </returns>
	public static Task<bool> TextColorTo(this Entry element, Color color, uint rate = 16, uint length = 250, Easing? easing = null, CancellationToken token = default)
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
			Trace.WriteLine($"{exception.GetType().Name} thrown in {typeof(ColorAnimationExtensions_Entry).FullName}: {exception.Message}");
			animationCompletionSource.SetResult(false);
		}

		return animationCompletionSource.Task.WaitAsync(token);
	}

	internal static Animation NewTextColorTo_AnimationRed(this Entry element, float targetRed) => new(
			callback: v => element.TextColor = element.TextColor.WithRed(v),
			start: element.TextColor.Red,
			end: targetRed);

	internal static Animation NewTextColorTo_AnimationGreen(this Entry element, float targetGreen) => new(
			callback: v => element.TextColor = element.TextColor.WithGreen(v),
			start: element.TextColor.Green,
			end: targetGreen);

	internal static Animation NewTextColorTo_AnimationBlue(this Entry element, float targetBlue) => new(
			callback: v => element.TextColor = element.TextColor.WithBlue(v),
			start: element.TextColor.Blue,
			end: targetBlue);

	internal static Animation NewTextColorTo_AnimationAlpha(this Entry element, float targetAlpha) => new(
			callback: v => element.TextColor = element.TextColor.WithAlpha((float)v),
			start: element.TextColor.Alpha,
			end: targetAlpha);
}
