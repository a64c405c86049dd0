#pragma warning disable 1591

namespace StudentApp {
	
	
	/// <summary>
	///  Fake Resource class so that the markup can compile
	/// </summary>
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
		
		public Resource() {
		}
	}
}
#pragma warning restore 1591
