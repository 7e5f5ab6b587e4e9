/*
 * Lines up each FlowBase child so its Center point sits on the visible midline, and on a mouse
 * click gives focus to NextFocus when one is set.
 */
using System;
using System.Windows.Forms;

namespace Flow
{
	public class FlowPanel : Panel, FocusManager
	{
		Control next=null;
		public Control NextFocus {
			get { return next; } set { next=value; }
		}

		protected override void OnLayout(LayoutEventArgs levent) {
			base.OnLayout (levent);

			int w=VScroll ? SystemInformation.VerticalScrollBarWidth : 0;
			int r=(Width-w)/2;
			foreach (FlowBase p in Controls) {
				// A child that cannot be centered is pinned left or right instead; e.g. width 200
				// with no scroll bar and a child 100 wide with Center 30 gives Left 70.
				if (p.Center>r)
					p.Left=AutoScrollPosition.X;
				else if (p.Width-p.Center>r)
					p.Left=AutoScrollPosition.X+Math.Max(0, Width-w-p.Width-3);
				else
					p.Left=AutoScrollPosition.X+r-p.Center;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown (e);
			if (next!=null) next.Focus();
		}
	}
}
