using System;
using System.Drawing;
using System.Windows.Forms;

namespace Flow
{
	/// <summary>
	/// Describes a Yes vs No label for drawing over an arrow coming out of a
	/// diamond inquiry and coordinates in an arrow group
	/// </summary>
	public class ArrowLabel : FlowControl, ArrowCtrl, Flashable
	{
		private ArrowGroup group;
		public ArrowGroup Group
		{
			get { return group; }
			set { group = value; }
		}
		/// <summary>
		/// implements the ArrowCtrl interface ShowHighlight property
		/// </summary>
		public bool ShowHighlight
		{
			get { return highlight; }
			set
			{
				if(highlight != value)
				{
					highlight = value;
					Invalidate();
				}
			}
		}
		/// <summary>
		/// implements the ArrowCtrl interface ShowFocus property
		/// </summary>
		public bool ShowFocus
		{
			get { return focus; }
			set
			{
				if(focus != value)
				{
					focus = value;
					Invalidate();
				}
			}
		}
		/// <summary>
		/// Implements the Flashable interface so that arrows can flash as directed by
		/// breakpoints
		/// </summary>
		private bool flash = false;
		/// <summary>
		/// gets or sets whether the label is shown flashing
		/// </summary>
		public bool ShowFlash
		{
			get { return flash; }
			set
			{
				if(flash != value)
				{
					flash = value;
					Invalidate();
				}
			}
		}
		public ArrowLabel(bool dir)
		{
			// true gives "Yes" and false gives "No".
			if(dir) Text = "Yes"; else Text = "No";
			TabStop = false;
			AllowDrop = true;
			ContextMenu = FlowMain.ArrowMenu;
		}
		public void Attach(ArrowCtrl arrow, FlowSequence.InsertRequest insert)
		{
			new ArrowGroup(new ArrowCtrl[]{this, arrow});
			Group.ToInsert = insert;
		}
		public void Disolve()
		{
			if(Group != null) Group.Dispose();
		}
		public void Paste()
		{
			if(FlowMain.Clipboard != null)
			{
				ArrowGroup a = group;
				while(a.ToInsert == null) a = a.Group;
				a.ToInsert((FlowStatement)FlowMain.Clipboard.Clone());
			}
		}
		/// <summary>
		/// Inserts a new statement after this arrow
		/// </summary>
		public void Insert()
		{
			ArrowGroup a = group;
			while(a.ToInsert == null) a = a.Group;
			a.ToInsert(new CommandStatement());
		}
		/// <summary>
		/// Calculates the size of the label based on its text and font
		/// </summary>
		private void CalculateSize()
		{
			// Without a parent nothing is sized; the size is computed at the next font change
			// after the label is placed.
			if(Parent == null) return;
			Graphics gr = CreateGraphics();
			SizeF size = gr.MeasureString(Text, Font);
			// Suspending the parent makes it lay out once for both the width and height change
			// rather than after each.
			Parent.SuspendLayout();
			// Adding 0.5 rounds to nearest: a measured 23.6 becomes 24, and 23.4 becomes 23.
			Width = (int)(size.Width + 0.5);
			// The horizontal centre used to line the label up with its arrow.
			Center = Width / 2;
			Height = (int)(size.Height + 0.5);
			Parent.ResumeLayout();
			// Graphics from CreateGraphics must be disposed once measuring is done.
			gr.Dispose();
		}
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged (e);
			CalculateSize();
		}

		#region graphics
		protected override void OnPaint(PaintEventArgs pea)
		{
			// Flashing overrides the hover and focus colours.
			DrawSelf(pea.Graphics, flash ? Color.DarkOrange : LineColor);
			base.OnPaint(pea);
		}
		public override void DrawImage(Graphics grfx)
		{
			DrawSelf(grfx, Color.Black);
		}
		protected void DrawSelf(Graphics grfx, Color line)
		{
			Brush brush = new SolidBrush(line);
			StringFormat format = new StringFormat();
			format.Alignment = format.LineAlignment = StringAlignment.Near;
			// The layout box is one pixel larger than the control, so a size rounded down from the
			// measurement does not cut the text off.
			grfx.DrawString(Text, Font, brush, new Rectangle(0, 0, Width+1, Height+1), format);
			brush.Dispose();
			format.Dispose();
		}
		#endregion

		#region Drag & Drop
		protected override void OnDragOver (DragEventArgs drgevent)
		{
			base.OnDragOver (drgevent);
			IDataObject iData = drgevent.Data;

			if(iData.GetDataPresent ("Flow.FlowStatement", false))
			{
				FlowStatement fl = iData.GetData("Flow.FlowStatement") as FlowStatement;
				// Same rules as Arrow: statements only, never into themselves, and Ctrl copies.
				if(fl!=null && !fl.Contains(this))
					if((drgevent.AllowedEffect&DragDropEffects.Copy) != 0
						&& (drgevent.KeyState&(1<<3))!=0)
					{
						group.ArrowOnMouseEnter(this, EventArgs.Empty);
						drgevent.Effect = DragDropEffects.Copy;
						return;
					}
					else if((drgevent.AllowedEffect&DragDropEffects.Move) != 0)
					{
						group.ArrowOnMouseEnter(this, EventArgs.Empty);
						drgevent.Effect = DragDropEffects.Move;
						return;
					}
			}
			drgevent.Effect = DragDropEffects.None;
		}
		protected override void OnDragLeave (EventArgs e)
		{
			base.OnDragLeave (e);
			group.ArrowOnMouseLeave(this, EventArgs.Empty);
		}
		protected override void OnDragDrop (DragEventArgs drgevent)
		{
			base.OnDragDrop (drgevent);
			IDataObject iData = drgevent.Data;

			if(iData.GetDataPresent("Flow.FlowStatement", false))
			{
				FlowStatement fl;
				if((fl = iData.GetData("Flow.FlowStatement") as FlowStatement) != null)
				{
					if((drgevent.AllowedEffect&DragDropEffects.Copy) != 0
						&& (drgevent.KeyState&(1<<3))!=0)
					{
						ArrowGroup g = group;
						while(g.ToInsert == null) g = g.Group;
						g.ToInsert((FlowStatement)fl.Clone());
					}
					else if((drgevent.AllowedEffect&DragDropEffects.Move) != 0)
					{
						// Taken out of its old place first so the statement is never in two
						// places.
						fl.Remove();
						ArrowGroup g = group;
						while(g.ToInsert == null) g = g.Group;
						g.ToInsert(fl);
					}
				}
			}
			// A drop raises no DragLeave, so the group highlight is cleared here.
			group.ArrowOnMouseLeave(this, EventArgs.Empty);
		}
		#endregion

		/// <summary>
		/// Switches from flashing on or off.  If on, a breakpoint is displayed; if off, no
		/// breakpoint is displayed
		/// </summary>
		/// <param name="on">whether to turn on (true) the breakpoint or off (false)</param>
		public void SwitchFlash(bool on)
		{
			ShowFlash = on;
			// The group spreads the flash state to its other members.
			if(Group != null)
				Group.SwitchFlash(this, on);
		}

		#region event redirectors
		event System.EventHandler ArrowCtrl.MouseEnter
		{
			add { MouseEnter += value; }
			remove { MouseEnter -= value; }
		}

		event System.EventHandler ArrowCtrl.MouseLeave
		{
			add { MouseLeave += value; }
			remove { MouseLeave -= value; }
		}

		event System.EventHandler ArrowCtrl.GotFocus
		{
			add { GotFocus += value; }
			remove { GotFocus -= value; }
		}

		event System.EventHandler ArrowCtrl.LostFocus
		{
			add { LostFocus += value; }
			remove { LostFocus -= value; }
		}

		event System.EventHandler ArrowCtrl.DoubleClick
		{
			add { DoubleClick += value; }
			remove { DoubleClick -= value; }
		}
		#endregion
	}
}
