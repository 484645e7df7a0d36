/*
 * Tests the EvriLia.Maui building blocks outside a running app: the photo cropping view model, the
 * dialog service, the offline alert helper and the date picker control. Every class joins the Maui
 * collection and calls Ui.Install in its constructor, so each test starts with inline dispatching,
 * internet access and no application window. The services the code under test needs are Fake
 * proxies, and assertions count their recorded calls. Work finished off the calling thread is
 * awaited by polling with Ui.Until.
 */
using System.Reflection;
using CommunityToolkit.Mvvm.Messaging;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Messages;
using EvriLia.Maui.Models;
using EvriLia.Maui.Services;
using EvriLia.Maui.ViewModels;
using EvriLia.Shared.Services.Interfaces;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using SkiaSharp;
using Xunit;

namespace GarriTix.Tests.Maui;

[Collection("Maui")]
public class PhotoCroppingTests
{
    /// <summary>
    /// Dialog and media calls are recorded so tests can count error dialogs and temporary-picture
    /// deletions.
    /// </summary>
    readonly (IDialogService It, List<string> Calls) dialogs = Fake<IDialogService>.Make();
    readonly (IMediaHelperService It, List<string> Calls) media = Fake<IMediaHelperService>.Make();
    readonly PhotoCroppingViewModel vm;

    // Opened as the app's pages open it, for a 40x40 picture: 3:2 landscape at least 30x20, or square.
    public PhotoCroppingTests()
    {
        Ui.Install();
        vm = new(media.It, dialogs.It, null, null, Fake<ILogService>.Make().It, Fake<IPlatformFunctions>.Make().It);
        // The save reports its result by a message under this token; the random suffix keeps each
        // test instance's messages to its own recipient.
        vm.ApplyQueryAttributes(new Dictionary<string, object> { ["PhotoCropModel"] = new PhotoCropModel
        {
            Media = new FileResult("picture.jpg"), CompletionMessageToken = "T" + Guid.NewGuid(), AspectRatio = 1.5f,
            MinWithSaveEnable = 30, MinHeightSaveEnable = 20, MaxHeightOrWith = 15,
            AspectSquare = new AspectModel { MinWithSaveEnable = 25, MinHeightSaveEnable = 25, RecWithSaveEnable = 400, RecHeightSaveEnable = 400 },
        } });
        vm.PickedBitmap = new SKBitmap(40, 40); // the load fails (FileResult opens no file on plain net10.0) and is logged
    }

    [Theory]
    [InlineData(30, 20, true)]
    [InlineData(29.5f, 20, true)]
    [InlineData(29.4f, 20, false)]
    [InlineData(40, 19, false)]
    public void SaveNeedsBothCropSidesAtTheMinimum(float width, float height, bool valid)
    {
        // Both sides are compared with the 30x20 minimum. A width of 29.5 still passes while 29.4
        // does not, and a height below 20 fails whatever the width.
        vm.CropRect = SKRect.Create(0, 0, width, height);
        Assert.Equal(valid, vm.IsValid);
    }

    [Theory]
    [InlineData(ImageFormatType.Square, 1f, "25x25", "400x400", true)]
    [InlineData(ImageFormatType.Portrait, 1.5f, "30x20", "0x0", false)] // no portrait limits: the previous stay
    public void ChoosingAFormatTakesItsAspectAndLimits(ImageFormatType format, float ratio, string min, string rec, bool valid)
    {
        // A 25x25 crop meets the square minimum but not the 30x20 landscape one, so IsValid shows
        // which limits apply after the switch.
        vm.CropRect = SKRect.Create(0, 0, 25, 25);
        vm.RectSelected = SKRect.Create(5, 5, 25, 25);
        vm.ImageFormatCommand.Execute(format);
        Assert.Equal((format, ratio, min, rec, valid), (vm.ImageFormatType, vm.AspectRatio, vm.MinImageInfo, vm.RecImageInfo, vm.IsValid));
        // Changing format also clears any selection rectangle.
        Assert.True(vm.RectSelected.IsEmpty);
    }

    [Theory]
    [InlineData("90", 1, 0)]
    [InlineData("-90", 0, 3)]
    [InlineData(null, 0, 3)]
    public void RotatingTurnsThePicture(string direction, int x, int y)
    {
        // A 4x2 white picture with one red corner pixel shows where that corner ends up.
        var picture = new SKBitmap(4, 2);
        picture.Erase(SKColors.White);
        picture.SetPixel(0, 0, SKColors.Red);
        vm.PickedBitmap = picture;
        // A turn of 90 puts the top-left pixel at (1,0) of the 2x4 result; -90 and null both turn
        // the other way, to (0,3).
        vm.RotatePhotoCommand.Execute(direction);
        Ui.Until(() => vm.ImageChanged && !vm.SpinnerOn);
        Assert.Equal((2, 4), (vm.PickedBitmap.Width, vm.PickedBitmap.Height));
        Assert.Equal(SKColors.Red, vm.PickedBitmap.GetPixel(x, y));
    }

    [Theory]
    [InlineData(true, true, 15, 7, false)]   // the place and the cropped 20x10, scaled to the maximum
    [InlineData(true, false, 40, 40, false)] // the place and the whole picture
    [InlineData(false, false, 15, 7, true)]  // only the cropped area; the temporary pictures go
    public void SaveSendsTheCropToTheCallingPage(bool coordinates, bool croppedBytes, int width, int height, bool tempDeleted)
    {
        vm.ReturnCoordinates = coordinates;
        vm.ReturnByteCropedArea = croppedBytes;
        // The 20x10 crop is larger than MaxHeightOrWith 15, so it is scaled by 15/20: 10 x 0.75 =
        // 7.5, and the saved image is 15x7.
        vm.CropRect = new SKRect(10, 5, 30, 15);
        PhotoCropResult result = null;
        // Registering under the view model's token receives the result the save sends to the
        // calling page.
        WeakReferenceMessenger.Default.Register<TmPhotoCropResultMessage, string>(this, vm.CompleteMessageToken, (_, m) => result = m.Value);
        vm.SaveCommand.Execute(null);
        // Waits both for the result and for the expected media calls; a single call is the
        // deletion of the temporary pictures.
        Ui.Until(() => result != null && media.Calls.Count == (tempDeleted ? 1 : 0));
        var image = SKBitmap.Decode(result.ByteArray);
        Assert.Equal((width, height), (image.Width, image.Height));
        // The crop edges are returned only when asked for; otherwise all four are zero.
        Assert.Equal(coordinates ? (10, 5, 30, 15) : (0, 0, 0, 0), ((int)result.Left, (int)result.Top, (int)result.Right, (int)result.Bottom));
    }

    [Fact]
    public void SaveWithoutAPictureShowsTheError()
    {
        // With no picture the save shows an error dialog through the fake, with Error and OK as
        // its last arguments.
        vm.PickedBitmap = null;
        vm.CropRect = SKRect.Create(0, 0, 30, 20);
        vm.SaveCommand.Execute(null);
        Ui.Until(() => dialogs.Calls.Count == 1);
        Assert.EndsWith(",Error,OK)", dialogs.Calls[0]);
    }
}

[Collection("Maui")]
public class DialogServiceTests
{
    readonly DialogService dialogs = new();

    public DialogServiceTests() => Ui.Install();

    [Theory]
    [InlineData("Yes", true)]
    [InlineData("No", false)]
    public async Task AlertAndConfirmTellWhetherTheUserAccepted(string pressed, bool accepted)
    {
        // The fake user presses the given button on every dialog this test raises.
        Ui.ShowPage(pressed);
        // Alert and confirm both return true only for the accept button.
        Assert.Equal(accepted, await dialogs.ShowAlertAsync("Delete?", "Photo", "Yes", "No"));
        Assert.Equal(accepted, await dialogs.ConfirmAsync("Delete?", "Photo", "Yes", "No"));
        // The second argument becomes the dialog title; the first, the message, is not part of the
        // recorded line.
        Assert.Equal("Photo|Yes|No", Ui.Shown[0]);
    }

    [Theory]
    [InlineData("Camera", "Camera")]
    [InlineData(null, "")] // dismissed
    public async Task ActionSheetOffersOnlyLabelledChoices(string pressed, string answer)
    {
        Ui.ShowPage(pressed);
        // The null title and null destruction appear as empty parts and the empty-label button is
        // dropped, which gives the recorded line. A dismissal returns an empty string, not null.
        Assert.Equal(answer, await dialogs.ShowActionSheetAsync(null, "Cancel", null, "Camera", "", "Library"));
        Assert.Equal("|Camera|Library||Cancel", Ui.Shown[0]);
    }

    [Theory]
    [InlineData("Anna", "Anna")]
    [InlineData("Cancel", "")]
    public async Task PromptGivesTheTextOrEmptyOnCancel(string pressed, string answer)
    {
        Ui.ShowPage(pressed);
        // Pressing the cancel text gives empty text, not null.
        Assert.Equal(answer, await dialogs.ShowPromptAsync("Name?", "Child", "OK", "Cancel"));
    }

    [Fact]
    public async Task WithoutAWindowNothingIsShownAndTheAnswerIsNo()
    {
        // This test never calls ShowPage, so no window exists and every dialog falls back to its
        // negative answer.
        Assert.False(await dialogs.ShowAlertAsync("Delete?", "Photo", "Yes", "No"));
        Assert.Equal("", await dialogs.ShowActionSheetAsync("Photo", "Cancel", null, "Camera"));
        Assert.Equal("", await dialogs.ShowPromptAsync("Name?", "Child", "OK", "Cancel"));
    }
}

[Collection("Maui")]
public class InternetConnectionTests
{
    readonly (IDialogService It, List<string> Calls) dialogs = Fake<IDialogService>.Make();

    public InternetConnectionTests()
    {
        Ui.Install();
        // Resets the helper's static alert timestamp, so an alert from an earlier test cannot hold
        // back this one's.
        typeof(InternetConnectionHelper).GetField("lastMessage", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, DateTime.MinValue);
    }

    [Theory]
    [InlineData(NetworkAccess.Internet, true, 0)]
    [InlineData(NetworkAccess.None, true, 1)]    // once, though asked three times in five seconds
    [InlineData(NetworkAccess.Local, false, 0)]
    public void OfflineAlertAtMostOnceInFiveSeconds(NetworkAccess access, bool showError, int alerts)
    {
        Ui.Current.NetworkAccess = access;
        var helper = new InternetConnectionHelper();
        for (var i = 0; i < 3; i++)
            Assert.Equal(access == NetworkAccess.Internet, helper.InternetAccess(dialogs.It, showError));
        Assert.Equal(alerts, dialogs.Calls.Count(c => c.StartsWith("ShowAlertAsync(Unable to reach")));
    }
}

[Collection("Maui")]
public class TmDatePickerTests
{
    public TmDatePickerTests() => Ui.Install();

    [Theory]
    [InlineData("2024-05-01", "2024-05-01")]
    [InlineData("2019-01-01", "2020-01-01")] // before the minimum
    [InlineData("2025-01-01", "2024-12-31")] // after the maximum; MinValue does not lift it
    public void PickingADateSetsItWithinTheLimitsThenRunsTheCommand(string picked, string date)
    {
        var picker = new TmDatePicker { MinimumDate = new(2020, 1, 1), MaximumDate = new(2024, 12, 31) };
        picker.MaximumDate = DateTime.MinValue;
        // The inner DatePicker inside the control is driven directly, as a user's pick would drive
        // it.
        var inner = picker.FindByName<DatePicker>("DatePicker");
        // A first date inside the range is set before the command is attached, so only the pick
        // below reaches the command.
        inner.Date = new DateTime(2022, 6, 1);
        DateTime? seen = null;
        picker.DateChangeCommand = new Command(() => seen = picker.Date);
        // The picked date is held within the limits, and the command reads the limited value
        // through the control's Date.
        inner.Date = DateTime.Parse(picked);
        Assert.Equal(DateTime.Parse(date), seen);
    }
}
