// Stand-in for NewRelic.MAUI.Plugin (not served here): no crash reporting; a recorded exception prints one line.
namespace NewRelic.MAUI.Plugin;

public class AgentStartConfiguration
{
    public bool crashReportingEnabled { get; set; } = true;
    public bool analyticsEventEnabled { get; set; } = true;
}

public interface INewRelicMethods
{
    void HandleUncaughtException(bool shouldThrowFormattedException = true);
    void Start(string applicationToken, AgentStartConfiguration agentConfig = null);
    bool RecordException(Exception exception, Dictionary<string, object> attributes);
}

public static class CrossNewRelic
{
    public static INewRelicMethods Current { get; } = new NewRelicMethodsImplementation();
}

/// <summary>
/// Nothing is hooked or started here; RecordException ignores its attributes and always returns
/// true.
/// </summary>
public class NewRelicMethodsImplementation : INewRelicMethods
{
    public void HandleUncaughtException(bool shouldThrowFormattedException = true)
    {
    }

    public void Start(string applicationToken, AgentStartConfiguration agentConfig = null)
    {
    }

    public bool RecordException(Exception exception, Dictionary<string, object> attributes)
    {
        Console.WriteLine($"CRASHLOG {exception.GetType().Name}: {exception.Message}");
        return true;
    }
}
