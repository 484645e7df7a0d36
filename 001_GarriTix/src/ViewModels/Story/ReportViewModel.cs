/*
 * Lets the user report either a story comment or a story post, using one of five fixed localized
 * reasons. The navigation query decides the target: a StoryComments entry switches to comment
 * mode, otherwise a StoryItem entry sets the post. Tapping a reason marks it as the only selected
 * one and enables reporting. The report command sends the chosen reason text with an empty third
 * argument, and on success navigates back and shows a toast.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Graphics.Text;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Input;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Story
{
    public class ReportViewModel : BaseViewModel
    {
        private readonly IClubAppStory _clubAppStory;

        public ReportViewModel(IClubAppStory clubAppStory, IDialogService dialogService, IAnalyticsService analyticsService,
            IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions) : base(dialogService,
            analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            _clubAppStory = clubAppStory;
            ShowNavbarBackButton = true;
        }
        /// <summary>
        /// Set only when the query holds StoryComments; it picks the ReportComment call and the
        /// comment titles.
        /// </summary>
        bool _isItReportOnComment;
        /// <summary>
        /// Both targets start as empty objects, so the report paths have an instance even when the
        /// query supplied only the other kind.
        /// </summary>
        StoryItem _storyItem = new StoryItem();
        StoryComments _storyComments = new StoryComments();

        /// <summary>
        /// Runs only for a non-empty query. It rebuilds the reason list with Ids 1 to 5, all
        /// unselected, and presets Report to the first reason; ReportEnabled is not set here.
        /// </summary>
        public override void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (query.Count > 0)
            {
                ReportList = new ObservableCollection<ReportModel>()
                {
                     new ReportModel() { Id = 1, Reason = AppResources.Unappropriate_language_content, IsSelected = false },
                     new ReportModel() { Id = 2, Reason = AppResources.Unappropriate_image_video_content, IsSelected = false },
                     new ReportModel() { Id = 3, Reason = AppResources.Offensive_or_harmful, IsSelected = false },
                     new ReportModel() { Id = 4, Reason = AppResources.Suspected_spam, IsSelected = false },
                     new ReportModel() { Id = 5, Reason = AppResources.Other_reasons, IsSelected = false }
                };
                Report = ReportList[0].Reason;
                // StoryComments takes precedence when both keys are present.
                if (query.Any(x => x.Key == "StoryComments"))
                {
                    _isItReportOnComment = true;
                    _storyComments = (StoryComments)query["StoryComments"];
                }
                else if (query.Any(x => x.Key == "StoryItem"))
                {
                    _storyItem = (StoryItem)query["StoryItem"];
                }
                PageTitle = _isItReportOnComment ? AppResources.Report_Comment : AppResources.Report_Post;
                TitleText = _isItReportOnComment ? AppResources.Reason_For_Reporting : AppResources.Report_Post_Reason;
                ShowAll = true;
                base.ApplyQueryAttributes(query);
            }
        }
        public ICommand ReportCommand => new Command(async () => { await InitReportCommand(); });
        public ICommand ListItemSelectCommand => new Command(async (e) => { await InitListItemSelectCommand(e); });

        /// <summary>
        /// Ignores null parameters and taps made while loading. Selection is matched by Id, so
        /// exactly one list item ends up selected: tapping Id 3 sets item 3 to true and items 1, 2,
        /// 4 and 5 to false.
        /// </summary>
        private async Task InitListItemSelectCommand(object e)
        {
            if (e == null)
            {
                return;
            }

            if (IsLoading)
            {
                return;
            }
            if (e is ReportModel selectedItem)
            {
                foreach (var reportItem in ReportList)
                {
                    reportItem.IsSelected = reportItem.Id == selectedItem.Id;
                }
                ReportEnabled = true;
                Report = selectedItem.Reason;
            }
            await Task.FromResult(true);
        }

        private string _report = "";
        public string Report
        {
            get { return _report; }
            set => SetProperty(ref _report, value);
        }

        private string _pageTitle = "";
        public string PageTitle
        {
            get { return _pageTitle; }
            set => SetProperty(ref _pageTitle, value);
        }

        private string _titleText = "";
        public string TitleText
        {
            get { return _titleText; }
            set => SetProperty(ref _titleText, value);
        }

        private bool _reportEnabled;
        public bool ReportEnabled
        {
            get { return _reportEnabled; }
            set => SetProperty(ref _reportEnabled, value);
        }


        private bool _showAll;
        public bool ShowAll
        {
            get { return _showAll; }
            set => SetProperty(ref _showAll, value);
        }

        private ObservableCollection<ReportModel> _reportList = new ObservableCollection<ReportModel>();
        public ObservableCollection<ReportModel> ReportList
        {
            get { return _reportList; }
            set => SetProperty(ref _reportList, value);
        }

        private async Task InitReportCommand()
        {
            // Returns without calling the service when Report is empty or only whitespace.
            if (string.IsNullOrEmpty(Report) || string.IsNullOrWhiteSpace(Report))
            {
                return;
            }

            // The progress dialog is disposed when the method ends, including after an exception;
            // exceptions are logged and not rethrown.
            using var dlg = DialogService.GetProgress("");
            try
            {
                if (_isItReportOnComment)
                {
                    var comment = _storyComments;
                    // Comments are reported through their StoryId, with an empty third argument.
                    Result<bool> apiResult = await _clubAppStory.ReportComment(comment.StoryId, Report, "");
                    await ShowApiResponse(apiResult, message: AppResources.Report_Comment_Desc, title: AppResources.Comment_Reported);
                }
                else
                {
                    Result<bool> apiResult = await _clubAppStory.ReportPost(_storyItem.StoryId, Report, "");
                    await ShowApiResponse(apiResult, message: AppResources.Report_Post_Desc, title: AppResources.Post_Reported);
                }
            }
            catch (Exception e)
            {
                LogService.ConsoleWriteLineDebug(e);
            }

            await Task.FromResult(true);
        }

        /// <summary>
        /// On success it navigates back first, waits one second and then shows the toast. On
        /// failure the alert shows the service's error message under the Comment_Reported title,
        /// for comments and posts alike.
        /// </summary>
        private async Task ShowApiResponse(Result<bool> result, string message, string title)
        {
            if (result.WasSuccessful)
            {
                await GoBack();
                await Task.Delay(1000);
                DialogService.ShowToast(message);
            }
            else
            {
                await DialogService.ShowAlertAsync(result.ErrorMessage, AppResources.Comment_Reported, AppResources.Ok);
            }
        }
    }
}
