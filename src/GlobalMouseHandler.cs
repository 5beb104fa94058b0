/*
 * A message filter that stores the text of each mouse-move message in tmsg.
 */
using System.Windows.Forms;

namespace AutoPasswd {
	public class GlobalMouseHandler : IMessageFilter {
		private const int WM_LBUTTONDOWN = 0x0201;

		private const int WM_MOVE = 0x0003;

		private const int WM_MOUSEMOVE = 0x0200;
		public        int px;
		public        int py;
		public        string tmsg;

		public bool PreFilterMessage(ref Message m) {
			if (m.Msg != WM_LBUTTONDOWN && WM_MOUSEMOVE == m.Msg) // WM_MOUSEMOVE
			{
				tmsg = m.ToString();
			}

			// Returning false lets every message continue to its control, so the filter only
			// observes.
			return false;
		}
	}
}
