using System;
using System.Drawing;
using System.Windows.Forms;

namespace Flow
{
	/// <summary>
	/// Adds the ability to be highlighted to the FlowBase class
	/// </summary>
	public abstract class FlowControl : FlowBase
	{
		#region members
		/// <summary>
		/// flag to indicate whether or not this control is highlighted (i.e., has
		/// the mouse over it)
		/// </summary>
		protected bool highlight = false;
		/// <summary>
		/// flag to indicate whether or not this control is focused via key press
		/// </summary>
		protected bool focus = false;
		#endregion

		/// <summary>
		/// ctor - Allow control to be redrawn on resize
		/// </summary>
		public FlowControl()
		{
			// Drawing depends on Width and Height, so the whole control must repaint whenever it
			// is resized.
			ResizeRedraw = true;
		}
		/// <summary>
		/// Performs a shallow copy of all of the FlowControl's member variables to a new
		/// FlowControl
		/// </summary>
		/// <returns>the new FlowControl</returns>
		public override FlowBase Clone()
		{
			// Shallow copy: reference fields, including those inherited from Control, refer to the
			// same objects as the original's.
			return (FlowBase)this.MemberwiseClone();
		}
		/// <summary>
		/// Determines the color of the control's borders based on its state
		/// </summary>
		public Color LineColor
		{
			get
			{
				// Hover takes precedence over focus for the border only; text and fill follow
				// focus alone.
				if(highlight) return Color.PowderBlue;
				else if(focus) return Color.MediumBlue;
				else return Color.Black;
			}
		}
		/// <summary>
		/// Determines the color of the control's text based on its state
		/// </summary>
		public Color TextColor
		{
			get
			{
				return (focus ? Color.White : Color.Black);
			}
		}
		/// <summary>
		/// Determines the fill color of the control based on its focus state
		/// </summary>
		public Color InnerColor
		{
			get
			{
				return (focus ? Color.SteelBlue : Color.White);
			}
		}
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);
			highlight = true;
			Invalidate();
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			highlight = false;
			Invalidate();
		}
		/// <summary>
		/// A click on a control focuses it, whichever button, so that the menus act on it.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
		}
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Records this control with the focus manager before repainting in the focused
			// colours.
			NextFocus = this;
			focus = true;
			Invalidate();
		}
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			focus = false;
			Invalidate();
		}
	}
}
