/*
 * Defines the numeric codes used by the API models for user status, baby stage units, photobook
 * and name tag templates, export targets, media, themes, print sizes, skin tones and transaction
 * kinds. Values are set explicitly, and several enums have gaps, so members must not be renumbered
 * or inferred from position.
 */
namespace GarriTix.Services.ApiService.Models
{
    public enum BdpBabyStageUnitType
    {
        Default = 0,
        Week = 1,
        Month = 2,
    }

    public enum BdpLocalUserStatus
    {
        /// <summary>
        /// Local status starts at -1 for unknown and has no zero member, so a default-initialised
        /// value of this type matches no named member.
        /// </summary>
        UnKnown = -1,
        ConfirmedMail = 1,
        CreatJoinedFamilyDone = 2,
    }

    public enum BdpUserStatus
    {
        UnKnown = -1,
        Registered = 0,
        Confirmed = 1,
        Onboarded = 2,
        Locked = 3,
        Frozen = 4,
        Quarantine = 5,
        PreOnboarded = 6,
        Migrated = 7,
        UserDataInvalid = 8,
    }

    public enum BookTemplateType
    {
        PhotobookStandard = 1,
        PhotobookGeneric = 2,
        /// <summary>
        /// Name tag values jump to 12 here and to 21 in PageTemplateType, leaving gaps after the
        /// photobook values.
        /// </summary>
        NameTagStandard = 12,
    }

    public enum ColorThemeType
    {
        Purple = 1,
        Black = 2,
        White = 3,
        Bege = 4,
    }

    public enum ExportPdfTarget
    {
        Covers = 1,
        Pages = 2,
        CoversAndPagesNoValidation = 3,
        CoversAndPagesPrintValidation = 4,
        Share = 5,
        File = 6,
    }

    public enum MediaType
    {
        Image = 0,
        Video = 1,
    }

    public enum PageTemplateType
    {
        CoverFront = 1,
        CoverBack = 2,
        WelcomeStandard = 3,
        EmojiStandard = 4,
        MyInfoStandard = 5,
        EmptyPage = 6,
        StandardPhoto = 7,
        NameTag30X13 = 21,
    }

    public enum PrintSize
    {
        Standard = 1,
        Large = 2,
    }

    public enum ProductType
    {
        Photobook = 1,
        NameTag = 2,
    }

    public enum RefreshCanvasContentType
    {
        None = 0,
        Text = 1,
        Emoj = 2,
        Image = 3,
        All = 4,
    }

    public enum SkinTone
    {
        /// <summary>
        /// This is the type of the optional skinTone argument on UpdateFamilyProfile.
        /// </summary>
        Default = 0,
        Light = 1,
        Medium = 2,
        Dark = 3,
        BlackWhite = 4,
    }

    public enum TransactionItemType
    {
        CodeRedemption = 0,
        CampaignCodeRedemption = 1,
        PointshopPurchase = 2,
        ConvertedCodes = 3,
        Return = 4,
        Gamification = 5,
        PointsTransfer = 6,
    }
}
