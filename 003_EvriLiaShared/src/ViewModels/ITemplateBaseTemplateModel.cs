/*
 * Describes a template entry by a read-only int type and a settable name.
 */
namespace EvriLia.Shared.ViewModels;

public interface ITemplateBaseTemplateModel
{
    int TemplateType { get; }
    string TemplateName { get; set; }
}
