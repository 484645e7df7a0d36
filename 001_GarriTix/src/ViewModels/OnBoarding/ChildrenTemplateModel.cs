/*
 * Lets the user list any number of children during onboarding. It keeps two lists in step: the
 * bound `Children` collection and the `Childs` list of the shared `CompleteRegisterRequest`. The
 * constructor and `AddChild` put the same `AddChildRequest` instance into both lists, so edits
 * made through the UI reach the request directly. `RemoveChildAsync` removes that instance from
 * both lists. `ValidateInput` copies names and birth dates by index and reports whether at least
 * one child has a name.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvriLia.Shared.Validations;
using EvriLia.Shared.ViewModels;
using EvriLia.Shared.Helpers;
using GarriTix.Services.ApiService.Models;
using GarriTix.Services;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Maui.Services;
using Microsoft.Maui.Controls;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace GarriTix.ViewModels.OnBoarding;

public class ChildrenTemplateModel : ObservableObject, ITemplateBaseTemplateModel
{
    #region Properties

    public int TemplateType { get; set; }
    public string TemplateName { get; set; }
    public CompleteRegisterRequest CompleteRegisterRequest { get; set; }
    private ObservableCollection<AddChildRequest> _children = [];

    #endregion

    #region Methods

    public ChildrenTemplateModel(ref CompleteRegisterRequest completeRegisterRequest)
    {
        TemplateType = (int)OnboardingTemplateTypeEnum.Children;
        TemplateName = GetType().Name;
        CompleteRegisterRequest = completeRegisterRequest;
        AddChildRequest childrenModel = new AddChildRequest();
        // Starts with one empty child row, without `ShowRemove`, so the first row has no remove
        // button.
        CompleteRegisterRequest.Childs.Add(childrenModel);
        Children.Add(childrenModel);
    }

    public ICommand AddChildCommand => new Command(AddChild);
    public ICommand RemoveChildCommand => new Command(RemoveChildAsync);
    public ObservableCollection<AddChildRequest> Children
    {
        get => _children;
        set => SetProperty(ref _children, value);
    }

    /// <summary>
    /// The command parameter must be an `AddChildRequest`; any other object throws
    /// `InvalidCastException`. Removal matches by reference in both lists.
    /// </summary>
    private void RemoveChildAsync(object e)
    {
        AddChildRequest c = (AddChildRequest)e;
        CompleteRegisterRequest.Childs.Remove(c);
        Children.Remove(c);
    }

    private void AddChild()
    {
        AddChildRequest aCR = new AddChildRequest
        {
            ShowRemove = true
        };
        Children.Add(aCR);
        CompleteRegisterRequest.Childs.Add(aCR);
    }

    public bool ValidateInput()
    {
        try
        {
            var ok = false;
            while (Children.Count != CompleteRegisterRequest.Childs.Count)
            {
                if (Children.Count > CompleteRegisterRequest.Childs.Count)
                {
                    // Pads `Childs` with empty requests while `Children` holds more entries, so
                    // the indexed copy below stays within bounds.
                    CompleteRegisterRequest.Childs.Add(new AddChildRequest());
                }
            }

            for (int i = 0; i < Children.Count; i++)
            {
                if (!string.IsNullOrEmpty(Children[i].ChildName))
                {
                    ok = true;
                    CompleteRegisterRequest.Childs[i].ChildName = Children[i].ChildName;
                    // `SpecifyKind` relabels the date as UTC without converting the clock time.
                    CompleteRegisterRequest.Childs[i].BirthDate = DateTime.SpecifyKind(Children[i].BirthDate, DateTimeKind.Utc);
                }
            }

            // Returns true if any row has a name. For example, rows "Ada" and "" give true, while
            // all-empty rows give false and nothing is copied.
            return ok;
        }
        catch (Exception ex)
        {
            var param = new Dictionary<string, object>
            {
                { "Info", "Error in SignupChildrenViewModel ValidateInput" }
            };
            // After the error is reported, execution falls through to the final `return true`.
            ServiceHelper.GetService<ILogService>().ReportError(ex, param);
        }

        return true;
    }

    #endregion
}
