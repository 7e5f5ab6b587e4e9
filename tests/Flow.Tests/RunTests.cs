/*
 * Builds small charts in the main window, runs them step by step through the Execute handler, and
 * checks variables, focus, console text and the captions of the boxes raised. The helpers parse
 * text against the window's own environment, reach the chart's first command, and add commands
 * after it with the Sequence transform. Console reads the console text back by reflection. A run
 * begins with FromStart, and each step is a call to Ui.Step.
 */
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Flow.Tests
{
	/// <summary>
	/// Commands and running a chart step by step, as FlowMain joins them.
	/// </summary>
	public class RunTests
	{
		public static Expression Parse(Ui ui, string text)
		{
			// Parsing with ui.Env resolves variable names to the variables added to the window, so
			// the same objects can be checked after a run.
			return new Parser(text, ui.Env).Parse();
		}

		public static ExpressionList List(Ui ui, string text)
		{
			return new Parser(text, ui.Env).ParseList();
		}

		/// <summary>
		/// The statement of the chart's first command (the empty one of a new chart).
		/// </summary>
		public static Command First(Ui ui)
		{
			// Index 1 of the chart is the statement after the Start cap, a CommandStatement in a
			// new chart; its child at index 1 is the command.
			return (Command)ui.Main.Controls[1].Controls[1];
		}

		/// <summary>
		/// Adds a command holding s after cmd, as Edit > Transform > Sequence does.
		/// </summary>
		public static Command After(Ui ui, Command cmd, Statement s)
		{
			cmd.Focus();
			// The Sequence handler leaves the focus on the command it adds, so reading the focused
			// control gives the new command.
			ui.Menu("MenuXSequenceClick");
			Command next = (Command)ui.Focused;
			// A null s leaves the new command empty, as the chart tests use it before transforming
			// it.
			next.Statement = s;
			return next;
		}

		public static string Console(Ui ui)
		{
			Screen screen = ui.Field<IOPanel>("pnlIO").Screen;
			string text = "";
			// Each segment of the screen's private segs list adds its str, then a newline where
			// endl is true: "n is 6" with a line end, then "name? ", gives "n is 6\nname? ".
			foreach (object seg in (ArrayList)typeof(Screen).GetField("segs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen))
			{
				System.Type t = seg.GetType();
				text += (string)t.GetField("str").GetValue(seg) + ((bool)t.GetField("endl").GetValue(seg) ? "\n" : "");
			}
			return text;
		}

		public static void FromStart(Ui ui)
		{
			ui.Main.Controls[0].Focus();
			// Lets the focus change on the Start cap be processed, so the next step starts from
			// there.
			Application.DoEvents();
		}

		[Fact]
		public void StepsThroughAssignmentOutputAndInput()
		{
			using (Ui ui = new Ui())
			{
				DoubleVar n = (DoubleVar)ui.AddVariable(new DoubleVar("n"));
				StringVar s = (StringVar)ui.AddVariable(new StringVar("s"));
				Command c1 = First(ui);
				c1.Statement = new Assignment(n, Parse(ui, "2 * 3"));
				Command c2 = After(ui, c1, new Output(List(ui, "\"n is \", n"), true));
				Command c3 = After(ui, c2, new Input(List(ui, "\"name? \""), s));
				Assert.Equal("n = 2 * 3", c1.Text);
				FromStart(ui);

				// One press leaves the Start cap and the next runs c1, so n is 6 and the focus is
				// on c2.
				ui.Step(2);
				Assert.Equal(6, n.DoubleVal);
				Assert.Same(c2, ui.Focused);
				// These presses print the output line and the prompt; the input then waits with
				// its text box focused.
				ui.Step(2);
				Assert.Equal("n is 6\nname? ", Console(ui));
				TextBox box = ui.Field<IOPanel>("pnlIO").GetFocusedTextBox();
				Assert.NotNull(box);
				box.Text = "Bob";
				// With text in the box, this step completes the input and echoes "Bob" and a line
				// end.
				ui.Step();
				Assert.Equal("Bob", s.StringVal);
				Assert.Equal("n is 6\nname? Bob\n", Console(ui));
				Assert.IsType<Cap>(ui.Focused);
				// Stepping from the Stop cap ends the program with an Information box.
				Assert.Contains("Information", Ui.Modal(() => ui.Step()));
			}
		}

		[Fact]
		public void UndefinedVariableStopsTheCommand()
		{
			using (Ui ui = new Ui())
			{
				DoubleVar n = (DoubleVar)ui.AddVariable(new DoubleVar("n"));
				Command c1 = First(ui);
				c1.Statement = new Output(List(ui, "\"a\", n"), false);
				FromStart(ui);
				ui.Step();
				Assert.Equal(new[] { "Undefined Variable" }, Ui.Modal(() => ui.Step()));
				// The step stays on the command: the next F10 runs it again.
				Assert.Same(c1, ui.Main.NextFocus);
			}
		}

		[Fact]
		public void InvalidNumberKeepsTheInputWaiting()
		{
			using (Ui ui = new Ui())
			{
				DoubleVar n = (DoubleVar)ui.AddVariable(new DoubleVar("n"));
				First(ui).Statement = new Input(List(ui, "\"n?\""), n);
				FromStart(ui);
				ui.Step(2);
				TextBox box = ui.Field<IOPanel>("pnlIO").GetFocusedTextBox();
				box.Text = "abc";
				// "abc" is not a number, so an Error box appears, n stays undefined, and the same
				// input waits; "1e3" then reads as 1000.
				Assert.Equal(new[] { "Error" }, Ui.Modal(() => ui.Step()));
				Assert.Null(n.Value);
				box.Text = "1e3";
				ui.Step();
				Assert.Equal(1000, n.DoubleVal);
				Assert.Equal("n?1000\n", Console(ui));
			}
		}

		/// <summary>
		/// Fills the command dialog (kind is the radio button's field) and clicks OK once the
		/// timer tick has returned, so an error box it raises is answered by a later tick.
		/// </summary>
		public static void Fill(Form f, string kind, string var, string text)
		{
			Ui.Get<RadioButton>(f, kind).Checked = true;
			if (var != null) Ui.Get<ComboBox>(f, "cbVar").SelectedItem = var;
			Ui.Get<TextBox>(f, "tbExpr").Text = text;
			f.BeginInvoke((MethodInvoker)delegate { Ui.Get<Button>(f, "btnOK").PerformClick(); });
		}

		[Fact]
		public void CommandDialogMakesEachStatementAndRefusesMismatch()
		{
			using (Ui ui = new Ui())
			{
				ui.AddVariable(new DoubleVar("n"));
				Command cmd = First(ui);
				cmd.Focus();
				string[] kinds = { "rbAssign", "rbOutput", "rbInput" };
				string[] texts = { "n = n + 1", "Output line: \"x\", n", "Input n: \"n?\"" };
				for (int i = 0; i < 3; i++)
				{
					cmd.Focus();
					// The lambda reads i within the same pass, because Modal returns only once the
					// dialog has closed.
					Ui.Modal(() => ui.Menu("MenuContentsClick"), f => Fill(f, kinds[i], "n", i == 0 ? "n + 1" : i == 1 ? "\"x\", n" : "\"n?\""));
					Assert.Equal(texts[i], cmd.Text);
				}
				// A text value for a number, then Cancel: refused, and the command is unchanged.
				cmd.Focus();
				Form dlg = null;
				bool stayed = false;
				// The first tick fills the dialog with a text for the number n. The Error box from
				// OK is seen on a later tick, which closes it, records whether the dialog is still
				// shown, and then closes the dialog.
				var seen = Ui.Modal(() => ui.Menu("MenuContentsClick"), f => {
					if (dlg == null) Fill(dlg = f, "rbAssign", "n", "\"a\"");
					else { f.Close(); stayed = dlg.Visible; dlg.BeginInvoke((MethodInvoker)dlg.Close); }
				});
				Assert.Equal(new[] { "Edit Command", "Error" }, seen);
				Assert.True(stayed);
				Assert.Equal(texts[2], cmd.Text);
			}
		}

		[Fact]
		public void ResetClearsValuesAndConsole()
		{
			using (Ui ui = new Ui())
			{
				DoubleVar n = (DoubleVar)ui.AddVariable(new DoubleVar("n"));
				First(ui).Statement = new Output(List(ui, "1"), true);
				// n is given a value first, so the check after Reset shows that Reset made it
				// undefined.
				n.DoubleVal = 4;
				FromStart(ui);
				ui.Step(2);
				Assert.Equal("1\n", Console(ui));
				ui.Menu("MenuResetClick");
				Assert.Null(n.Value);
				Assert.Equal("", Console(ui));
				Assert.IsType<Cap>(ui.Focused);
			}
		}

		[Fact]
		public void RemoveVariableClearsTheCommandsUsingIt()
		{
			using (Ui ui = new Ui())
			{
				DoubleVar n = (DoubleVar)ui.AddVariable(new DoubleVar("n"));
				DoubleVar m = (DoubleVar)ui.AddVariable(new DoubleVar("m"));
				Command c1 = First(ui);
				c1.Statement = new Assignment(m, Parse(ui, "n + 1"));
				// Transforming the empty command leaves the focus on the new loop's test.
				After(ui, c1, null).Transform(new PreLoop());
				Test test = (Test)ui.Focused;
				test.TestExpr = (BoolExpr)Parse(ui, "n < 3");
				// A click on the row puts the focus in its name box.
				Ui.Get<TextBox>(ui.Vars.Controls[0], "tbName").Focus();
				Assert.Same(n, ui.Vars.GetFocusedVariable());
				// Removing n clears both the assignment and the test that use it, leaving only m's
				// row.
				Ui.Modal(() => ui.Menu("MenuRemoveVariableClick"), f => f.DialogResult = DialogResult.OK);
				Assert.Null(c1.Statement);
				Assert.Null(test.TestExpr);
				Assert.False(ui.Env.Contains("n"));
				Assert.Single(ui.Vars.Controls);
			}
		}
	}
}
