namespace EvriLia.Shared.ViewModels;

/// <summary>
/// Wraps one step model of a template flow.
/// </summary>
public class TemplateObject
{
	public TemplateObject(ITemplateBaseTemplateModel item)
	{
		Item = item;
	}

	public ITemplateBaseTemplateModel Item { get; }

	public int TemplateType => Item.TemplateType;

	public string TemplateName => Item.TemplateName;
}
