/*
 * Static service locator; Initialize must run first, since GetService on the still-null provider
 * throws.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace EvriLia.Shared.Helpers;

public static class ServiceHelper
{
	static IServiceProvider Services { get; set; } = null!;

	public static void Initialize(IServiceProvider serviceProvider)
	{
		Services = serviceProvider;
	}

	public static T GetService<T>() => Services.GetService<T>();
}
