namespace GoogleMobileAds.Api
{
	/// <summary>
	/// An enumeration describing the different type of native ad format. Currently the Google Mobile
	/// Ads Unity plugin only supports custom native template format. 
	/// </summary>
	public enum NativeAdType
	{
		CustomTemplate
	}
}
