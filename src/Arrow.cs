using System;
using System.Drawing;
using System.Windows.Forms;

namespace Flow
{
	/// <summary>
	/// Draws an arrow in any of the cardinal direction (up, down, left, right).  This
	/// class works with the ArrowGroup class which holds arrows in groups together
	/// </summary>
	public class Arrow : FlowControl, ArrowCtrl, Flashable
	{
		/// <summary>
		/// implements the ArrowCtrl interface ShowHighlight property
		/// </summary>
		public bool ShowHighlight
		{
			get { return highlight; }
			set
			{
				// Repaints only on a real change, so a group can set the flag on every member
				// without triggering extra paints.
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
		/// gets or sets whether the arrow is shown flashing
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
		#region variables
		/// <summary>
		/// the main direction of the arrow
		/// </summary>
		private Direction main;
		/// <summary>
		/// the right-angle direction at the beginning of the arrow, if any; if there
		/// is no right angle at the beginning of the arrow, the main direction and the
		/// start direction are the same.  If the arrow consists of just one straight
		/// line, the start direction becomes none
		/// </summary>
		private Direction start;
		/// <summary>
		/// The right-angle direction at the end of the arrow, if any; if there is no
		/// right angle at the end of the arrow, the main direction and the end direction
		/// are the same.  If the arrow consists of just one straight line, the end
		/// direction becomes none
		/// </summary>
		private Direction end;
		/// <summary>
		/// the ArrowGroup to which this arrow belongs
		/// </summary>
		private ArrowGroup group;
		/// <summary>
		/// whether this arrow has an arrow point on the end
		/// </summary>
		private bool point;
		/// <summary>
		/// whether this arrow as half the standard length
		/// </summary>
		private bool half;
		/// <summary>
		/// reference to the paired arrow guaranteed to be in the opposite direction of 
		/// this one used for collision detection with other arrows
		/// </summary>
		private Arrow pair;
		/// <summary>
		/// length of the arrow without its arrow point (0 if no point) and starting and
		/// ending 45 degree angles (starting and ending directions down())
		/// </summary>
		private int length;
		#endregion
		#region properties
		/// <summary>
		/// gets or sets the containing group
		/// </summary>
		public ArrowGroup Group
		{
			get { return group; }
			set { group = value; }
		}
		/// <summary>
		/// gets or sets whether this arrow has an arrow point
		/// </summary>
		public bool Point
		{
			get { return point; }
			set
			{
				point = value;
				Invalidate();
			}
		}
		/// <summary>
		/// determines whether this arrow becomes through half the normal distance
		/// after the end point
		/// </summary>
		public bool Half
		{
			get { return half; }
			// Setting Half does not resize; it takes effect at the next Length, ChangeDirection or
			// font change.
			set { half = value; }
		}
		/// <summary>
		/// gets/sets the arrow paired with this arrow if there is one
		/// </summary>
		public Arrow Pair
		{
			get { return pair; }
			// Like Half, a new pair only affects size at the next recalculation.
			set { pair = value; }
		}
		/// <summary>
		/// gets or sets the length of the arrow
		/// </summary>
		public int Length
		{
			get { return length; }
			set
			{
				// The pair's size depends on this arrow's length, so both must be recalculated.
				length = value;
				CalculateSize();
				if(pair != null)
					pair.CalculateSize();
			}
		}
		#endregion
		/// <summary>
		/// Constructor.  Creates a straight down arrow with no right angle at the 
		/// beginning or end.
		/// </summary>
		public Arrow() : this(Direction.None, Direction.Down, Direction.None){}
		/// <summary>
		/// Constructor.  Creates an arrow with a right angle at the beginning and
		/// end.  The input parameters should either be all Down or
		/// Up/Down/Up or Down/Up/Down for vertical arrows and Left/Right/Right,
		/// Right/Left/Left, Left/Right/Left, or Right/Left/Right for horizontal
		/// arrows.
		/// </summary>
		/// <param name="start">the direction at the beginning of the arrow</param>
		/// <param name="main">the main vector, i.e., Down</param>
		/// <param name="end">the direction at the end of the arrow</param>
		public Arrow(Direction start, Direction main, Direction end)
		{
			this.main = main;
			this.start = start;
			this.end = end;
			// No size is computed here; it is first set when Length is assigned, the direction
			// changes or the font changes.
			TabStop = false;
			AllowDrop = true;
			ContextMenu = FlowMain.ArrowMenu;
		}
		/// <summary>
		/// Changes the size of the arrow based on its directions
		/// </summary>
		/// <param name="start">the direction at the beginning of the arrow</param>
		/// <param name="main">the main vector, i.e., Down</param>
		/// <param name="end">the direction at the end of the arrow</param>
		public void ChangeDirection(Direction start, Direction main, Direction end)
		{
			this.main = main;
			this.start = start;
			this.end = end;
			CalculateSize();
		}
		/// <summary>
		/// Attaches this arrow to the ArrowCtrl by creating a new ArrowGroup
		/// </summary>
		/// <param name="arrow">the control to group with this arrow</param>
		/// <param name="insert">the handler that inserts statements after the group</param>
		public void Attach(ArrowCtrl arrow, FlowSequence.InsertRequest insert)
		{
			// Group is read right after, so the ArrowGroup constructor must assign itself to this
			// arrow's Group.
			new ArrowGroup(new ArrowCtrl[]{this, arrow});
			Group.ToInsert = insert;
		}
		/// <summary>
		/// Disolves this arrow from its containing arrow group
		/// </summary>
		public void Disolve()
		{
			if(Group != null) Group.Dispose();
		}
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged (e);
			CalculateSize();
		}

		#region graphics
		/// <summary>
		/// Calculates the location and size of the arrow based on its requirements
		/// </summary>
		private void CalculateSize()
		{
			if(main == Direction.Left || main == Direction.Right)
			{	// Horizontal arrow
				// An odd thickness of 2*Pad+1 puts the line on the middle pixel, Pad.
				Height = 2 * FlowMain.Pad + 1;
				// Shortfall of this arrow, and of its pair, below the minimum span (Half or
				// Space). The arrow grows by the larger shortfall, keeping the two lengths'
				// difference intact. With Space 30, length 10 and pair length 5: min 20, min2 25,
				// so this arrow is 35 and the pair is 30.
				int min = (half ? FlowMain.Half : FlowMain.Space) - length;
				int min2 = (pair == null ? 0 : 
					(half ? FlowMain.Half : FlowMain.Space) - pair.length);
				Width = length + Math.Max(0, Math.Max(min,min2));
				// Each bend at the start or end adds Pad for the perpendicular stub.
				if(start != Direction.None) Width += FlowMain.Pad;
				if(end != Direction.None) Width += FlowMain.Pad;
			}
			else
			{	// Vertical arrow
				Width = 2 * FlowMain.Pad + 1;
				int min = (half ? FlowMain.Half : FlowMain.Space) - length;
				int min2 = (pair == null ? 0 : 
					(half ? FlowMain.Half : FlowMain.Space) - pair.length);
				Height = length + Math.Max(0, Math.Max(min,min2));
				if(start != Direction.None) Height += FlowMain.Pad;
				if(end != Direction.None) Height += FlowMain.Pad;
			}
			// For a vertical arrow this is Pad, the column the line is drawn on.
			Center = Width / 2;
		}
		protected override void OnPaint (PaintEventArgs e)
		{
			// Flashing overrides the hover and focus colours.
			DrawSelf(e.Graphics, flash ? Color.DarkOrange : LineColor);
			base.OnPaint (e);
		}
		public override void DrawImage (Graphics grfx)
		{
			// Exported images always use black, whatever the hover, focus or flash state.
			DrawSelf (grfx, Color.Black);
		}
		protected void DrawSelf (Graphics grfx, Color line)
		{
			Pen pen = new Pen (line);
			// All points start at the centre, so any coordinate not moved below keeps the line on
			// the centre line.
			Point[] pts = new Point[]{new Point (Width / 2, Height / 2),
																	new Point (Width / 2, Height / 2),
																	new Point (Width / 2, Height / 2),
																	new Point (Width / 2, Height / 2)};
			// calculate start point
			switch(start)
			{
				case Direction.Up:		pts[0].Y = Height;	break;
				case Direction.Down:	pts[0].Y = 0;		break;
				case Direction.Left:	pts[0].X = Width;	break;
				case Direction.Right:	pts[0].X = 0;		break;
			}
			// calculate bend points
			switch(main)
			{
				case Direction.Up:
					// When a bend exists, the main run stops Pad short of the edge. The -1 keeps
					// the far end inside the last pixel, since coordinates run 0..Height-1. With
					// Height 35 and Pad 4 the run spans 34 to 4.
					pts[0].Y = pts[1].Y = (start == Direction.None ? Height : Height - FlowMain.Pad - 1);
					pts[2].Y = pts[3].Y = (end == Direction.None ? 0 : FlowMain.Pad);
					break;
				case Direction.Down:
					pts[0].Y = pts[1].Y = (start == Direction.None ? 0 : FlowMain.Pad);
					pts[2].Y = pts[3].Y = (end == Direction.None ? Height : Height - FlowMain.Pad - 1);
					break;
				case Direction.Left:
					pts[0].X = pts[1].X = (start == Direction.None ? Width : Width - FlowMain.Pad - 1);
					pts[2].X = pts[3].X = (end == Direction.None ? 0 : FlowMain.Pad);
					break;
				case Direction.Right:
					pts[0].X = pts[1].X = (start == Direction.None ? 0 : FlowMain.Pad);
					pts[2].X = pts[3].X = (end == Direction.None ? Width : Width - FlowMain.Pad - 1);
					break;
			}
			// calculate end
			switch(end)
			{
				case Direction.Up:		pts[3].Y = 0;		break;
				case Direction.Down:	pts[3].Y = Height;	break;
				case Direction.Left:	pts[3].X = 0;		break;
				case Direction.Right:	pts[3].X = Width;	break;
			}

			grfx.DrawLines (pen, pts);
			pen.Dispose ();
			if (point)
			{
				Brush brush = new SolidBrush (line);
				Point[] pg = null;
				// The head points the way the last segment travels: the end direction, or the main
				// direction when there is no end bend.
				switch (end == Direction.None ? main : end)
				{
					case Direction.Down:
						// Tip at the final point, with its base Pad back and Pad to each side. A
						// tip at (4,34) with Pad 4 gives (0,30) and (8,30).
						pg = new Point[]{pts[3],
															new Point (pts[3].X - FlowMain.Pad, pts[3].Y - FlowMain.Pad),
															new Point (pts[3].X + FlowMain.Pad, pts[3].Y - FlowMain.Pad)};
						break;
					case Direction.Up:
						pg = new Point[]{pts[3],
															new Point (pts[3].X - FlowMain.Pad, pts[3].Y + FlowMain.Pad),
															new Point (pts[3].X + FlowMain.Pad, pts[3].Y + FlowMain.Pad)};
						break;
					case Direction.Right:
						pg = new Point[]{pts[3],
															new Point (pts[3].X - FlowMain.Pad, pts[3].Y - FlowMain.Pad),
															new Point (pts[3].X - FlowMain.Pad, pts[3].Y + FlowMain.Pad)};
						break;
					case Direction.Left:
						pg = new Point[]{pts[3],
															new Point (pts[3].X + FlowMain.Pad, pts[3].Y - FlowMain.Pad),
															new Point (pts[3].X + FlowMain.Pad, pts[3].Y + FlowMain.Pad)};
						break;
				}
				// Stays null for Direction.None, in which case no head is drawn.
				if (pg != null)
					grfx.FillPolygon (brush, pg);
				brush.Dispose ();
			}
		}
		#endregion

		#region Drag & Drop
		protected override void OnDragOver (DragEventArgs drgevent)
		{
			base.OnDragOver (drgevent);
			IDataObject iData = drgevent.Data;

			// Only FlowStatement data is accepted, and never onto an arrow inside the dragged
			// statement itself.
			if(iData.GetDataPresent ("Flow.FlowStatement", false))
			{
				FlowStatement fl = iData.GetData("Flow.FlowStatement") as FlowStatement;
				if(fl!=null && !fl.Contains(this))
					if((drgevent.AllowedEffect&DragDropEffects.Copy) != 0
						&& (drgevent.KeyState&(1<<3))!=0)
					{
						// Highlights the whole group as the drop target.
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
			// Clears the group highlight set during DragOver.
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
						// Walks up to the nearest enclosing group that has an insert handler; such
						// a group must exist or Group becomes null and this throws.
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
			// A drop raises no DragLeave, so the highlight is cleared here.
			group.ArrowOnMouseLeave(this, EventArgs.Empty);
		}
		/// <summary>
		/// Pastes the clipboard object after this arrow
		/// </summary>
		public void Paste()
		{
			if(FlowMain.Clipboard != null)
			{
				ArrowGroup a = group;
				while(a.ToInsert == null) a = a.Group;
				// A clone is inserted so the clipboard statement can be pasted again.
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
		#endregion

		/// <summary>
		/// Switches from flashing on or off.  If on, a breakpoint is displayed; if off, no
		/// breakpoint is displayed
		/// </summary>
		/// <param name="on">whether to turn on (true) the breakpoint or off (false)</param>
		public void SwitchFlash(bool on)
		{
			ShowFlash = on;
			// ShowFlash alone affects only this control; the group spreads the state to its other
			// members.
			if(Group != null)
				Group.SwitchFlash(this, on);
		}

		#region event redirectors
		/// <summary>
		/// Explicit interface events forward to the Control events, so the group can subscribe
		/// through ArrowCtrl.
		/// </summary>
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
