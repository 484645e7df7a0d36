/*
 * Logging contract: error reports with optional dictionary or string info, plus debug console
 * output.
 */
using System;
using System.Collections.Generic;

namespace EvriLia.Shared.Services.Interfaces;

public interface ILogService
{
	void ReportError(Exception ex, Dictionary<string, object> info);

	void ReportError(Exception ex, string info);

	void ReportError(Exception ex);

	void ConsoleWriteLineDebug(Exception ex);

	void ConsoleWriteLineDebug(string stringInfo);
}
