/*
 * Contract for a stepped template flow: commands for swipe back, validate and skip, button titles,
 * and a settable CurrentIndex.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace EvriLia.Shared.ViewModels;

public interface ITemplateBaseViewModel
{
    ICommand TemplateSwipeBackCommand { get; }
    ICommand TemplateValidateStepCommand { get; }
    ICommand TemplateSkipCommand { get; }
    string NextButtonTitle { get; }
    string SkipButtonTitle { get; }
    int CurrentIndex { get; set; }
    bool ShowSkipButton { get; }
    bool AlignedScrollView { get; }

    /// <summary>
    /// templateType is null when omitted.
    /// </summary>
    Task FakeNavigationForward(int? templateType = null);

    /// <summary>
    /// Takes an int, the same type as ITemplateBaseTemplateModel.TemplateType.
    /// </summary>
    TemplateObject GetTemplate(int templateType);
    string EventTemplateFlowName { get; set; }
}
