// Stand-in for the AutoPasswd service (AutoPasswdService.exe), whose own code is not in this project.
// It serves IPCClient's pipe: each request line of a connection gets an answer line, the user's id
// (ddd-ddd-ddd) or key, made at random on the first start and kept in user.txt beside it.
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.Cryptography;

namespace AutoPasswd {
	internal static class AutoPasswdService {
		private static void Main() {
			var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "user.txt");
			if (!File.Exists(file)) {
				var random = new Random();
				var key    = new byte[16];
				RandomNumberGenerator.Create().GetBytes(key);
				File.WriteAllLines(file, new[] {
					string.Format("{0:000}-{1:000}-{2:000}", random.Next(1000), random.Next(1000), random.Next(1000)),
					BitConverter.ToString(key).Replace("-", "")
				});
			}

			var user = File.ReadAllLines(file);
			Console.WriteLine("Serving " + IPCClient.PipeName);
			while (true) {
				using (var pipe = new NamedPipeServerStream(IPCClient.PipeName, PipeDirection.InOut)) {
					pipe.WaitForConnection();
					var reader = new StreamReader(pipe);
					var writer = new StreamWriter(pipe) {AutoFlush = true};
					string request;
					while ((request = reader.ReadLine()) != null) {
						writer.WriteLine(request == "GetUserId" ? user[0] : request == "GetUserKey" ? user[1] : "ERROR unknown request");
					}
				}
			}
		}
	}
}
