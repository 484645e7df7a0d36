/*
 * Checklist API contract. Checklists are fetched per family id and created by name. The save and
 * remove calls return the resulting ChecklistResponse, except RemoveChecklist, which returns only
 * a bool.
 */
using EvriLia.Shared.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppChecklist
    {
        Task<Result<Models.ChecklistResponse>> ResetChecklistTemplate(int id);

        Task<Result<List<Models.ChecklistResponse>>> GetChecklists(int familyId);

        Task<Result<Models.ChecklistResponse>> CreateNewChecklist(string checklistName);

        Task<Result<Models.ChecklistResponse>> SaveChecklist(int checklistItemId, string checklistName, string checklistDescription, string imageUrl,int fKChecklistTemplateId,bool userModified);

        /// <summary>
        /// The parent checklist is given as fKChecklistId, and both the date and the done flag are
        /// nullable, so callers may pass null for either.
        /// </summary>
        Task<Result<Models.ChecklistResponse>> SaveChecklistItem(int checklistItemId, string checklistItemTitle, System.DateTime? createDateTime, int fKChecklistId, bool? done);

        Task<Result<bool>> RemoveChecklist(int checklistId);

        Task<Result<Models.ChecklistResponse>> RemoveChecklistItem(int checklistItemId);
    }
}
