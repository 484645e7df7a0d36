/*
 * Defines a settings tree with nested API, store, log and status sections, plus environment and
 * app-type enums.
 */
using System;
using System.Collections.Generic;

namespace EvriLia.Shared.Models;
public enum EnvironmentTypeEnum
{
	Production = 1,
	Stage = 2
}
public class BramezoAppSettings
{
	/// <summary>
	/// Defaults to Production; the nested sections below have no initializer and stay null unless
	/// set.
	/// </summary>
	public EnvironmentTypeEnum EnvironmentType { get; set; } = EnvironmentTypeEnum.Production;

	public BackendStatusSettings BackendStatus { get; set; }

	public ApiSettings Api { get; set; }

	public AppStore AppStore { get; set; }

	public LogSettings LogSettings { get; set; }


	public AppType AppType { get; set; }
}
public enum AppType
{
	/// <summary>
	/// Value zero, so an unset AppType reads as UnKnowed.
	/// </summary>
	UnKnowed,
	GarriTix,
	FmColdWeather,
	FmPetCaregiver,
	SSISter,
	SolnoliaClub,
	Brivano,
	ZetaJuga
}
public class ApiSettings
{
	public string BaseUrl { get; set; } = "";

	public int RequestRetryAttemptsSleepTime { get; set; } = 5;

	/// <summary>
	/// Starts empty rather than null, so callers can enumerate it directly.
	/// </summary>
	public Dictionary<string, string> DefaultRequestHeaders { get; set; } = new Dictionary<string, string>();

	public string Environment { get; set; } = "";
}
public class AppStore
{
	public string AppleUrl { get; set; } = "";

	public string GoogleUrl { get; set; } = "";
}
public class LogSettings
{

	public string IosKey { get; set; } = "";

	public string AndroidKey { get; set; } = "";

	public string Environment { get; set; } = "";
}
