/*
 * Builds sc command lines to query, create, describe and delete a Windows service, then runs each
 * one through RunSc, where a zero exit code means success. When Install or Uninstall fails, sc's
 * captured output becomes the message of an InvalidOperationException.
 */
using System;
using System.Diagnostics;

namespace AutoPasswd {
	public enum ServiceStartType {
		Auto
	}

	public enum ServiceAccount {
		LocalSystem
	}

	/// <summary>
	///     Installs, removes and queries Windows services through the service manager's tool sc
	/// </summary>
	public static class ServiceHelper {
		public static bool CheckServiceInstall(string serviceName) {
			string output;
			// The query succeeds only for an installed service, so the exit code alone answers and
			// the output is ignored.
			return RunSc("query " + serviceName, out output);
		}

		public static void Install(string serviceName, string displayName, string binPath, string description,
			ServiceStartType startType, ServiceAccount account, string[] dependencies) {
			// Quotes in the path are backslash-escaped so that sc reads it as one value. For
			// example, Auto gives "start= auto" and LocalSystem gives "obj= LocalSystem".
			var args = "create " + serviceName + " binPath= \"" + binPath.Replace("\"", "\\\"") + "\" DisplayName= \"" + displayName +
			           "\" start= " + startType.ToString().ToLower() + " obj= " + account;
			if (dependencies != null) {
				// For example, {"A","B"} gives depend= "A/B".
				args += " depend= \"" + string.Join("/", dependencies) + "\"";
			}

			string output;
			// Because || short-circuits, the description is set only after create succeeds, and
			// output holds the text of whichever call failed.
			if (!RunSc(args, out output) || !RunSc("description " + serviceName + " \"" + description + "\"", out output)) {
				throw new InvalidOperationException(output);
			}
		}

		/// <summary>
		///     Removes the service; one that is not installed (error 1060) is no error.
		/// </summary>
		public static void Uninstall(string serviceName) {
			string output;
			if (!RunSc("delete " + serviceName, out output) && !output.Contains("1060")) {
				throw new InvalidOperationException(output);
			}
		}

		private static bool RunSc(string args, out string output) {
			var startInfo = new ProcessStartInfo("sc", args) {
				UseShellExecute        = false,
				CreateNoWindow         = true,
				RedirectStandardOutput = true
			};
			using (var process = Process.Start(startInfo)) {
				// Output is read to the end before WaitForExit, so a full output pipe cannot stall
				// sc.
				output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Trace.WriteLine("sc " + args + ": " + output);
				return process.ExitCode == 0;
			}
		}
	}
}
