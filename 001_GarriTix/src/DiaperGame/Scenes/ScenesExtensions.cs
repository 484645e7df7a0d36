/*
 * Registers both scenes as transient, so each LoadScene call resolves a new scene with fresh
 * objects and counters.
 */
using Microsoft.Extensions.DependencyInjection;

namespace GarriTix.DiaperGame.Scenes;

public static class ScenesExtensions
{
    public static IServiceCollection RegisterScenes(this IServiceCollection services)
    {
        services.AddTransient<HomeScene>();
        services.AddTransient<MainScene>();
        return services;
    }
}
