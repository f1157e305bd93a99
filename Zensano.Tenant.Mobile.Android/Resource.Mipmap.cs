/*
 * Holds generated Android resource ids for the mipmap images. The static constructor lets the
 * runtime update these values before the class is first used.
 */
#pragma warning disable 1591

namespace Zensano.Tenant.Mobile.Droid {
	
	
	public partial class Resource {
		
		public partial class Mipmap {
			
			// aapt resource value: 0x7F0E0000
			public const int app_icon = 2131623936;
			
			// aapt resource value: 0x7F0E0001
			public const int send_btn = 2131623937;
			
			static Mipmap() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
	}
}
#pragma warning restore 1591
