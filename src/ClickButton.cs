using System;
using System.Windows.Forms;

namespace Flow
{
	public class ClickButton : ToolBarButton
	{
		private EventHandler r;
		public event EventHandler Click { add { r+=value; } remove { r-=value; } }

		/// <summary>
		/// Needs at least one Click subscriber, otherwise r is null here.
		/// </summary>
		public void Handle() { r(this, EventArgs.Empty); }
	}
}
