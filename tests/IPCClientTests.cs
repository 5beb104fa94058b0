/*
 * Tests how the settings window uses the pipe service. With the service running, the form shows
 * the id from user.txt and a QR code whose JSON holds the id and key. With no service, the client
 * stays unconnected and both requests return null.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LitJson;
using Xunit;
using ZXing;

namespace AutoPasswd.Tests {
	public class IPCClientTests {
		[Fact]
		public void LoadShowsTheUserIdAndQrCodeOfTheService() {
			var service = Process.Start(new ProcessStartInfo("mono", "AutoPasswdService.exe") {
				UseShellExecute        = false,
				RedirectStandardOutput = true
			});
			try {
				// The service's first output line comes after it has written user.txt, so the file
				// can then be read.
				service.StandardOutput.ReadLine();
				var user = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "user.txt"));

				var form = TestForm.Show(false);

				Assert.Equal(user[0], form.Find<Label>("labelUserIdValue").Text);
				var qrCode = new BarcodeReader().Decode((Bitmap) form.Find<PictureBox>("pictureBoxQrCode").Image);
				var json   = JsonMapper.ToObject(qrCode.Text);
				Assert.Equal(user[0], (string) json["user_id"]);
				Assert.Equal(user[1], (string) json["user_key"]);
				form.Close();
			} finally {
				service.Kill();
				service.WaitForExit();
			}
		}

		[Fact]
		public void WithNoServiceTheClientStaysUnconnected() {
			var client = new IPCClient();
			client.ConnectServer();

			Assert.False(client.IsIPCSrvMode());
			Assert.Null(client.GetUserId());
			Assert.Null(client.GetUserKey());
		}
	}
}
