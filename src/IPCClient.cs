using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;

namespace AutoPasswd {
	/// <summary>
	///     Client of the AutoPasswd service: one request line and one answer line over a named pipe
	/// </summary>
	public class IPCClient {
		public const string PipeName = "AutoPasswdService";
		private NamedPipeClientStream pipe;
		private StreamReader          reader;
		private StreamWriter          writer;

		/// <summary>
		///     Connects to the service; when none answers the client stays unconnected.
		/// </summary>
		public void ConnectServer() {
			try {
				var client = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut);
				client.Connect(1000);
				pipe   = client;
				reader = new StreamReader(pipe);
				writer = new StreamWriter(pipe) {AutoFlush = true};
			} catch (Exception ex) {
				Trace.WriteLine("ConnectServer:" + ex.Message);
			}
		}

		public bool IsIPCSrvMode() {
			return pipe != null && pipe.IsConnected;
		}

		public string GetUserKey() {
			return Request("GetUserKey");
		}

		public string GetUserId() {
			return Request("GetUserId");
		}

		private string Request(string request) {
			if (!IsIPCSrvMode()) {
				return null;
			}

			writer.WriteLine(request);
			return reader.ReadLine();
		}
	}
}
