/*
 * ILogService that reports nowhere: debug writes do nothing, and only the exception-only
 * ReportError prints to the console.
 */
using EvriLia.Shared.Services.Interfaces;

namespace EvriLia.Shared.Services;
public class TsLogServiceNone : ILogService
{
	public TsLogServiceNone()
	{
	}

	public void ConsoleWriteLineDebug(Exception ex)
	{
	}

	public void ConsoleWriteLineDebug(string stringInfo)
	{
	}

	public void ReportError(Exception ex)
	{
		Console.WriteLine(ex);
	}

	public void ReportError(Exception ex, Dictionary<string, object> info)
	{
		// The formatted text goes to the empty ConsoleWriteLineDebug, so nothing is output and
		// info is unused.
		ConsoleWriteLineDebug("HANDLED ERROR " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
	}

	public void ReportError(Exception ex, string info)
	{
		ConsoleWriteLineDebug("HANDLED ERROR " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
	}
}
