/*
 * Tests the auto-run box through the service record file. An administrator's Apply with the box
 * checked creates the record with the exe path, auto start and a description, and unchecking it
 * removes the record. For a non-administrator, the box is disabled and Apply keeps the record.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace AutoPasswd.Tests {
	public class ServiceHelperTests {
		private const string Service = "/tmp/sc-services/AutoPasswdService";

		[Fact]
		public void AutoRunInstallsTheServiceAndApplyWithoutItRemovesIt() {
			var form = TestForm.Show(true);
			form.Find<CheckBox>("checkBoxBootRst").Checked = true;
			form.Apply();

			var service = File.ReadAllText(Service);
			Assert.Matches(@"binPath= "".*AutoPasswdService\.exe"" /s\n", service);
			Assert.Contains("start= auto\n", service);
			Assert.Contains("description= Auto Passwd Service; DallaLor;\n", service);

			form = TestForm.Show(true);
			Assert.True(form.Find<CheckBox>("checkBoxBootRst").Checked);
			form.Find<CheckBox>("checkBoxBootRst").Checked = false;
			form.Apply();

			Assert.False(File.Exists(Service));
		}

		[Fact]
		public void NonAdministratorCannotRemoveTheService() {
			// Writing the record by hand makes the service look installed, and the finally block
			// deletes it for later tests.
			Directory.CreateDirectory(Path.GetDirectoryName(Service));
			File.WriteAllText(Service, "binPath= AutoPasswdService.exe /s\n");
			try {
				var form = TestForm.Show(false);
				Assert.False(form.Find<CheckBox>("checkBoxBootRst").Enabled);
				form.Apply();

				Assert.True(File.Exists(Service));
			} finally {
				File.Delete(Service);
			}
		}
	}
}
