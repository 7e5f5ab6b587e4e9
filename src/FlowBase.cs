using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace Flow
{
	/// <summary>
	/// Base class for the items in the flow tree (i.e., nodes in
	/// the tree like statements, sequences, arrows, etc.)
	/// </summary>
	public abstract class FlowBase : UserControl, FocusManager
	{
		/// <summary>
		/// the horizontal center line of the item
		/// </summary>
		private int center;
		/// <summary>
		/// Creates a copy of the item
		/// </summary>
		/// <returns>the new item</returns>
		public abstract FlowBase Clone();
		/// <summary>
		/// gets or sets the horizontal center line of the item
		/// </summary>
		public int Center
		{
			get { return center; }
			set { center = value; }
		}
		/// <summary>
		/// Retrieves the singleton Environment object to which this FlowBase belongs.
		/// If there is no environment, null is returned.
		/// </summary>
		public virtual Environment ContainingEnvironment
		{
			get
			{
				// Recursion ends with null at the first parent that is not a FlowBase, so a
				// non-null result needs an override somewhere up the chain.
				FlowBase parent = Parent as FlowBase;
				if (parent == null) return null;
				return (parent.ContainingEnvironment);
			}
		}
		/// <summary>
		/// Writes the basic XML information for this item to the XMLTextWriter
		/// </summary>
		/// <param name="xout">the writer to which to write the XML</param>
		public virtual void WriteXML1(XmlTextWriter xout)
		{
			xout.WriteComment(this.GetType().ToString());
		}
		/// <summary>
		/// The next control in the current diagram to receive focus
		/// </summary>
		public Control NextFocus
		{
			// Focus tracking is handed to the parent, which must implement FocusManager; with no
			// parent, or a parent without it, this throws.
			get { return ((FocusManager)this.Parent).NextFocus; }
			set { ((FocusManager)this.Parent).NextFocus = value; }
		}
		/// <summary>
		/// Draws an image of the FlowBase to the given Graphics context
		/// </summary>
		/// <param name="grfx">the Graphcis context</param>
		public virtual void DrawImage(Graphics grfx)
		{
			GraphicsState state = grfx.Save();
			int x = 0, y = 0;
			// Translations accumulate, so each child is shifted by its offset from the previous
			// visible child; children at (0,10) and (0,40) give shifts of 10 and then 30. Every
			// child must be a FlowBase or the cast throws.
			foreach(FlowBase fb in Controls)
				if(fb.Visible)
				{
					grfx.TranslateTransform(fb.Left - x, fb.Top - y);
					fb.DrawImage(grfx);
					x = fb.Left;
					y = fb.Top;
				}
			// Undoes the accumulated child offsets so the caller's transform is unchanged.
			grfx.Restore(state);
		}
	}
}
