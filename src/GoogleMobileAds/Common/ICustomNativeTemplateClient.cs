using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
	/// <summary>
	/// This interface provides Unity with access to information about the CustomNativeTemplate ad
	/// that was loaded.
	/// </summary>
	public interface ICustomNativeTemplateClient
	{
		/// <summary>
		/// Returns the name of the ad format for this custom native ad.
		/// </summary>
		string GetTemplateId();

		/// <summary>
		/// Returns the bytes of the image associated with the ad for key.
		/// </summary>
		byte[] GetImageByteArray(string key);

		/// <summary>
		/// Returns a list of keys for the ad for the available assets in the ad.
		/// </summary>
		List<string> GetAvailableAssetNames();

		/// <summary>
		/// Returns the contents of the ad for key.
		/// </summary>
		string GetText(string key);

		/// <summary>
		/// Performs a click on the asset with the given name.
		/// </summary>
		void PerformClick(string assetName);

		/// <summary>
		/// Records an impression for this ad.
		/// </summary>
		void RecordImpression();
	}
}
