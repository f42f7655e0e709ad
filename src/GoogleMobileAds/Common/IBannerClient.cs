using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
	/// <summary>
	/// IBannerClient is an abstraction over BannerView class providing interface to perform banner
	/// actions. This interface has implementations both in terms of mock object and client for wrapping
	/// actual Google Mobile Ads Unity plugin for Android and iOS.
	/// </summary>
	public interface IBannerClient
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
		/// Creates a banner view with the specified ad size and position.
		/// </summary>
		void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

		/// <summary>
		/// Creates a banner view with the specified ad size and location.
		/// </summary>
		void CreateBannerView(string adUnitId, AdSize adSize, int x, int y);

		/// <summary>
		/// Makes an asynchronous request to load an ad.
		/// </summary>
		void LoadAd(AdRequest request);

		/// <summary>
		/// Shows the BannerView on the screen.
		/// </summary>
		void ShowBannerView();

		/// <summary>
		/// Hides the banner view from the screen.
		/// </summary>
		void HideBannerView();

		/// <summary>
		/// Cleans up the banner view's resources.
		/// </summary>
		void DestroyBannerView();
	}
}
