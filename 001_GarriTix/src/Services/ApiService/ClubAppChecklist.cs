using System.Collections.Generic;
using System.Threading.Tasks;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Services.ApiService
{
    /// <summary>
    /// Service for managing ClubApp checklists through REST API calls.
    /// Provides operations for creating, reading, updating, and deleting checklists.
    /// </summary>
    public class ClubAppChecklist : IClubAppChecklist
    {
        /// <summary>
        /// Reference to the REST client used for API communication.
        /// </summary>
        private readonly IMyRestClient restClient;

        /// <summary>
        /// Initializes a new instance of the ClubAppChecklist class.
        /// </summary>
        /// <param name="restClient">The REST client for HTTP communication with the API</param>
        public ClubAppChecklist(IMyRestClient restClient)
        {
            // The client is shared by every method; none of them adds headers or retries on its
            // own.
            this.restClient = restClient;
        }

        /// <summary>
        /// Resets a checklist template by base.
        /// </summary>
        /// <param name="id">The checklist template ID to reset</param>
        /// <returns>A Result containing the new ChecklistResponse on success</returns>
        async Task<Result<Models.ChecklistResponse>> IClubAppChecklist.ResetChecklistTemplate(int id)
        {
            // The template id is part of the path, not a query parameter, and the post has no
            // body.
            var restcall = await restClient.ExecutePostAsync<Models.ChecklistResponse>($"ClubApp.ful/api/v1/checklist/resetchecklisttemplate/{id}",null, null, true , 1);

            if (!restcall.WasSuccessful || restcall.Model == null)
            {
                return new Result<Models.ChecklistResponse>(restcall.GenericResponse, false);
            }

            return new Result<Models.ChecklistResponse>(restcall.Model, true);
        }

        /// <summary>
        /// Gets all checklists for a specific family from the API.
        /// </summary>
        /// <param name="familyId">The family ID to retrieve checklists for</param>
        /// <returns>A Result containing a list of ChecklistResponse objects on success</returns>
        public async Task<Result<List<Models.ChecklistResponse>>> GetChecklists(int familyId)
        {
            // The family id goes in the "FamilyId" query parameter; a null list from the server is
            // reported as failure, never as an empty list.
            var restcall = await restClient.ExecuteGetAsync<List<Models.ChecklistResponse>>("ClubApp.ful/api/v1/checklist/getchecklist", new Dictionary<string, string>
            {
                {"FamilyId", familyId.ToString() }
            }, true, 2);

            if (!restcall.WasSuccessful || restcall.Model == null)
            {
                return new Result<List<Models.ChecklistResponse>>(restcall.GenericResponse, false);
            }

            return new Result<List<Models.ChecklistResponse>>(restcall.Model, true);
        }

        /// <summary>
        /// Creates a new checklist through the API.
        /// </summary>
        /// <param name="checklistName">The name for the new checklist</param>
        /// <returns>A Result containing the created ChecklistResponse on success</returns>
        public async Task<Result<Models.ChecklistResponse>> CreateNewChecklist(
            string checklistName)
        {
            // Id 0 and template id 0 mark a new checklist not derived from any template; the image
            // URL is sent empty rather than null.
            var request = new Models.SaveChecklistRequest
            {
                Id = 0,
                Title = checklistName,
                ImageUrl = "",
                Fk_ChecklistTemplateId = 0,
                UserModified = false
            };

            var restcall = await restClient.ExecutePostAsync<Models.ChecklistResponse>("ClubApp.ful/api/v1/checklist/savechecklist", request, null, true, 1);

            if (!restcall.WasSuccessful || restcall.Model == null)
            {
                return new Result<Models.ChecklistResponse>(restcall.GenericResponse, false);
            }

            return new Result<Models.ChecklistResponse>(restcall.Model, true);
        }

        /// <summary>
        /// Saves or updates an existing checklist through the API.
        /// </summary>
        /// <param name="checklistItemId">The checklist item ID (0 for new checklist, >0 for update)</param>
        /// <param name="checklistName">The checklist name/title</param>
        /// <param name="checklistDescription">The checklist description (currently unused)</param>
        /// <param name="imageUrl">The URL for the checklist image</param>
        /// <param name="fKChecklistTemplateId">The template ID to base the checklist on</param>
        /// <param name="userModified">Flag indicating if the checklist was modified by the user</param>
        /// <returns>A Result containing the saved ChecklistResponse on success</returns>
        public async Task<Result<Models.ChecklistResponse>> SaveChecklist(int checklistItemId, string checklistName, string checklistDescription, string imageUrl, int fKChecklistTemplateId, bool userModified)
        {
            // The description argument is not included in the request, so it never reaches the
            // server.
            var request = new Models.SaveChecklistRequest
            {
                Id = checklistItemId,
                Title = checklistName,
                ImageUrl = imageUrl,
                Fk_ChecklistTemplateId = fKChecklistTemplateId,
                UserModified = userModified
            };

            // Same endpoint as CreateNewChecklist; the Id in the request decides between create
            // and update.
            var restcall = await restClient.ExecutePostAsync<Models.ChecklistResponse>("ClubApp.ful/api/v1/checklist/savechecklist", request, null, true, 1);

            if (!restcall.WasSuccessful || restcall.Model == null)
            {
                return new Result<Models.ChecklistResponse>(restcall.GenericResponse, false);
            }

            return new Result<Models.ChecklistResponse>(restcall.Model, true);
        }

        /// <summary>
        /// Saves a checklist item through the API.
        /// </summary>
        /// <param name="checklistItemId">The checklist item ID (0 for new item, >0 for update)</param>
        /// <param name="checklistItemTitle">The title/text of the checklist item</param>
        /// <param name="createDateTime">The creation date and time</param>
        /// <param name="fKChecklistId">The parent checklist ID</param>
        /// <param name="done">The completion status of the item</param>
        /// <returns>A Result containing the updated ChecklistResponse on success</returns>
        public async Task<Result<Models.ChecklistResponse>> SaveChecklistItem(int checklistItemId,
            string checklistItemTitle, System.DateTime? createDateTime,
            int fKChecklistId, bool? done)
        {
            // Date and done are nullable and sent as given, so null values leave their meaning to
            // the server.
            var request = new Models.SaveChecklistItemRequest
            {
                Id = checklistItemId,
                Title = checklistItemTitle,
                CreatedDateTime = createDateTime,
                Fk_ChecklistId = fKChecklistId,
                Done = done
            };

            // The response is the whole parent checklist rather than only the saved item.
            var restcall = await restClient.ExecutePostAsync<Models.ChecklistResponse>("ClubApp.ful/api/v1/checklist/savechecklistitem", request, null, true, 1);

            if (!restcall.WasSuccessful || restcall.Model == null)
            {
                return new Result<Models.ChecklistResponse>(restcall.GenericResponse, false);
            }

            return new Result<Models.ChecklistResponse>(restcall.Model, true);
        }

        /// <summary>
        /// Removes a checklist through the API.
        /// </summary>
        /// <param name="checklistId">The checklist ID to remove</param>
        /// <returns>A Result containing boolean success flag</returns>
        public async Task<Result<bool>> RemoveChecklist(int checklistId)
        {
            // The id is sent as the "ChecklistId" query parameter on a DELETE request.
            var restcall = await restClient.ExecuteDeleteBoolAsync("ClubApp.ful/api/v1/checklist/removechecklist", new Dictionary<string, string>
            {
                {"ChecklistId", checklistId.ToString() }
            }, true, 1);

            if (restcall.WasSuccessful)
            {
                return new Result<bool>(true, true);
            }
            // A failed delete is wrapped with the success flag cleared, carrying the server
            // response.
            return new Result<bool>(restcall.GenericResponse, false);
        }

        /// <summary>
        /// Removes a checklist item through the API.
        /// </summary>
        /// <param name="checklistItemId">The checklist item ID to remove</param>
        /// <returns>A Result containing the updated ChecklistResponse on success</returns>
        public async Task<Result<Models.ChecklistResponse>> RemoveChecklistItem(int checklistItemId)
        {
            // Returns the checklist after removal; a missing body counts as failure even if the
            // delete itself succeeded.
            var restcall = await restClient.ExecuteDeleteAsync<Models.ChecklistResponse>("ClubApp.ful/api/v1/checklist/removechecklistitem", new Dictionary<string, string>
            {
                {"ChecklistItemId", checklistItemId.ToString() }
            }, true, 1);

            if (!restcall.WasSuccessful || restcall.Model == null)
            {
                return new Result<Models.ChecklistResponse>(restcall.GenericResponse, false);
            }

            return new Result<Models.ChecklistResponse>(restcall.Model, true);
        }

    }
}
