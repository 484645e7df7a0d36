using EvriLia.Shared.Helpers;
using System;
using System.Collections.Generic;

namespace GarriTix.Services
{
    /// <summary>
    /// Calculates a pregnancy due date from the user's chosen input method.
    /// </summary>
    public interface ICalculationDueDateService
    {
        /// <summary>
        /// Gets the due date calculation methods.
        /// </summary>
        /// <returns>The due date calculation methods.</returns>
        Result<List<DueDateCalculationMethod>> GetCalculateDueDateMethods();

        /// <summary>
        /// Calculates the due date.
        /// </summary>
        /// <returns>The due date.</returns>
        /// <param name="pregnancyInfo">Pregnancy info.</param>
        Result<DateTime> CalculateDueDate(PregnancyInfo pregnancyInfo);
    }
}
