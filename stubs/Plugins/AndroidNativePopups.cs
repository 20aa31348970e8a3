// Stands in for the "Android Native Popups" plug-in (TheNextFlow), which shows native Android toasts and dialogs.
// A device stand-in: no Android here, so it writes what it would show with Debug.Log.
using UnityEngine;

namespace TheNextFlow.UnityPlugins
{
	public static class AndroidNativePopups
	{
		public static void OpenToast(string message)
		{
			Debug.Log("Toast: " + message);
		}
	}
}
