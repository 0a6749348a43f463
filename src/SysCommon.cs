/*
 * Platform helpers. Sutup caps the frame rate at 30 and keeps the screen awake.
 * IsPackageAppPresent gets the installed packages from the Android package manager and checks
 * whether any package name equals the given one.
 */
using System;
using UnityEngine;

public static class SysCommon 
{
	public static void Sutup()
	{
		Application.targetFrameRate = 30;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	public static bool IsPackageAppPresent(string package)
	{
		bool result = false;

		// Only the UnityPlayer class handle is inside the using block; the other Java objects are
		// not disposed here.
		using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			var pckManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
			var installedPackages = pckManager.Call<AndroidJavaObject>("getInstalledPackages", 0);

			int packageCount = installedPackages.Call<int>("size");

			for (int i = 0; i < packageCount; i++)
			{
				var pckInfo = installedPackages.Call<AndroidJavaObject>("get", i);
				string packageName = pckInfo.Get<string>("packageName");

				// A CompareTo result of 0 means the names match; the loop stops at the first match
				// and returns false if none is found.
				if (packageName.CompareTo(package) == 0)
				{
					result = true;
					break;
				}
			}
		}

		return result;
	}
}
