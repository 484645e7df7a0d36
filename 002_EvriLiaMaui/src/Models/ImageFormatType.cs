/*
 * Lists image formats starting at 1, with Fullscreen and Image as aliases of FullScreen.
 */
namespace EvriLia.Maui.Models;

public enum ImageFormatType {
    Landscape = 1,
    Square = 2,
    Portrait = 3,
    FullScreen = 4,
    Fullscreen = FullScreen,
    Image = FullScreen,
    ImageAndTitle = 6,
    Title = 7,
    TitleAndText = 8,
    FromLocalFile = 9
}
