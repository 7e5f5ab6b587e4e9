/*
 * Stacks a Cap and an Arrow vertically to form a flowchart start or stop statement. A start
 * statement puts the cap above a plain arrow that serves as the exit, and a stop statement puts a
 * pointed arrow above the cap that serves as the entrance. OnLayout sizes the statement to its
 * widest child and the sum of the child heights, centring each child. Execute passes control on
 * from a start, and at a stop first focuses the cap and then reports completion.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Flow
{
	/// <summary>
	/// Represents a start/stop statement in the flowchart
	/// </summary>
	public class CapStatement : FlowStatement
	{
		private Cap cap;
		private Arrow arrow;

		/// <summary>
		/// Creates a new cap statement
		/// </summary>
		public CapStatement(Cap.CapType type)
		{
			SuspendLayout();

			cap = new Cap(type);

			// The order of Controls.Add matters, because OnLayout stacks the children top to
			// bottom in that order.
			if (type == Cap.CapType.Start)
			{
				Controls.Add(cap);
				arrow = new Arrow();
				Controls.Add(arrow);
				exit = arrow;
			}
			else
			{
				arrow = new Arrow();
				arrow.Point = true;
				Controls.Add(arrow);
				Controls.Add(cap);
				entrance = arrow;
			}

			ResumeLayout();
		}
		
		///<inheritdoc/>
		public override FlowBase Clone()
		{
			return new CapStatement(cap.Type);
		}

		///<inheritdoc/>
		protected override void OnLayout(LayoutEventArgs lea)
		{
			base.OnLayout(lea);

			if (Parent == null)
			{
				return;
			}

			Parent.SuspendLayout();

			int yp = 0;
			int w = 0;

			foreach(Control c in Controls)
			{
				w = System.Math.Max(c.Width, w);
				yp += c.Height;
			}

			Width = w;
			Center = Width/2;
			Height = yp;

			yp = 0;

			foreach(Control c in Controls)
			{
				// For example, with a cap 80 wide and an arrow 20 wide, Center is 40 and the
				// arrow's Left is 40 - 10 = 30.
				c.Left = Center - c.Width/2;
				c.Top = yp;
				yp += c.Height;
			}
			
			Parent.ResumeLayout();
		}

		/// <summary>
		/// Execute the statement
		/// </summary>
		/// <param name="focus">Control that will have focus</param>
		public override void Execute(Control focus)
		{
			if (cap.Type == Cap.CapType.Stop)
			{
				// Arriving from the entrance arrow only moves focus onto the cap; the next call
				// shows the completion message.
				if (focus == entrance)
				{
					cap.Focus();
				}
                else
                {
                    MessageBox.Show(this, "Program completed", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
			}
			else
			{
				((FlowSequence)Parent).MoveToNext(this);
			}
		}
	}
}
