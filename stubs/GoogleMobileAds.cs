// Stand-in for the ad plugin's API types that src/GoogleMobileAds names (not the ad service): plain and
// empty, since ad services are not rebuilt and nothing in the game calls the ad clients.
using System;

namespace GoogleMobileAds.Api
{
	public class AdRequest { }

	public class AdSize { }

	public class AdFailedToLoadEventArgs : EventArgs { }

	public class CustomNativeEventArgs : EventArgs { }
}
