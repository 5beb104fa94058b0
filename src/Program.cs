/*
 * Starts the app: turns on file tracing when the stored debug flag is set, adds the global mouse
 * message filter, starts the work/rest countdown, and opens the settings window knowing whether
 * the user is an administrator.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;

namespace AutoPasswd {
	/// <summary>
	///     Start of the program
	/// </summary>
	internal static class Program {
		[STAThread]
		private static void Main() {
			var workRest = WorkRest.GetCWorkRestInstance();
			if (workRest.IsDebug2File) {
				// The log sits beside the executable, and AutoFlush writes each trace line at
				// once.
				Trace.Listeners.Add(new TextWriterTraceListener(Path.Combine(Application.StartupPath, "AutoPasswd.log")));
				Trace.AutoFlush = true;
			}

			Application.AddMessageFilter(new GlobalMouseHandler());
			workRest.ResetRest();
			var isAdmin = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
			Application.Run(new FormSettings(isAdmin));
		}
	}
}
