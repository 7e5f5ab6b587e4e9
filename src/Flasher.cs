/*
 * Flashes a Flashable target on and off every 250 ms. A static table of tick counts keyed by
 * target means repeated requests reuse one running timer.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Flow {
	public class Flasher {
		protected Flashable flash;
		protected static Hashtable flashes = new Hashtable();

		public Flasher(Flashable flash) {
			this.flash = flash;
		}
		public void Flash() {
			if (flashes.Contains(flash)) {
				// Restarts the sequence but keeps the current on/off parity, so 3 becomes 1 and 2
				// becomes 0.
				flashes[flash] = (int)flashes[flash] % 2;
			} else {
				Timer t = new Timer();
				t.Interval = 250;
				t.Tick += new EventHandler(OnTick);
				flashes[flash] = 0;
				OnTick(t, EventArgs.Empty);
				t.Start();
			}
		}
		protected void OnTick(object sender, EventArgs e) {
			int i = (int)flashes[flash];
			flash.SwitchFlash(i % 2 == 0);
			if (i >= 3) {
				((Timer)sender).Stop();
				flashes.Remove(flash);
			} else {
				flashes[flash] = i + 1;
			}
		}
	}
}
