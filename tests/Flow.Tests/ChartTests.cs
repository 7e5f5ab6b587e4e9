using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace Flow.Tests
{
	/// <summary>
	/// Loops and branches, and the arrows that join the chart.
	/// </summary>
	public class ChartTests
	{
		/// <summary>
		/// Turns cmd into stmt as Edit > Transform does; returns the new statement's test.
		/// </summary>
		public static Test Make(Ui ui, Command cmd, FlowStatement stmt, string test)
		{
			cmd.Focus();
			cmd.Transform(stmt);
			Test t = Ui.Get<Test>(stmt, "test");
			if (test != null) t.TestExpr = (BoolExpr)RunTests.Parse(ui, test);
			return t;
		}

		/// <summary>
		/// The first command of a loop's body or a branch's arm.
		/// </summary>
		public static Command Arm(FlowStatement stmt, string field)
		{
			return (Command)Ui.Get<FlowSequence>(stmt, field).Controls[0].Controls[1];
		}

		/// <summary>
		/// Presses F10 from Start until the program completes; returns the number of steps.
		/// </summary>
		public static int Run(Ui ui)
		{
			RunTests.FromStart(ui);
			for (int n = 1; n < 100; n++)
				if (Ui.Modal(() => ui.Step()).Contains("Information")) return n;
			return -1;
		}

		public static List<T> All<T>(Control c) where T : class
		{
			List<T> list = new List<T>();
			foreach (Control child in c.Controls)
			{
				if (child is T) list.Add(child as T);
				list.AddRange(All<T>(child));
			}
			return list;
		}

		[Fact]
		public void StepsThroughPreAndPostLoops()
		{
			using (Ui ui = new Ui())
			{
				DoubleVar i = (DoubleVar)ui.AddVariable(new DoubleVar("i"));
				Command c1 = RunTests.First(ui);
				c1.Statement = new Assignment(i, RunTests.Parse(ui, "0"));
				Command c2 = RunTests.After(ui, c1, null);
				Command c3 = RunTests.After(ui, c2, null);
				PreLoop pre = new PreLoop();
				Make(ui, c2, pre, "i < 3");
				// The body prints i, then a one-way branch whose arm prints "," and adds 1: each
				// pass starts the body and the arm at their first statements.
				Arm(pre, "body").Statement = new Output(RunTests.List(ui, "i"), false);
				Branch b = new Branch(true);
				Make(ui, RunTests.After(ui, Arm(pre, "body"), null), b, "i >= 0");
				Arm(b, "yesbody").Statement = new Output(RunTests.List(ui, "\",\""), false);
				RunTests.After(ui, Arm(b, "yesbody"), new Assignment(i, RunTests.Parse(ui, "i + 1")));
				PostLoop post = new PostLoop();
				Make(ui, c3, post, "i < 0");
				Arm(post, "body").Statement = new Output(RunTests.List(ui, "\"p\""), false);
				RunTests.After(ui, Arm(post, "body"), new Assignment(i, RunTests.Parse(ui, "i + 10")));

				Run(ui);
				// The pre-test loop stops at 3; the post-test loop's body runs once anyway.
				Assert.Equal("0,1,2,p", RunTests.Console(ui));
				Assert.Equal(13, i.DoubleVal);
			}
		}

		[Fact]
		public void EmptyConditionStopsWithMessage()
		{
			using (Ui ui = new Ui())
			{
				Test t = Make(ui, RunTests.First(ui), new PostLoop(), null);
				t.Focus();
				Assert.Equal(new[] { "Empty Test" }, Ui.Modal(() => ui.Step()));
			}
		}

		[Theory]
		[InlineData(false, 5, 1)]
		[InlineData(false, 1, 2)]
		[InlineData(true, 1, 0)]
		public void StepsThroughTheArmThatTheTestChooses(bool oneway, int x, int y)
		{
			using (Ui ui = new Ui())
			{
				DoubleVar vx = (DoubleVar)ui.AddVariable(new DoubleVar("x"));
				DoubleVar vy = (DoubleVar)ui.AddVariable(new DoubleVar("y"));
				Branch b = new Branch(oneway);
				Make(ui, RunTests.First(ui), b, "x > 3");
				Arm(b, "yesbody").Statement = new Assignment(vy, RunTests.Parse(ui, "1"));
				if (!oneway) Arm(b, "nobody").Statement = new Assignment(vy, RunTests.Parse(ui, "2"));
				vx.DoubleVal = x;
				vy.DoubleVal = 0;
				Run(ui);
				Assert.Equal(y, vy.DoubleVal);
			}
		}

		/// <summary>
		/// Every arrow and label of the chart is in a group from which an insertion can be made.
		/// </summary>
		static void AssertJoined(Ui ui)
		{
			foreach (ArrowCtrl a in All<ArrowCtrl>(ui.Main))
			{
				ArrowGroup g = a.Group;
				while (g != null && g.ToInsert == null) g = g.Group;
				Assert.NotNull(g);
			}
		}

		[Fact]
		public void InsertRemoveAndTransformKeepEveryArrowJoined()
		{
			using (Ui ui = new Ui())
			{
				Command c1 = RunTests.First(ui);
				Command c2 = RunTests.After(ui, c1, null);
				Command c3 = RunTests.After(ui, c2, null);
				Command c4 = RunTests.After(ui, c3, null);
				Make(ui, c1, new PreLoop(), null);
				Make(ui, c2, new PostLoop(), null);
				Make(ui, c3, new Branch(true), null);
				Make(ui, c4, new Branch(), null);
				AssertJoined(ui);

				// Insert at every arrow (double-click does the same through the group), then
				// delete each inserted command again.
				List<ArrowCtrl> arrows = All<ArrowCtrl>(ui.Main);
				int commands = All<CommandStatement>(ui.Main).Count;
				foreach (ArrowCtrl a in arrows)
				{
					((Control)a).Focus();
					ui.Menu("MenuInsertClick");
					Assert.Equal(++commands, All<CommandStatement>(ui.Main).Count);
					// Focus went to the new command: no arrow still shows it.
					Assert.DoesNotContain(All<ArrowCtrl>(ui.Main), x => x.ShowFocus);
				}
				AssertJoined(ui);
				foreach (CommandStatement cs in All<CommandStatement>(ui.Main))
				{
					cs.Controls[1].Focus();
					ui.Menu("MenuDeleteClick");
				}
				Assert.Empty(All<CommandStatement>(ui.Main));
				AssertJoined(ui);
				((Control)ui.Main.Controls[0].Controls[1]).Focus();
				ui.Menu("MenuInsertClick");
				Assert.Single(All<CommandStatement>(ui.Main));
			}
		}

		[Fact]
		public void EmptySequenceJoinsItsEndsForInsertion()
		{
			// With no outside arrows, the start cap's exit inserts before the stop cap.
			FlowSequence seq = new FlowSequence(null, null, null, true);
			((ArrowCtrl)seq.Controls[0].Controls[1]).Insert();
			Assert.Equal(1, seq.Count);
			Assert.IsType<CommandStatement>(seq.Controls[1]);
			// With only an outside back arrow, that arrow is joined to the start cap and inserts.
			ArrowGroup back = new ArrowGroup();
			seq = new FlowSequence(null, back, null, true);
			back.Insert();
			Assert.Equal(1, seq.Count);
			Assert.IsType<CommandStatement>(seq.Controls[1]);
		}

		[Fact]
		public void ArrowMenuInsertsAtTheArrowClicked()
		{
			using (Ui ui = new Ui())
			{
				// The Stop cap's entrance arrow, pressed with the right button for its menu.
				Arrow arrow = (Arrow)ui.Main.Controls[2].Controls[0];
				Ui.Call(arrow, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 2, 2, 0));
				ui.Menu("MenuInsertClick");
				Assert.Equal(2, ui.Main.Count);
				Assert.Same(ui.Main.Controls[2], ui.Focused.Parent);
			}
		}

		[Fact]
		public void PasteOnALabelAfterCopyAndAfterCut()
		{
			using (Ui ui = new Ui())
			{
				DoubleVar n = (DoubleVar)ui.AddVariable(new DoubleVar("n"));
				Command c1 = RunTests.First(ui);
				c1.Statement = new Assignment(n, RunTests.Parse(ui, "1"));
				Command c2 = RunTests.After(ui, c1, null);
				PreLoop loop = new PreLoop();
				Make(ui, c2, loop, null);
				ArrowLabel yes = (ArrowLabel)loop.Controls[0];
				Assert.Equal("Yes", yes.Text);

				c1.Focus();
				ui.Menu("MenuCopyClick");
				yes.Focus();
				ui.Menu("MenuPasteClick");
				Assert.Same(c1.Parent, ui.Main.Controls[1]);
				Assert.Equal("n = 1", Arm(loop, "body").Text);

				c1.Focus();
				ui.Menu("MenuCutClick");
				Assert.Null(c1.Parent.Parent);
				yes.Focus();
				ui.Menu("MenuPasteClick");
				Assert.Equal(3, Ui.Get<FlowSequence>(loop, "body").Count);
				Assert.Equal(1, ui.Main.Count);
			}
		}

		[Fact]
		public void DropMovesAStatementAndCopiesItWithCtrl()
		{
			using (Ui ui = new Ui())
			{
				Command c1 = RunTests.First(ui);
				Command c2 = RunTests.After(ui, c1, null);
				PreLoop loop = new PreLoop();
				Make(ui, c2, loop, null);
				Arrow exit = (Arrow)loop.Controls[loop.Controls.Count - 1];
				DataObject data = new DataObject("Flow.FlowStatement", c1.Parent);
				Ui.Call(exit, "OnDragDrop", new DragEventArgs(data, 8, 0, 0, DragDropEffects.Move | DragDropEffects.Copy, DragDropEffects.Copy));
				Assert.Equal(3, ui.Main.Count);
				Ui.Call(exit, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Move | DragDropEffects.Copy, DragDropEffects.Move));
				Assert.Equal(3, ui.Main.Count);
				Assert.Same(loop, ui.Main.Controls[1]);
				Assert.Same(c1.Parent, ui.Main.Controls[2]);
			}
		}
	}
}
