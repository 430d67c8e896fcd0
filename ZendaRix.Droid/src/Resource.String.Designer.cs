#pragma warning disable 1591

namespace ZendaRix.Droid {
	public partial class Resource {
		public partial class String {
			static String() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private String() {
			}
		}
	}
}
#pragma warning restore 1591
