/*
 * Builds the picker choices for three ways of estimating a due date and computes the date from the
 * user's picks. GetCalculateDueDateMethods returns one DueDateCalculationMethod per way, each with
 * a method picker item and prompt titles, and for two ways a list of second-argument values. The
 * chosen items come back in a PregnancyInfo to CalculateDueDate. That method adds the pregnancy
 * length from IMemberService to the entered date and then shifts the result according to the
 * method.
 */
using GarriTix.Resources.Translations;
using EvriLia.Maui.Models;
using EvriLia.Shared.Helpers;

namespace GarriTix.Services;

public class CalculationDueDateService : ICalculationDueDateService
{
    readonly IMemberService memberService;

    public CalculationDueDateService(IMemberService memberService)
    {
        this.memberService = memberService;
    }


    public Result<List<DueDateCalculationMethod>> GetCalculateDueDateMethods()
    {
        var list = new List<DueDateCalculationMethod>();

        var days = new List<PickerItem>();
        // Cycle lengths from 21 to 45 days inclusive give 25 items, with 28 preselected.
        for (var i = 21; i <= 45; i++)
        {
            days.Add(new PickerItem { ItemValue = i, ItemTitle = i.ToString(), IsDefaultValue = i == 28 });
        }

        // The values are negative while the titles are positive. CalculateDueDate adds ItemValue,
        // so picking "3" moves the date back 3 days.
        var weeks = new List<PickerItem>
        {
            new()
            {
                ItemValue = -2, ItemTitle = "2", IsDefaultValue = true
            },
            new()
            {
                ItemValue = -3, ItemTitle = "3"
            },
            new()
            {
                ItemValue = -4, ItemTitle = "4"
            },

            new()
            {
                ItemValue = -5, ItemTitle = "5"
            },

            new()
            {
                ItemValue = -6, ItemTitle = "6"
            }
        };
        list.Add(new DueDateCalculationMethod
        {
            CalculationMethod = new PickerItem
            {
                ItemValue = (int)DueDateCalculationTypeMethod.FirstDayLastMenstrualPeriod,
                ItemTitle = AppResources.Last_Menstrual, IsDefaultValue = true
            },
            CalculateDateTitle = AppResources.Enter_The_First_Day_Of_Last_Menstrual,
            CalculateArgumentTwoTitle = AppResources.How_Long_Is_the_Menstrual_Cycle,
            CalculateArgumentTwoList = days
        });

        list.Add(new DueDateCalculationMethod
        {
            CalculationMethod = new PickerItem
            {
                ItemValue = (int)DueDateCalculationTypeMethod.ConceptionDate,
                ItemTitle = AppResources.Conception_Date
            },
            CalculateDateTitle = AppResources.Enter_Conception_Date
        });

        list.Add(new DueDateCalculationMethod
        {
            CalculationMethod = new PickerItem
            {
                ItemValue = (int)DueDateCalculationTypeMethod.Ivf, ItemTitle = AppResources.IVF
            },
            CalculateDateTitle = AppResources.Enter_Date_Of_Embryo_S_Insertion,
            CalculateArgumentTwoTitle = AppResources.Enter_Days_Of_Embryonic_Development,
            CalculateArgumentTwoList = weeks
        });
        // Always returns a successful result, since nothing here can fail.
        return new Result<List<DueDateCalculationMethod>>(list, true);
    }


    public Result<DateTime> CalculateDueDate(PregnancyInfo pregnancyInfo)
    {
        var totalPregnancyLengthInDays = memberService.PregnancyLenghtForCountry();
        var dueDate = pregnancyInfo.CalculateDate;
        // The pregnancy length is added first, and each case below only adjusts that sum.
        dueDate = dueDate.AddDays(totalPregnancyLengthInDays);
        // Any method value not listed below falls through, leaving only the base length added.
        switch ((DueDateCalculationTypeMethod)pregnancyInfo.CalculationMethod.ItemValue)
        {
            case DueDateCalculationTypeMethod.FirstDayLastMenstrualPeriod:
                // A 28-day cycle adds nothing; a 35-day cycle moves the date 7 days later, and a
                // 21-day cycle moves it 7 days earlier.
                var addDays = pregnancyInfo.CalculateArgumentTwo.ItemValue - 28;
                dueDate = dueDate.AddDays(addDays);
                break;
            case DueDateCalculationTypeMethod.ConceptionDate:
                // The second argument is ignored; the date is moved 14 days earlier.
                dueDate = dueDate.AddDays(-14);
                break;
            case DueDateCalculationTypeMethod.Ivf:
                dueDate = dueDate.AddDays(-14); 
                // The value is negative, so it subtracts. With a length of 280 days and insertion
                // date D, choosing "2" gives D + 280 − 14 − 2 = D + 264.
                dueDate = dueDate.AddDays(pregnancyInfo.CalculateArgumentTwo.ItemValue);
                break;
        }

        return new Result<DateTime>(dueDate, true);
    }
}

/// <summary>
/// Both picker items default to new instances, so a method that has no second argument still gives
/// a non-null CalculateArgumentTwo.
/// </summary>
public class PregnancyInfo
{
    public DateTime CalculateDate { get; set; }
    public PickerItem CalculationMethod { get; set; } = new();
    public PickerItem CalculateArgumentTwo { get; set; } = new();
}
