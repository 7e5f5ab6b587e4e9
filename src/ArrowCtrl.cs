using System;
using System.Windows.Forms;

namespace Flow
{
	/// <summary>
	/// This is the interface of a control representing an arrow in a
	/// flow sequence.
	/// </summary>
	public interface ArrowCtrl
		{
		/// <summary>
		/// The group this arrow belongs to. It can be reassigned.
		/// </summary>
		ArrowGroup Group {get;set;}
		bool ShowHighlight {get;set;}
		bool ShowFocus {get;set;}
		bool ShowFlash {get;set;}
		/// <summary>
		/// Joins the given arrow to this one. The insert request says what flow sequence insertion
		/// goes with it.
		/// </summary>
		void Attach (ArrowCtrl arrow, FlowSequence.InsertRequest insert);
		void Disolve();
		void Paste();
		void Insert();

		// These are mouse/focus events for arrows
		event EventHandler MouseEnter;
		event EventHandler MouseLeave;
		event EventHandler GotFocus;
		event EventHandler LostFocus;
		event EventHandler DoubleClick;
		}
}
