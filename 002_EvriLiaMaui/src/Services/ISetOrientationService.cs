/*
 * Contract offering three calls that restrict or allow landscape and portrait orientation.
 */
namespace EvriLia.Maui.Services;

public interface ISetOrientationService {
    void OnlyLandscape();
    void OnlyPortrait();
    void PortraitAndLandscape();
}
