/*
 * Sends exceptions to New Relic, tagging each report with the configured environment, while the
 * debug console methods do nothing. The constructor turns on uncaught-exception handling and
 * starts the agent with the key for the current platform. On platforms other than Android and iOS,
 * the agent is never started.
 */
using System;
using System.Collections.Generic;
using NewRelic.MAUI.Plugin;
using EvriLia.Shared.Services.Interfaces;

namespace EvriLia.Maui.Services.LogServices;

public class TmLogServiceNewRelic : ILogService
{
    private readonly LogServiceOptions logServiceOptions;

    public TmLogServiceNewRelic(LogServiceOptions logServiceOptions)
    {
        this.logServiceOptions = logServiceOptions;

        // Uncaught-exception handling is enabled on every platform, before any platform check.
        CrossNewRelic.Current.HandleUncaughtException(true);

        if (Microsoft.Maui.Devices.DeviceInfo.Current.Platform == Microsoft.Maui.Devices.DevicePlatform.Android)
        {
            // On Android, crash reporting is on and analytics events are off; iOS starts with the
            // library's default configuration.
            var configuration = new AgentStartConfiguration
            {
                crashReportingEnabled = true,
                analyticsEventEnabled = false
            };

            CrossNewRelic.Current.Start(logServiceOptions.AndroidKey, configuration);
        }
        else if (Microsoft.Maui.Devices.DeviceInfo.Current.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
        {
            CrossNewRelic.Current.Start(logServiceOptions.IosKey);
        }
    }

    public void ConsoleWriteLineDebug(Exception ex)
    {
    }

    public void ConsoleWriteLineDebug(string stringInfo)
    {
    }

    public void ReportError(Exception ex, Dictionary<string, object> info)
    {
        // An "Environment" value supplied by the caller is kept; otherwise it is added to the
        // caller's own dictionary, which changes it.
        if (!info.ContainsKey("Environment"))
            info.Add("Environment", logServiceOptions.Environment);
        CrossNewRelic.Current.RecordException(ex, info);
    }

    public void ReportError(Exception ex, string info)
    {
        // The text goes under the key "info", next to the environment.
        var dict = new Dictionary<string, object> { ["info"] = info };
        if (!dict.ContainsKey("Environment"))
            dict.Add("Environment", logServiceOptions.Environment);
        CrossNewRelic.Current.RecordException(ex, dict);
    }

    public void ReportError(Exception ex)
    {
        // Only the environment tag accompanies the exception.
        var dict = new Dictionary<string, object> { ["Environment"] = logServiceOptions.Environment };
        CrossNewRelic.Current.RecordException(ex, dict);
    }    
}
