/*
 * Holds a longitude/latitude pair and logs a two-line warning that the plugin does nothing on this
 * platform, naming the method that asked for the warning.
 */
using UnityEngine;
using System.Reflection;
using System.Diagnostics;

namespace SponsorPay
{
	public class SPLocation
	{
		public double Long { get; set; }
		public double Lat { get; set; }

		public SPLocation ()
		{

		}
	}

	public class SPUtils
	{
		public SPUtils ()
		{

		}
		 public static void printWarningMessage()
		 {
			UnityEngine.Debug.Log("WARNING: SponsorPay plugin is not available on this platform.");
			UnityEngine.Debug.Log("WARNING: the \"" + GetMethodName() + "\" method does not do anything");
		}

		private static string GetMethodName()
		{
			StackTrace stackTrace = new StackTrace();	// get call stack
			// Frame 0 is GetMethodName and frame 1 is printWarningMessage, so frame 2 is whoever
			// called printWarningMessage.
			StackFrame stackFrame = stackTrace.GetFrame(2);  // get calling method name
			return stackFrame.GetMethod().Name;
		}
	}
}
