/*
 * Tests the variable list through the main window as a user would: the New Variable dialog is
 * filled in from Ui.Modal's timer, values are typed into a row's value box, and names into its
 * name box. Checks cover what is stored in the environment and what the row's text box then shows.
 * Each test builds its own window and disposes it.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Flow.Tests
{
	public class VariableTests
	{
		/// <summary>
		/// Fills in the New Variable dialog and clicks OK once the timer tick has returned, so an
		/// error box it raises is answered by a later tick.
		/// </summary>
		static void Answer(Form f, string name, int type)
		{
			Ui.Get<TextBox>(f, "tbName").Text = name;
			Ui.Get<ComboBox>(f, "cbType").SelectedIndex = type;
			// Posting the click lets the timer tick return first, so an error box opened during
			// the click is not blocked and a later tick can reach it.
			f.BeginInvoke((MethodInvoker)delegate { Ui.Get<Button>(f, "btnOK").PerformClick(); });
		}

		/// <summary>
		/// Types text into the row's value box and presses Enter; returns the captions of boxes shown.
		/// </summary>
		static List<string> Enter(VarItem row, string text)
		{
			Ui.Get<TextBox>(row, "tbValue").Text = text;
			// Enter is sent as the '\r' character straight to the handler; an empty result means
			// no message box appeared.
			return Ui.Modal(() => Ui.Call(row, "OnValueKeyPress", null, new KeyPressEventArgs('\r')));
		}

		[Fact]
		public void AddVariableMenuAddsRowAndVariable()
		{
			using (Ui ui = new Ui())
			{
				// Type index 2 gives a BoolVar, and looking up "done" finds the variable named
				// "Done".
				Ui.Modal(() => ui.Menu("MenuAddVariableClick"), f => Answer(f, "Done", 2));
				BoolVar v = Assert.IsType<BoolVar>(ui.Env["done"]);
				Assert.Equal("Done", v.Name);
				Assert.Same(v, Assert.IsType<VarItem>(Assert.Single(ui.Vars.Controls)).Variable);
			}
		}

		[Fact]
		public void AddVariableRefusesReservedWordAndStaysOpen()
		{
			using (Ui ui = new Ui())
			{
				Form dlg = null;
				var seen = Ui.Modal(() => ui.Menu("MenuAddVariableClick"), f =>
				{
					// The first modal seen is the dialog, given a refused name; the second is the
					// error box, which is closed, and the dialog is then cancelled later through
					// BeginInvoke.
					if (dlg == null) Answer(dlg = f, "Not", 1);
					else { f.Close(); dlg.BeginInvoke((MethodInvoker)delegate { dlg.DialogResult = DialogResult.Cancel; }); }
				});
				Assert.Equal(new[] { "New Variable", "Error" }, seen);
				Assert.Empty(ui.Vars.Controls);
				Assert.False(ui.Env.Contains("not"));
			}
		}

		[Theory]
		[InlineData(0, "2 * (3 + 4)", "14")]
		[InlineData(1, "\"a\" + \"b\"", "\"ab\"")]
		[InlineData(2, "1 < 2 and not false", "true")]
		public void EnterInValueBoxSetsValue(int type, string text, string shown)
		{
			using (Ui ui = new Ui())
			{
				// The shown text is the value's ToString, so a string keeps its quotes and a bool
				// prints as "true".
				Variable v = ui.AddVariable(type == 0 ? new DoubleVar("v") : type == 1 ? (Variable)new StringVar("v") : new BoolVar("v"));
				VarItem row = (VarItem)ui.Vars.Controls[0];
				Assert.Empty(Enter(row, text));
				Assert.Equal(shown, Ui.Get<TextBox>(row, "tbValue").Text);
				Assert.Equal(shown, v.Value.ToString());
			}
		}

		[Fact]
		public void ValueBoxUndefinedClearsValue()
		{
			using (Ui ui = new Ui())
			{
				DoubleVar v = (DoubleVar)ui.AddVariable(new DoubleVar("n"));
				v.DoubleVal = 3;
				VarItem row = (VarItem)ui.Vars.Controls[0];
				// Entering UNDEFINED empties the value, and the box then shows "Undefined".
				Assert.Empty(Enter(row, "UNDEFINED"));
				Assert.Null(v.Value);
				Assert.Equal("Undefined", Ui.Get<TextBox>(row, "tbValue").Text);
			}
		}

		[Fact]
		public void ValueBoxRefusesWrongTypeWithError()
		{
			using (Ui ui = new Ui())
			{
				DoubleVar v = (DoubleVar)ui.AddVariable(new DoubleVar("n"));
				v.DoubleVal = 3;
				// A string for a number variable raises one Error box and leaves 3 in place.
				Assert.Equal(new[] { "Error" }, Enter((VarItem)ui.Vars.Controls[0], "\"x\""));
				Assert.Equal(3, v.DoubleVal);
			}
		}

		[Fact]
		public void RemovingAVariableWhileScrolledKeepsTheRowsInPlace()
		{
			using (Ui ui = new Ui())
			{
				for (int i = 0; i < 40; i++) ui.AddVariable(new DoubleVar("v" + i));
				ui.Vars.AutoScrollPosition = new System.Drawing.Point(0, 10000);
				Application.DoEvents();
				ui.Vars.Remove(ui.Env["v0"]);
				Application.DoEvents();
				// The rows still run on from the scrolled top, and the first one can be reached.
				int top = ui.Vars.AutoScrollPosition.Y;
				foreach (Control row in ui.Vars.Controls)
				{
					// Each row must start where the one before it ended, beginning at the scroll
					// offset, which is negative while scrolled down.
					Assert.Equal(top, row.Top);
					top = row.Bottom;
				}
				ui.Vars.AutoScrollPosition = new System.Drawing.Point(0, 0);
				Assert.Equal(0, ui.Vars.Controls[0].Top);
			}
		}

		[Fact]
		public void NameBoxRenamesVariable()
		{
			using (Ui ui = new Ui())
			{
				Variable v = ui.AddVariable(new DoubleVar("old"));
				VarItem row = (VarItem)ui.Vars.Controls[0];
				// The padded, mixed-case name is trimmed, and the lookup by "WIDTH" reaches the
				// renamed variable.
				Ui.Get<TextBox>(row, "tbName").Text = " Width ";
				Assert.True((bool)Ui.Call(row, "CheckName"));
				Assert.Equal("Width", v.Name);
				Assert.Same(v, ui.Env["WIDTH"]);
				Assert.False(ui.Env.Contains("old"));
			}
		}
	}
}
