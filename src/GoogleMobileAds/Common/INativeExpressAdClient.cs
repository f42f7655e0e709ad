using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
	/// <summary>
	/// INativeExpressAdClient is an abstraction over NativeExpressAdView class providing interface to
	/// perform Native Express banner ad actions. This interface has implementations both in terms of
	/// mock object and client for wrapping actual Google Mobile Ads Unity plugin for Android and iOS.
	/// </summary>
	public interface INativeExpressAdClient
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
		/// Creates a Native Express ad view with the specified ad size and position.
		/// </summary>
		void CreateNativeExpressAdView(string adUnitId, AdSize adSize, AdPosition position);

		/// <summary>
		/// Creates a Native Express ad view with the specified ad size and location.
		/// </summary>
		void CreateNativeExpressAdView(string adUnitId, AdSize adSize, int x, int y);

		/// <summary>
		/// Makes an asynchronous request to load an ad.
		/// </summary>
		void LoadAd(AdRequest request);

		/// <summary>
		/// Shows the NativeExpressAdView on the screen.
		/// </summary>
		void ShowNativeExpressAdView();

		/// <summary>
		/// Hides the NativeExpressAdView from the screen.
		/// </summary>
		void HideNativeExpressAdView();

		/// <summary>
		/// Cleans up the NativeExpressAdView's resources.
		/// </summary>
		void DestroyNativeExpressAdView();
	}
}
