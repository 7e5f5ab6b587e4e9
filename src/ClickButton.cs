using System;
using System.Windows.Forms;

namespace Flow
{
	public class ClickButton : ToolBarButton
	{
		private EventHandler click;
		public event EventHandler Click { add { click+=value; } remove { click-=value; } }

		/// <summary>
		/// Needs at least one Click subscriber, otherwise click is null here.
		/// </summary>
		public void Handle() { click(this, EventArgs.Empty); }
	}
}
