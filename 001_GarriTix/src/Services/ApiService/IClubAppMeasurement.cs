/*
 * Child weight and height API contract. It fetches measurements for a child id together with the
 * birth date, and registers, edits and removes entries. Removal returns a GenericResponse rather
 * than a bool.
 */
using EvriLia.Shared.Helpers;
using System.Threading.Tasks;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppMeasurement
    {
        Task<Result<Models.MeasurementResponse>> GetMeasurement(int childId, DateTime childBirthDate);

        Task<Result<bool>> RegisterWeightAndHeight(Models.MeasurmentRegisterWeightAndHeight weightAndHeight);

        Task<Result<bool>> EditWeightAndHeight(Models.MeasurmentEditWeightAndHeight weightAndHeight);

        Task<Result<GenericResponse>> RemoveMeasurement(Models.RemoveMeasurementRequest removeRequest);
    }
}
