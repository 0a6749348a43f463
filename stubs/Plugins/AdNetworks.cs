// Stand-in for the ad networks (Ogury interstitials, IronSource interstitials and rewarded
// videos). The networks can't be had here: no ad is ever ready, so nothing is shown and nothing
// is earned, unless a test's own call says an ad is ready (SetReady) or that the video being
// shown was watched to the end (WatchVideo). Answers come at once.
using System;
using System.Collections.Generic;

public static class AdNetworks
{
	public enum Placement
	{
		OguryInterstitial,
		IronSourceInterstitial,
		IronSourceRewardedVideo
	}

	public static bool isInitialized;

	// Test control: the ads that are loaded and may be shown (none unless a test sets them).
	static readonly List<Placement> _ready = new List<Placement>();

	// The ads shown, in order.
	public static readonly List<Placement> shown = new List<Placement>();

	static bool _videoShowing;

	// Raised when a rewarded video was watched to the end.
	public static event Action VideoRewarded_Event;

	public static void Init(string appKey)
	{
		isInitialized = true;
	}

	public static bool IsReady(Placement placement)
	{
		return isInitialized && _ready.Contains(placement);
	}

	// Shows a ready ad; an ad is shown once, then it is no longer ready.
	public static bool Show(Placement placement)
	{
		if (!IsReady(placement))
		{
			return false;
		}
		_ready.Remove(placement);
		shown.Add(placement);
		if (placement == Placement.IronSourceRewardedVideo)
		{
			_videoShowing = true;
		}
		return true;
	}

	// Test control: an ad of this placement has loaded.
	public static void SetReady(Placement placement)
	{
		if (!_ready.Contains(placement))
		{
			_ready.Add(placement);
		}
	}

	// Test control: the rewarded video being shown was watched to the end (nothing without one).
	public static void WatchVideo()
	{
		if (!_videoShowing)
		{
			return;
		}
		_videoShowing = false;
		if (VideoRewarded_Event != null)
		{
			VideoRewarded_Event();
		}
	}
}
