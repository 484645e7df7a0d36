/*
 * Numbers the onboarding steps from 1 to 8 in the order they are declared.
 */
namespace GarriTix.ViewModels.OnBoarding
{
    public enum OnboardingTemplateTypeEnum
    {
        CreateAccount = 1,
        VerifyAccount = 2,
        CreatedJoinFamily = 3,
        Pregnancy = 4,
        Children = 5,
        InvitePartner = 6,
        AdditionalInfo = 7,
        Notification = 8,
    }
}
