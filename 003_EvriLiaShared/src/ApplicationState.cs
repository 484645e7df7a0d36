/*
 * Enumerates six application states; NotSet is zero, the default value.
 */
namespace EvriLia.Shared;

public enum ApplicationState
{
	NotSet = 0,
	Active = 1,
	InActive = 2,
	LeftAppToWebViewSilent = 3,
	Working = 4,
	SignOff = 5,
}
