/*
 * Checks that GlobalMouseHandler lets a mouse move and a later message through by returning false,
 * and that tmsg keeps the move's text and is not replaced by the second message.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace AutoPasswd.Tests {
	public class GlobalMouseHandlerTests {
		[Fact]
		public void KeepsTheTextOfAMouseMoveAndLetsEveryMessageThrough() {
			var handler = new GlobalMouseHandler();
			var move    = Message.Create(IntPtr.Zero, 0x0200, IntPtr.Zero, new IntPtr(0x00140010));
			var click   = Message.Create(IntPtr.Zero, 0x0201, IntPtr.Zero, IntPtr.Zero);

			Assert.False(handler.PreFilterMessage(ref move));
			Assert.Equal(move.ToString(), handler.tmsg);
			Assert.False(handler.PreFilterMessage(ref click));
			Assert.Equal(move.ToString(), handler.tmsg);
		}
	}
}
