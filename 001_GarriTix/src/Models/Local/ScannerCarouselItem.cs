/*
 * Card state for a scanner carousel: stamp list, points and campaign-code counts as text, stamp
 * label, membership level and its visibility. Each settable property notifies on change. The
 * campaign label is derived on read from CampaignCodesText; since that setter raises no change for
 * it, the label refreshes only when rebound.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;

#nullable disable
namespace GarriTix.Models.Local;

public class ScannerCarouselItem : ObservableObject
{
    private bool showMemberShipLevel;
    /// <summary>
    /// Starts as an empty collection, so bindings never see null before assignment.
    /// </summary>
    private ObservableCollection<ScannerStampItem> stampItems = new ObservableCollection<ScannerStampItem>();
    private string pointsText = "0";
    private string campaignCodesText = "0";
    private string stampCodesLabelText = "";
    /// <summary>
    /// Starts as an empty response object rather than null.
    /// </summary>
    private MembershipLevelResponse memberShipLevel = new MembershipLevelResponse();

    public ScannerCarouselItemType Carouseltem { get; set; }

    public ObservableCollection<ScannerStampItem> StampItems
    {
        get => stampItems;
        set
        {
            SetProperty(ref stampItems, value);
        }
    }

    
    public string PointsText
    {
        get => pointsText;
        set
        {
            SetProperty(ref pointsText, value);

        }

    }
    public string CampaignCodesText
    {
        get => campaignCodesText;
        set
        {
            SetProperty(ref campaignCodesText, value);
        }
    }
    public string CampaignCodesLabelText
    {
        get
        {
            // Singular text only when the string is exactly "0"; any other value, including "1" or
            // empty, picks the plural text.
            if (CampaignCodesText == "0")
            {
                return AppResources.Campaign_Code;
            }
            else
            {
                return AppResources.Campaign_Codes;
            }
        }
    }

    public string StampCodesLabelText
    {
        get => stampCodesLabelText;
        set
        {
            SetProperty(ref stampCodesLabelText, value);
        }
    }
    public MembershipLevelResponse MemberShipLevel
    {
        get => memberShipLevel;
        set
        {
            SetProperty(ref memberShipLevel, value);
        }
    }

    public bool ShowMemberShipLevel
    {
        get => showMemberShipLevel;
        set
        {
            SetProperty(ref showMemberShipLevel, value);
        }
    }
}
