/*
 * Checks WorkRest in two ways. Apply stores the track bar and check box values that a new form
 * reads back. The countdown starts a screen lock at the work-to-rest change, and only when rest is
 * enabled.
 */
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AutoPasswd.Tests {
	public class WorkRestTests {
		private const string LockLog = "/tmp/rundll32.log";

		[Fact]
		public void ApplyStoresTheSettingsThatANewFormShows() {
			var form = TestForm.Show(false);
			var work = form.Find<TrackBar>("trackBarWorkTime");
			var rest = form.Find<TrackBar>("trackBarRestTime");
			// value % Maximum + 1 always changes the value: with Maximum 60, a value of 60 becomes
			// 1 and 10 becomes 11.
			work.Value = work.Value % work.Maximum + 1;
			rest.Value = rest.Value % rest.Maximum + 1;
			var boxes  = new[] {"checkBoxEnableRest", "checkBoxScreenLock", "checkBoxDBG2File"};
			var checks = new bool[boxes.Length];
			for (var i = 0; i < boxes.Length; i++) {
				// Each box is flipped, and its new state is kept for comparison after the window
				// is reopened.
				checks[i] = form.Find<CheckBox>(boxes[i]).Checked = !form.Find<CheckBox>(boxes[i]).Checked;
			}

			form.Apply();

			Assert.True(form.IsDisposed);
			var again = TestForm.Show(false);
			Assert.Equal(work.Value, again.Find<TrackBar>("trackBarWorkTime").Value);
			Assert.Equal(work.Value + "", again.Find<TextBox>("textBoxWork").Text);
			Assert.Equal(rest.Value, again.Find<TrackBar>("trackBarRestTime").Value);
			Assert.Equal(rest.Value + "", again.Find<TextBox>("textBoxRest").Text);
			for (var i = 0; i < boxes.Length; i++) {
				Assert.Equal(checks[i], again.Find<CheckBox>(boxes[i]).Checked);
			}

			again.Close();
		}

		[Fact]
		public void CountdownLocksTheScreenAsARestBeginsOnlyWhenRestIsEnabled() {
			var workRest = WorkRest.GetCWorkRestInstance();
			workRest.WorkTime     = 2;
			workRest.RestTime     = 1;
			workRest.IsLockScreen = true;
			foreach (var enabled in new[] {false, true}) {
				workRest.IsEnable = enabled;
				workRest.ResetRest();
				File.Delete(LockLog);
				// With WorkTime 2 and RestTime 1, ResetRest begins 2 seconds of work. At 1 second
				// no lock has started, and by 3.5 seconds the rest and its lock have begun only if
				// rest is enabled.
				Thread.Sleep(1000);
				Assert.False(File.Exists(LockLog));
				Thread.Sleep(2500);
				Assert.Equal(enabled, File.Exists(LockLog));
			}

			// The timer belongs to the shared instance, so disabling and resetting stops it before
			// other tests run.
			workRest.IsEnable = false;
			workRest.ResetRest();
		}
	}
}
