using System.Windows.Forms;

namespace Flow
{
	/// <summary>
	/// A FocusManager manages the next focus so that a change
	/// of focus will succeed, even if the current focus will seize focus.
	/// </summary>
	public interface FocusManager
		{
		/// <summary>
		/// The control that should get focus next, even if the current one tries to keep it.
		/// </summary>
		Control NextFocus {get;set;}
		}
}
