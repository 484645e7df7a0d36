/*
 * Contract for camera checks, photo and video capture or picking, image size limits and temporary
 * picture cleanup.
 */
using Microsoft.Maui.Storage;

namespace EvriLia.Shared.Services.Interfaces;
public interface IMediaHelperService
{
	float MaxImageWidthOrHeight(ImageToScaleType imageToScaleType);

	/// <summary>
	/// By default, showAlertOnFailure is true.
	/// </summary>
	Task<bool> CheckCamera(IDialogService dialogService, bool showAlertOnFailure = true);

	void SetDeletePathTempPictures(string path);

	void DeletePathTempPictures();

	Task<FileResult> TakePhoto(IDialogService dialogService);

	Task<FileResult> PickPhoto(IDialogService dialogService);

	Task<FileResult> ShootVideo(IDialogService dialogService);

	Task<FileResult> PickVideoAsync(IDialogService dialogService);
}
