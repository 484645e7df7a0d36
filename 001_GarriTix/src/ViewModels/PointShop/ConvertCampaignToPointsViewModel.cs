/*
 * Drives a screen where the user either converts campaign codes into points or, in transfer mode,
 * transfers points and campaign codes. ApplyQueryAttributes receives the starting balances and the
 * mode. It then fetches the matching headline and description texts and refreshes every
 * mode-dependent label and button colour. The step commands move AmountPoints by 50 and
 * AmountCampaign by 1, bounded by the balances, and revalidate after each step. ConvertCommand
 * sends the chosen amounts and shows the result, then zeroes the amounts and reloads both balances
 * from the shop service.
 */
using System.ComponentModel;
using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Views.PointShop;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.PointShop;

public class ConvertCampaignToPointsViewModel : BaseViewModel
{
    private readonly IClubAppPointsShop _clubAppPointsShop;

    private readonly IMemberService memberService;

    private int _amountCampaign;
    private int _amountPoints;
    private int _balanceCampaign;
    private int _balancePoints;
    /// <summary>
    /// Set from the navigation query; it decides which texts, service calls and request kinds the
    /// whole view model uses.
    /// </summary>
    private bool _isTransferMode;

    /// <summary>
    /// Starts as an empty instance so InfoText can read Description before the server texts arrive;
    /// it is replaced in ApplyQueryAttributes only when the fetch succeeds.
    /// </summary>
    private TransferPointsTitlesResponse TransferPointsTitles = new();

    /// <summary>
    /// Same role as TransferPointsTitles, but for conversion mode.
    /// </summary>
    private ConvertCodesTitlesResponse ConvertCodesTitles = new();

    public ConvertCampaignToPointsViewModel(
        IClubAppPointsShop clubAppPointsShop,
        IMemberService memberService,
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions
    )
        : base(
            dialogService,
            analyticsService,
            internetConnectionHelper,
            logService,
            platformFunctions
        )
    {
        ShowNavbarBackButton = true;
        _clubAppPointsShop = clubAppPointsShop;
        this.memberService = memberService;
    }

    /// <summary>
    /// Each read of this property builds a new Command; its handler awaits the whole convert or
    /// transfer sequence.
    /// </summary>
    public ICommand ConvertCommand =>
        new Command(async () =>
        {
            await ConvertTransferCampaignCodes();
        });

    public ICommand DecreasePointsCommand => new Command(DecreasePoints);

    public ICommand IncreasePointsCommand => new Command(IncreasePoints);

    public ICommand DecreaseCampaignCommand => new Command(DecreaseCampaign);

    public ICommand IncreaseCampaignCommand => new Command(IncreaseCampaign);

    public int BalanceCampaign
    {
        get => _balanceCampaign;
        set => SetProperty(ref _balanceCampaign, value);
    }

    public int BalancePoints
    {
        get => _balancePoints;
        set => SetProperty(ref _balancePoints, value);
    }

    public bool IsTransferMode
    {
        get => _isTransferMode;
        set => SetProperty(ref _isTransferMode, value);
    }

    public int AmountPoints
    {
        get => _amountPoints;
        set => SetProperty(ref _amountPoints, value);
    }

    public int AmountCampaign
    {
        get => _amountCampaign;
        set => SetProperty(ref _amountCampaign, value);
    }

    /// <summary>
    /// In transfer mode the server description is a format string, and the co-parent's first name
    /// fills its first placeholder; with no co-parent the text is empty. In conversion mode the
    /// description is shown unchanged.
    /// </summary>
    public string InfoText
    {
        get
        {
            if (_isTransferMode)
            {
                if (memberService.GetUserDetails().CoParentDetails != null)
                    return string.Format(
                        TransferPointsTitles.Description,
                        memberService.GetUserDetails().CoParentDetails?.Firstname
                    );
                return string.Empty;
            }
            else
            {
                return ConvertCodesTitles.Description;
            }
        }
    }

    public string TitleInputBox
    {
        get
        {
            if (_isTransferMode)
                return AppResources.Number_Of_Codes_To_Transfer;
            return AppResources.Select_Number_Of_Codes_To_Convert;
        }
    }

    public string TitlePointCampaignCodes
    {
        get
        {
            if (_isTransferMode)
                return AppResources.Your_Points;
            return AppResources.Campaign_Codes;
        }
    }

    public string TitleButton
    {
        get
        {
            if (_isTransferMode)
                return AppResources.Transfer;
            return AppResources.Turn_Into_Points;
        }
    }

    public Color DecreasePointsTextColor
    {
        get
        {
            if (_amountPoints > 0)
                return AppColors.Primary500Color;
            return AppColors.Gray200Color;
        }
    }

    public Color IncreasePointsTextColor
    {
        get
        {
            // Grey when another step of 50 would pass the balance. Example: with a balance of 120
            // and an amount of 100, 150 > 120, so the colour is grey and IncreasePoints refuses
            // the step even though 20 points remain.
            if (_amountPoints == _balancePoints || _amountPoints + 50 > _balancePoints)
                return AppColors.Gray200Color;
            return AppColors.Primary500Color;
        }
    }

    public Color DecreaseCampaignTextColor
    {
        get
        {
            if (_amountCampaign > 0)
                return AppColors.Primary500Color;
            return AppColors.Gray200Color;
        }
    }

    public Color IncreaseCampaignTextColor
    {
        get
        {
            // Campaign codes step by 1, so reaching the balance exactly is the only stop.
            if (_amountCampaign == _balanceCampaign)
                return AppColors.Gray200Color;
            return AppColors.Primary500Color;
        }
    }

    /// <summary>
    /// Expects the query to hold a Tuple&lt;int, int, bool&gt; under the key "Tuple", meaning
    /// points balance, campaign balance and transfer mode; a missing key or another type throws. An
    /// empty query leaves everything unchanged.
    /// </summary>
    public override async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.Count > 0)
        {
            var tuple = (Tuple<int, int, bool>)query["Tuple"];

            // The mode is set first because the branch below reads its backing field. The balances
            // are set before the await, so they are in place while the texts load.
            IsTransferMode = tuple.Item3;
            BalanceCampaign = tuple.Item2;
            BalancePoints = tuple.Item1;

            if (_isTransferMode)
            {
                var res = await _clubAppPointsShop.GetPointTransferData();

                // On failure the alert shows the service's error, and returning skips the
                // notifications and the base call below, so Title is not set.
                if (!res.WasSuccessful || res.Model is null)
                {
                    await DialogService.ShowAlertAsync(
                        res.ErrorMessage,
                        null,
                        AppResources.Ok
                    );
                    return;
                }

                TransferPointsTitles = res.Model;

                Title = TransferPointsTitles.Headline;
            }
            else
            {
                var res = await _clubAppPointsShop.GetConvertCodesData();

                if (!res.WasSuccessful || res.Model is null)
                {
                    await DialogService.ShowAlertAsync(
                        res.ErrorMessage,
                        null,
                        AppResources.Ok
                    );
                    return;
                }

                ConvertCodesTitles = res.Model;

                Title = ConvertCodesTitles.Headline;
            }

            // Computed properties have no setters to raise their own change, so it is raised here
            // once the mode and texts are known.
            OnPropertyChanged(nameof(InfoText));
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(TitleButton));
            OnPropertyChanged(nameof(TitleInputBox));
            OnPropertyChanged(nameof(TitlePointCampaignCodes));
            OnPropertyChanged(nameof(DecreasePointsTextColor));
            OnPropertyChanged(nameof(IncreasePointsTextColor));
            OnPropertyChanged(nameof(DecreaseCampaignTextColor));
            OnPropertyChanged(nameof(IncreaseCampaignTextColor));
            base.ApplyQueryAttributes(query);
        }
    }

    /// <summary>
    /// Transfer mode sends points first and campaign codes second, as separate requests, and skips
    /// the second if the first failed; the success toast appears only when nothing failed.
    /// Conversion mode sends only the campaign amount. Both paths then zero the amounts and reload
    /// both balances, whatever the outcome.
    /// </summary>
    private async Task ConvertTransferCampaignCodes()
    {
        IsLoading = true;

        var hasError = false;

        if (IsTransferMode)
        {
            if (_amountPoints > 0)
            {
                // IsCampaignCode tells the same call which balance the amount is taken from.
                var transferRes = await _clubAppPointsShop.TransferPoints(
                    new TransferPointsRequest { Balance = _amountPoints, IsCampaignCode = false }
                );

                if (!transferRes.WasSuccessful)
                {
                    hasError = true;
                    await DialogService.ShowAlertAsync(
                        transferRes.ErrorMessage,
                        null,
                        AppResources.Ok
                    );
                }
            }

            if (_amountCampaign > 0 && !hasError)
            {
                var transferRes = await _clubAppPointsShop.TransferPoints(
                    new TransferPointsRequest { Balance = _amountCampaign, IsCampaignCode = true }
                );

                if (!transferRes.WasSuccessful)
                {
                    hasError = true;
                    await DialogService.ShowAlertAsync(
                        transferRes.ErrorMessage,
                        null,
                        AppResources.Ok
                    );
                }
            }

            if (!hasError)
                DialogService.ShowToast(
                    AppResources.The_Transfer_Has_Now_Been_Made_And_Your_Balance_Has_Been_Updated,
                    3
                );
        }
        else
        {
            if (_amountCampaign > 0)
            {
                // The toast reports SentCodes and ReceivedPoints as returned by the server, not
                // the amount the user chose.
                var res = await _clubAppPointsShop.ConvertCodes(
                    new ConvertCodesRequest { CampaignCodes = _amountCampaign }
                );

                if (!res.WasSuccessful || res.Model is null)
                {
                    await DialogService.ShowAlertAsync(res.ErrorMessage, null, AppResources.Ok);
                }
                else
                    DialogService.ShowToast(
                        string.Format(
                            AppResources.Amount_Promo_Codes_Have_Now_Been_Converted_To_Amount_Points,
                            res.Model.SentCodes,
                            res.Model.ReceivedPoints
                        ),
                        3
                    );
            }
        }

        AmountPoints = 0;
        AmountCampaign = 0;

        BalancePoints = await _clubAppPointsShop.GetCurrentPoints();
        BalanceCampaign = await _clubAppPointsShop.GetCurrentCampaignCodes();

        // Both amounts are zero here, so this always leaves IsValid false until the user steps an
        // amount up again.
        ValidateForm();

        IsLoading = false;
    }

    /// <summary>
    /// Valid as soon as either amount is above zero.
    /// </summary>
    private void ValidateForm()
    {
        if (_amountPoints > 0 || _amountCampaign > 0)
        {
            IsValid = true;
        }
        else
        {
            IsValid = false;
        }
    }

    /// <summary>
    /// Within this class, points change only in steps of 50 from zero, so the zero check keeps the
    /// value from going negative.
    /// </summary>
    private void DecreasePoints()
    {
        if (_amountPoints == 0)
            return;
        AmountPoints = _amountPoints - 50;
        OnPropertyChanged(nameof(DecreasePointsTextColor));
        OnPropertyChanged(nameof(IncreasePointsTextColor));
        ValidateForm();
    }

    /// <summary>
    /// Uses the same test as IncreasePointsTextColor, so the colour and the guard agree. Both
    /// colours are raised because one step can change whether either direction is still possible.
    /// </summary>
    private void IncreasePoints()
    {
        if (_amountPoints == _balancePoints || _amountPoints + 50 > _balancePoints)
            return;
        AmountPoints = _amountPoints + 50;
        OnPropertyChanged(nameof(DecreasePointsTextColor));
        OnPropertyChanged(nameof(IncreasePointsTextColor));
        ValidateForm();
    }

    private void DecreaseCampaign()
    {
        if (_amountCampaign == 0)
            return;
        AmountCampaign = _amountCampaign - 1;
        OnPropertyChanged(nameof(DecreaseCampaignTextColor));
        OnPropertyChanged(nameof(IncreaseCampaignTextColor));
        ValidateForm();
    }

    /// <summary>
    /// Stops at the campaign balance; with a balance of 0, no step is allowed.
    /// </summary>
    private void IncreaseCampaign()
    {
        if (_amountCampaign == _balanceCampaign)
            return;
        AmountCampaign = _amountCampaign + 1;
        OnPropertyChanged(nameof(DecreaseCampaignTextColor));
        OnPropertyChanged(nameof(IncreaseCampaignTextColor));
        ValidateForm();
    }
}
