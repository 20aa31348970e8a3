// Stands in for the Brarozo services' connectivity monitor. The internet connection follows
// Application.internetReachability; the Brarozo server is never online, as no such server is here.
// With no server and no monitor running, no change is ever reported, so listeners are not kept.
using UnityEngine;

public static class InternetConnectionStatus
{
	public interface Listener
	{
		void BrarozoServerOnlineChanged(bool oldBrarozoServerOnline, bool newBrarozoServerOnline);
		void InternetConnectionChanged(bool oldInternetConnection, bool newInternetConnection);
		void InternetReachabilityChanged(NetworkReachability oldInternetReachability, NetworkReachability newInternetReachability);
	}

	public static void RegisterListener(Listener listener)
	{
	}

	public static void UnregisterListener(Listener listener)
	{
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
