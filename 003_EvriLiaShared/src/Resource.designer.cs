#pragma warning disable 1591

namespace EvriLia.Shared {
	
	
	/// <summary>
	/// Fallback class for EvriLia.Shared.Android.Resource
	/// </summary>
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
	}
}
#pragma warning restore 1591
