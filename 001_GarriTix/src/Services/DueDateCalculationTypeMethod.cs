/*
 * Due date calculation methods, numbered explicitly from 1 to 3.
 */
namespace GarriTix.Services
{
    public enum DueDateCalculationTypeMethod
    {
        FirstDayLastMenstrualPeriod = 1,
        ConceptionDate = 2,
        Ivf = 3
    }
}
