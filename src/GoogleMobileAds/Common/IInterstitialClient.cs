using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
	/// <summary>
	/// IInterstitialAd is an abstraction over InterstitialAd class providing interface to perform
	/// interstitial operations. This interface has implementations both in terms of mock object and
	/// client for wrapping actual Google Mobile Ads Unity plugin for Android and iOS.
	/// </summary>
	public interface IInterstitialClient
	{
		/// <summary>
		/// Raised when an ad is loaded.
		/// </summary>
		event EventHandler<EventArgs> OnAdLoaded;

		/// <summary>
		/// Raised when an ad request fails to load.
		/// </summary>
		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		/// <summary>
		/// Raised when an ad is opened.
		/// </summary>
		event EventHandler<EventArgs> OnAdOpening;

		/// <summary>
		/// Raised when the ad is closed.
		/// </summary>
		event EventHandler<EventArgs> OnAdClosed;

		/// <summary>
		/// Raised when the ad click caused the user to leave the application.
		/// </summary>
		event EventHandler<EventArgs> OnAdLeavingApplication;

		/// <summary>
		/// Creates an instance of interstitial ad.
		/// </summary>
		void CreateInterstitialAd(string adUnitId);

		/// <summary>
		/// Requests a new interstitial ad.
		/// </summary>
		void LoadAd(AdRequest request);

		/// <summary>
		/// Returns <c>true</c> if an ad has been successfully loaded and ready to be shown.
		/// </summary>
		bool IsLoaded();

		/// <summary>
		/// Shows the ad if one has been loaded.
		/// </summary>
		void ShowInterstitial();

		/// <summary>
		/// Destroys the interstitial object.
		/// </summary>
		void DestroyInterstitial();
	}
}
