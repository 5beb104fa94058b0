using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoPasswd.Tests {
	/// <summary>
	///     Opens the settings window and reaches its controls by name, as a user sees them.
	/// </summary>
	internal static class TestForm {
		public static FormSettings Show(bool isAdmin) {
			var form = new FormSettings(isAdmin);
			form.Show();
			return form;
		}

		public static T Find<T>(this Form form, string name) where T : Control {
			return (T) form.Controls.Find(name, true)[0];
		}

		public static void Apply(this Form form) {
			form.Find<Button>("buttonApply").PerformClick();
		}
	}
}
