/*
 * Registers the diaper and the poop as transient services, so each resolve gets a fresh object,
 * including every poop that MainScene spawns.
 */
using Microsoft.Extensions.DependencyInjection;

namespace GarriTix.DiaperGame.GameObjects;

public static class GameObjectsExtensions
{
    public static IServiceCollection RegisterGameObjects(this IServiceCollection services)
    {
        services.AddTransient<Diaper>();
        services.AddTransient<Poop>();
        return services;
    }
}
