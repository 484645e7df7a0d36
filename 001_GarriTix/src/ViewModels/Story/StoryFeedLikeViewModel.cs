/*
 * Shows the people who liked a story post and lets the user make or end a friendship with any of
 * them. The list and a singular or plural page title come from navigation query parameters.
 * Tapping an entry runs FriendCommand. It either offers to remove an existing friend or sends a
 * friend request, then reports the outcome in an alert. A successful removal also navigates back.
 */
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Story
{
	public class StoryFeedLikeViewModel : BaseViewModel
	{
		private readonly IClubAppFriendsAndFollowers _clubAppFriendsAndFollowers;

		private ObservableCollection<StoryLikes> _peopleWhoLikePost = new();
		private bool _showList;
		private string _pageTitle = "";

		public StoryFeedLikeViewModel(
			IClubAppFriendsAndFollowers clubAppFriendsAndFollowers,
			IDialogService dialogService,
			IAnalyticsService analyticsService,
			IInternetConnectionHelper internetConnectionHelper,
			ILogService logService,
			IPlatformFunctions platformFunctions
		)
		: base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
		{
			ShowNavbarBackButton = true;
			_clubAppFriendsAndFollowers = clubAppFriendsAndFollowers;
			PeopleWhoLikePost = new ObservableCollection<StoryLikes>();
		}


		public override void ApplyQueryAttributes(IDictionary<string, object> query)
		{
			if (query.Count > 0)
			{
				// Rows are appended one by one to the collection the constructor created empty.
				if (query["List"] is List<StoryLikes> list)
				{
					foreach (var row in list)
					{
						PeopleWhoLikePost.Add(row);
					}

					OnPropertyChanged("PeopleWhoLikePost");

					// A count of 0 or 1 uses the One_Like format; three rows would format
					// Number_Of_Likes with "3".
					if (PeopleWhoLikePost.Count() <= 1)
					{
						PageTitle = string.Format(Resources.Translations.AppResources.One_Like, PeopleWhoLikePost.Count().ToString());
					}
					else
					{
						PageTitle = string.Format(Resources.Translations.AppResources.Number_Of_Likes, PeopleWhoLikePost.Count().ToString());
					}
				}


				// The base class only sees the query when it has at least one entry.
				base.ApplyQueryAttributes(query);
			}
		}

		/// <summary>
		/// Each read of this property builds a new Command that forwards its parameter to
		/// InitFriendCommand.
		/// </summary>
		public ICommand FriendCommand => new Command(async (e) => 
		{
			await InitFriendCommand(e);
		});

		public ObservableCollection<StoryLikes> PeopleWhoLikePost
		{
			get => _peopleWhoLikePost;
			set => SetProperty(ref _peopleWhoLikePost, value);
		}

		public bool ShowList
		{
			get => _showList;
			set => SetProperty(ref _showList, value);
		}

		public string PageTitle
		{
			get => _pageTitle;
			set => SetProperty(ref _pageTitle, value);
		}

		private async Task InitFriendCommand(object e)
		{
			if (e == null)
			{
				return;
			}


			IsLoading = true;
			// The command parameter is expected to be the tapped StoryLikes row.
			StoryLikes model = (StoryLikes)e;

			Result<bool> result;

			// Without internet access nothing is sent, but IsLoading is still cleared below.
			if (InternetConnectionHelper.InternetAccess(DialogService, true))
			{
				// Only an IsFriend of exactly true offers removal; any other value sends a friend
				// request instead.
				if (model.IsFriend == true)
				{
					var response =
						await DialogService.ShowActionSheetAsync(model.FullName,
							Resources.Translations.AppResources.Cancel,
							Resources.Translations.AppResources.Remove_As_Friend);

					// Picking Cancel, or any other answer, leaves the friendship unchanged.
					if (response.Equals(Resources.Translations.AppResources.Remove_As_Friend))
					{
						// The user id is sent as text, with a missing id becoming "0".
						result = await _clubAppFriendsAndFollowers.RemoveFriend($"{model.GbwUserId.GetValueOrDefault()}");
						await ShowResultAlert(result.WasSuccessful, true,
							Resources.Translations.AppResources.Successfully_Removed, result.ErrorMessage);
					}
				}
				else
				{
					result = await _clubAppFriendsAndFollowers.SendFriendRequest($"{model.GbwUserId.GetValueOrDefault()}");
					await ShowResultAlert(result.WasSuccessful, false,
						Resources.Translations.AppResources.Successfully_Sent_Friend_Req, result.ErrorMessage);
				}
			}

			IsLoading = false;

			await Task.FromResult(true);

		}

		/// <summary>
		/// On success the alert shows the given message and, when removeLast is set, navigates
		/// back; on failure it shows the service's error message and stays on the page.
		/// </summary>
		private async Task ShowResultAlert(bool isSuccess, bool removeLast, string message, string errorMessage)
		{
			if (isSuccess)
			{
				await DialogService.ShowAlertAsync(message, null, Resources.Translations.AppResources.Ok);

				if (removeLast)
				{
					await GoBack();
				}

			}
			else
			{
				await DialogService.ShowAlertAsync(errorMessage, null, Resources.Translations.AppResources.Ok);
			}
		}


	}
}
