/*
 * Extension for the MAUI app builder that registers GameSceneManager as one shared
 * IGameSceneManager instance and returns the builder so further setup calls can chain.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace GarriTix.DiaperGame;

public static class MauiAppBuilderExtensions
{
    public static MauiAppBuilder UseOrbitEngine(this MauiAppBuilder mauiAppBuilder)
    {
        mauiAppBuilder.Services.AddSingleton<IGameSceneManager, GameSceneManager>();

        return mauiAppBuilder;
    }
}
