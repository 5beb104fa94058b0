using System.Diagnostics;
using System.Threading;
using Microsoft.Win32;

namespace AutoPasswd {
	/// <summary>
	///     The stored work/rest settings and the work/rest countdown
	/// </summary>
	public class WorkRest {
		private const  string   KeyPath = @"Software\AutoPasswd";
		private static WorkRest instance;
		private readonly Timer  timer;
		private        bool     isResting;

		private WorkRest() {
			timer = new Timer(TimerTick);
		}

		public static WorkRest GetCWorkRestInstance() {
			if (instance == null) {
				instance = new WorkRest();
			}

			return instance;
		}

		public int RestTime {
			get { return Read("RestTime", 5); }
			set { Write("RestTime", value); }
		}

		public int WorkTime {
			get { return Read("WorkTime", 10); }
			set { Write("WorkTime", value); }
		}

		public bool IsEnable {
			get { return Read("IsEnable", 0) != 0; }
			set { Write("IsEnable", value ? 1 : 0); }
		}

		public bool IsLockScreen {
			get { return Read("IsLockScreen", 0) != 0; }
			set { Write("IsLockScreen", value ? 1 : 0); }
		}

		public bool IsDebug2File {
			get { return Read("IsDebug2File", 0) != 0; }
			set { Write("IsDebug2File", value ? 1 : 0); }
		}

		/// <summary>
		///     Stops the running period and, when rest is enabled, begins a work period of WorkTime seconds.
		/// </summary>
		public void ResetRest() {
			lock (timer) {
				timer.Change(Timeout.Infinite, Timeout.Infinite);
				isResting = true; // so that the first tick begins work
				if (IsEnable) {
					TimerTick(null);
				}
			}
		}

		// Each period's end begins the other: work ends in a rest of RestTime seconds, locking the
		// screen first when set, and a rest ends in work of WorkTime seconds.
		private void TimerTick(object state) {
			lock (timer) {
				isResting = !isResting;
				var seconds = isResting ? RestTime : WorkTime;
				Trace.WriteLine((isResting ? "Rest:" : "Work:") + seconds);
				if (isResting && IsLockScreen) {
					Process.Start("rundll32", "user32.dll,LockWorkStation");
				}

				timer.Change(seconds * 1000, Timeout.Infinite);
			}
		}

		private static int Read(string name, int defaultValue) {
			using (var key = Registry.CurrentUser.CreateSubKey(KeyPath)) {
				return (int) key.GetValue(name, defaultValue);
			}
		}

		private static void Write(string name, int value) {
			using (var key = Registry.CurrentUser.CreateSubKey(KeyPath)) {
				key.SetValue(name, value);
			}
		}
	}
}
