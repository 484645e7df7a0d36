/*
 * Date helpers for ages, Unix timestamps and pregnancy progress. The age methods split the span
 * since birth into whole years, then whole months from the last birthday, then the leftover days
 * into weeks and days, and pick a text format from those parts using localized unit words.
 * PregnancyCalc counts from a start point derived from the birth date to build a progress
 * response.
 */
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;

namespace GarriTix.Helpers
{
    public static class DateFunctions
    {
        /// <summary>
        /// Returns year-month-day; the output is the same for every country value.
        /// </summary>
        public static string FormatToRegion(DateTime date, CountryEnum country)
        {
            return date.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Measures against DateTime.Now and returns the coarsest readable form: days, weeks,
        /// months with weeks, months, years with months, or years only.
        /// </summary>
        public static string CalculateYourAge(DateTime bornDate)
        {
            // A birth date in the future reads as zero years.
            if (bornDate > DateTime.Now)
                return "0 " + AppResources.Year.ToLower();

            DateTime todaysDate = DateTime.Now;

            // Full calendar years; one less when this year's birthday has not come yet.
            int years = todaysDate.Year - bornDate.Year;
            if (bornDate.AddYears(years) > todaysDate) years--;

	        DateTime passedDate = bornDate.AddYears(years);

            // Counts whole months since the last birthday. Example: born 2020-03-10, today
            // 2023-05-20 gives years 3 and passedDate 2023-03-10; i=3 reaches 2023-06-10, which is
            // past today, so months is 2.
            int months = 0;

            for (int i = 1; i <= 12; i++)
            {
                if (passedDate.AddMonths(i) == todaysDate)
                {
                    months = i;
                    break;
                }
                else if (passedDate.AddMonths(i) >= todaysDate)
                {
                    months = i - 1;
                    break;
                }
            }

            // Leftover days after the months become weeks plus at most 6 days; 10 days gives 1
            // week and 3 days.
            int days = todaysDate.Subtract(passedDate.AddMonths(months)).Days;
            int weeks = days / 7;
            days -= (weeks * 7); 
            
            // Under one week shows the day count, singular only for exactly 1.
            if(years == 0 && months == 0 && weeks == 0 && days < 7)
            {
                return days.ToString() + " " + (days == 1 ? AppResources.Day.ToLower() : AppResources.Days.ToLower());
            }
            
            // Within the first month only weeks are shown; 15 days gives "2" weeks and drops the
            // extra day.
            if(years == 0 && months < 1)
            {
                return weeks.ToString() + " " + AppResources.Week_Short.ToLower();
            }

            // Exactly one month, with weeks appended when there are any.
            if (years == 0 && months < 2)
            {
                if (weeks == 0)
                {
                    return months.ToString() + " " + AppResources.Month.ToLower();
                }
                else
                {
                    return months.ToString() + " " + AppResources.Month.ToLower() + " " + weeks.ToString() + " " + AppResources.Week_Short.ToLower();
                }
            }

            // Two to eleven months show months only.
            if (years == 0 && months < 12)
            {
                return months.ToString() + " " + AppResources.Months.ToLower();
            }


            // One year plus months; whole years with no months fall through to the default
            // years-only text.
            if (years < 2 && months > 0)
            {
                if (months == 1)
                {
                    return years.ToString() + " " + AppResources.Year.ToLower() + " " + months.ToString() + " " + AppResources.Month.ToLower();
                }
                else
                {
                    return years.ToString() + " " + AppResources.Year.ToLower() + " " + months.ToString() + " " + AppResources.Months.ToLower();
                }
            }

            // Two years plus months, with singular month text for 1.
            if (years < 3 && months > 0)
            {
                if (months == 1)
                {
                    return years.ToString() + " " + AppResources.Years.ToLower() + " " + months.ToString() + " " + AppResources.Month.ToLower();
                }
                {
                    return years.ToString() + " " + AppResources.Years.ToLower() + " " + months.ToString() + " " + AppResources.Months.ToLower();
                }
            }

            // default return
            return years.ToString() + " " + AppResources.Years.ToLower();
             

        }

        /// <summary>
        /// Counts calendar months only, ignoring day of month: Jan 31 to Feb 1 gives 1.
        /// </summary>
        public static float CalculateYourAgeInMonths(DateTime bornDate, DateTime measureDate)
        {
            return (measureDate.Year - bornDate.Year) * 12 + measureDate.Month - bornDate.Month;
        }
 
        /// <summary>
        /// Whole elapsed days divided by the mean month length (365.2425 / 12, about 30.44); 61
        /// days gives about 2.0.
        /// </summary>
        public static float CalculateYourAgeInMonthsWithDecimals(DateTime bornDate, DateTime measureDate)
        {
            return (float) (measureDate.Subtract(bornDate).Days / (365.2425 / 12));
        }

        /// <summary>
        /// Same year, month and week split as the other overload, but measured to measureDate and
        /// using short unit words.
        /// </summary>
        public static string CalculateYourAge(DateTime bornDate, DateTime measureDate)
        {
            try
            {
                int years = measureDate.Year - bornDate.Year;
                if (bornDate.AddYears(years) > measureDate) years--;

                DateTime passedDate = bornDate.AddYears(years);

                int months = 0;

                for (int i = 1; i <= 12; i++)
                {
                    if (passedDate.AddMonths(i) == measureDate)
                    {
                        months = i;
                        break;
                    }
                    else if (passedDate.AddMonths(i) >= measureDate)
                    {
                        months = i - 1;
                        break;
                    }
                }

                int days = measureDate.Subtract(passedDate.AddMonths(months)).Days;
                int weeks = days / 7;
                days -= (weeks * 7);

                // Under a week shows days only.
                if(years == 0 && months == 0 && weeks == 0)
                {
                    return days.ToString() + " " + (days == 1 ? AppResources.Day.ToLower() : AppResources.Days.ToLower());
                }

                // Under a month shows weeks and the leftover days together.
                if (years == 0 && months == 0)
                {
                    return weeks.ToString() + " " + AppResources.Week_Short.ToLower() + " " + days.ToString() + " " + (days == 1 ? AppResources.Day.ToLower() : AppResources.Days.ToLower());
                }
                
                // Months only; leftover weeks and days are dropped.
                if(years == 0 && months > 0)
                {
                    return months.ToString() + " " + AppResources.Month_Short.ToLower();
                }

                if(years > 0)
                {
                    // Years and months, shown even when months is 0.
                    return years.ToString() + " " + AppResources.Year_Short.ToLower() + " " + months.ToString() + " " + AppResources.Month_Short.ToLower();
                }
            }
            catch (Exception)
            {
                //ignore
            }
            // Also reached when measureDate precedes bornDate: years is then negative and no
            // branch matches.
            return "0";
        }

        /// <summary>
        /// Seconds since 1970-01-01 from UtcNow, truncated to an int.
        /// </summary>
        public static int DateTimeUtcNowToUnixTime()
        {
            return (Int32)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }

        /// <summary>
        /// Subtraction ignores the value's Kind, so a local time is counted as if it were UTC.
        /// </summary>
        public static int DateTimeUtcNowToUnixTime(DateTime dateTime)
        {
            return (Int32)(dateTime.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }

        public static DateTime UnixTimeDateTimeUtc(int unixTimeStamp)
        {
            // Unix timestamp is seconds past epoch
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            // The value is already UTC, so ToUniversalTime leaves it unchanged.
            dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToUniversalTime();
            return dtDateTime;
        }

        /// <summary>
        /// Example: length 280 and a BirthDate 100 days ahead put the start 180 days back, so
        /// WeeksGone is 25, Day 5, WeekInProgress 26, PregnancyDaysLeft 100 and percentage 64.
        /// </summary>
        public static StagePregnancyCalcResponse PregnancyCalc(ChildModel child, int pregnancyLenght)
        {
            if (child.BirthDate != null)
            {
                // Start point is BirthDate minus the pregnancy length; days are counted from it to
                // today at midnight.
                DateTime calculatedDueDate = child.BirthDate.Value.AddDays(-pregnancyLenght);
                
                var ts = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day) - calculatedDueDate;
                
                var days = ts.TotalDays;
                // A start still in the future is treated as day 1.
                if (days < 0)
                {
                    days = 1;
                }
                // Once the full length has passed, the default response is returned instead.
                if (days < pregnancyLenght)
                {
                    var stageType = ChildStageType.Pregnancy;
                    int weeksGone = (int)Math.Truncate(Math.Abs(days / 7));
                    double dTemp = days - (weeksGone*7);
                    int weekInProgress = weeksGone;
                    if (dTemp > 0)
                    {
                        weekInProgress++;
                    }

                    var response = new StagePregnancyCalcResponse
                    {
                        WeeksGone = weeksGone,
                        WeekInProgress = weekInProgress,
                        Day = (int)dTemp,
                        PregnancyDaysLeft = (int)(pregnancyLenght - days),
                        PregnancyPassedPercentage = (int)Math.Truncate(days / pregnancyLenght * 100),
                        ChildStageType = stageType
                    };
                   
                    return response;
                }
            }
            {
                // Default response for a missing birth date or a completed length.
                var response = new StagePregnancyCalcResponse();
                
                return response;
            }
        }
    }
     
   
}
