// Placeholder shown over the photo book pages while they load.
namespace GarriTix.Controls;

public class PhotobookItemGridLoading : ContentView
{
    public PhotobookItemGridLoading()
    {
        Content = new ActivityIndicator { IsRunning = true };
    }
}
