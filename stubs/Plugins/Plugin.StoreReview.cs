// Stand-in for Plugin.StoreReview (not served here): prints what was asked of the store.
namespace Plugin.StoreReview;

public interface IStoreReview
{
    Task RequestReview(bool testMode);
    void OpenStoreReviewPage(string appId);
}

public static class CrossStoreReview
{
    public static bool IsSupported => true;
    public static IStoreReview Current { get; } = new StoreReviewImplementation();
}

public class StoreReviewImplementation : IStoreReview
{
    /// <summary>
    /// Only prints; the real plugin shows the platform's review prompt.
    /// </summary>
    public Task RequestReview(bool testMode)
    {
        Console.WriteLine($"STOREREVIEW request{(testMode ? " (test)" : "")}");
        return Task.CompletedTask;
    }

    public void OpenStoreReviewPage(string appId) => Console.WriteLine($"STOREREVIEW open {appId}");
}
