// Stands in for the Brarozo services' connectivity monitor. The internet connection follows
// Application.internetReachability; the Brarozo server is never online, as no such server is here.
// Listeners are kept; with no server and no monitor running, no change is ever reported to them.
using System.Collections.Generic;
using UnityEngine;

public static class InternetConnectionStatus
{
	public interface Listener
	{
		void BrarozoServerOnlineChanged(bool oldBrarozoServerOnline, bool newBrarozoServerOnline);
		void InternetConnectionChanged(bool oldInternetConnection, bool newInternetConnection);
		void InternetReachabilityChanged(NetworkReachability oldInternetReachability, NetworkReachability newInternetReachability);
	}

	private static List<Listener> listeners = new List<Listener>();

	public static void RegisterListener(Listener listener)
	{
		if (!listeners.Contains(listener))
			listeners.Add(listener);
	}

	public static void UnregisterListener(Listener listener)
	{
		listeners.Remove(listener);
	}

	public static bool IsInternetConnection()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static bool IsBrarozoServerOnline()
	{
		return false;
	}
}
