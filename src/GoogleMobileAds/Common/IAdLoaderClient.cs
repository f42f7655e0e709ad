using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
	/// <summary>
	/// IAdLoaderClient is an abstraction over ADLoader class providing interface to perform ad load
	/// actions. This interface has implementations both in terms of mock object and client for wrapping
	/// actual Google Mobile Ads Unity plugin for Android and iOS.
	/// </summary>
	public interface IAdLoaderClient
	{
		/// <summary>
		/// Raised when an ad request fails to load.
		/// </summary>
		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		/// <summary>
		/// Raised when a custom native template ad is loaded. 
		/// </summary>
		event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

		/// <summary>
		/// Makes an asynchronous request to load an ad.
		/// </summary>
		void LoadAd(AdRequest request);
	}
}
