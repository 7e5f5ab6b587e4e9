/*
 * Saves a chart through the form's SaveTo, reopens it through OpenFrom and checks that the
 * variables, statements, Extended flag and window title come back, and that a reopened chart still
 * runs. Also checks that bad files and newer versions leave or replace the current chart as the
 * dialogs are answered, and that New asks to save first. Each file lives in the temp directory
 * under a fixed prefix.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Flow.Tests
{
	/// <summary>
	/// Charts on disk, through FlowMain's own save and open code.
	/// </summary>
	public class FileTests
	{
		static string Temp(string name)
		{
			// The name is fixed, so a rerun overwrites the same file.
			return Path.Combine(Path.GetTempPath(), "flow-test-" + name);
		}

		/// <summary>
		/// A chart with every kind of statement, nested, filled and empty.
		/// </summary>
		static void Build(Ui ui)
		{
			// Variables n, s, b in this order, which reopening must keep. Then an assignment, an
			// output with escaped quotes, an input, a pre-test loop holding a two-way branch, an
			// empty post-test loop, a one-way branch and a last empty command.
			DoubleVar n = (DoubleVar)ui.AddVariable(new DoubleVar("n"));
			StringVar s = (StringVar)ui.AddVariable(new StringVar("s"));
			ui.AddVariable(new BoolVar("b"));
			Command c1 = RunTests.First(ui);
			c1.Statement = new Assignment(n, RunTests.Parse(ui, "(n + 1) * 2"));
			Command c2 = RunTests.After(ui, c1, new Output(RunTests.List(ui, "\"a \\\"q\\\"\", n"), false));
			Command c3 = RunTests.After(ui, c2, new Input(RunTests.List(ui, "\"s?\""), s));
			Command c4 = RunTests.After(ui, c3, null);
			Command c5 = RunTests.After(ui, c4, null);
			Command c6 = RunTests.After(ui, c5, null);
			RunTests.After(ui, c6, null);
			PreLoop pre = new PreLoop();
			ChartTests.Make(ui, c4, pre, "n < 10 and not b");
			Branch two = new Branch();
			ChartTests.Make(ui, ChartTests.Arm(pre, "body"), two, "s = \"x\"");
			ChartTests.Arm(two, "nobody").Statement = new Assignment(s, RunTests.Parse(ui, "s + \"y\""));
			ChartTests.Make(ui, c5, new PostLoop(), null);
			ChartTests.Make(ui, c6, new Branch(true), "b");
		}

		static void Save(Ui ui, string file, bool ext)
		{
			// ext goes to SaveTo as its second argument; only the extended save writes the gif
			// image element.
			Ui.Call(ui.Form, "SaveTo", file, ext);
		}

		static string[] Open(Ui ui, string file)
		{
			return Ui.Modal(() => Ui.Call(ui.Form, "OpenFrom", file)).ToArray();
		}

		[Theory]
		[InlineData("chart.flo", false)]
		[InlineData("chart.flx", true)]
		public void SaveAndReopenKeepsTheChart(string name, bool ext)
		{
			// The second file is written from the reopened chart, so comparing the two checks that
			// reading then writing gives back the same text.
			string first = Temp(name), second = Temp("again-" + name);
			using (Ui ui = new Ui())
			{
				Build(ui);
				Save(ui, first, ext);
			}
			using (Ui ui = new Ui())
			{
				Assert.Empty(Open(ui, first));
				Assert.Equal(new[] { "n", "s", "b" }, ui.Env.Order);
				Assert.IsType<BoolVar>(ui.Env["b"]);
				Assert.Equal(ext, ui.Field<bool>("Extended"));
				// The title carries the opened file's name.
				Assert.Equal("Flow - " + Path.GetFileName(first), ui.Form.Text);
				// Save writes to the same file without asking.
				ui.Menu("MenuSaveClick");
				Save(ui, second, ext);
				string text = File.ReadAllText(first);
				Assert.Equal(ext, text.Contains("<image format=\"gif\">"));
				// Only the text before the first "<image" must match; a file without an image is
				// compared whole.
				Assert.Equal(text.Split(new[] { "<image" }, 2, System.StringSplitOptions.None)[0],
					File.ReadAllText(second).Split(new[] { "<image" }, 2, System.StringSplitOptions.None)[0]);
				// An empty test and an empty command are written as empty elements, the "<" of the
				// condition is escaped as "&lt;", and the output's line-end flag is written as
				// endl.
				foreach (string part in new[] { "<test />", "<branch>", "<preloop>", "<postloop>", "<command />", "&lt; 10 and not b", "endl=\"false\"" })
					Assert.Contains(part, text);
			}
		}

		[Fact]
		public void ReopenedChartRuns()
		{
			string file = Temp("run.flo");
			using (Ui ui = new Ui())
			{
				DoubleVar n = (DoubleVar)ui.AddVariable(new DoubleVar("n"));
				Command c1 = RunTests.First(ui);
				c1.Statement = new Assignment(n, RunTests.Parse(ui, "0"));
				PreLoop loop = new PreLoop();
				// The loop adds 1 to n while n < 4, so after the reopened chart runs from 0 it
				// ends at 4.
				ChartTests.Make(ui, RunTests.After(ui, c1, null), loop, "n < 4");
				ChartTests.Arm(loop, "body").Statement = new Assignment(n, RunTests.Parse(ui, "n + 1"));
				Save(ui, file, false);
			}
			using (Ui ui = new Ui())
			{
				Open(ui, file);
				ChartTests.Run(ui);
				Assert.Equal(4, ((DoubleVar)ui.Env["n"]).DoubleVal);
			}
		}

		/// <summary>
		/// A wrong root, an unknown variable type, an unknown statement and a non-XML file each
		/// give one Error dialog and leave the old chart and its title.
		/// </summary>
		[Theory]
		[InlineData("<?xml version=\"1.0\"?><nochart/>")]
		[InlineData("<?xml version=\"1.0\"?><flowchart version=\"1.0\"><environment><variable type=\"int\">i</variable></environment><sequence/></flowchart>")]
		[InlineData("<?xml version=\"1.0\"?><flowchart version=\"1.0\"><environment></environment><sequence><switch/></sequence></flowchart>")]
		[InlineData("not xml")]
		public void BadFileIsRefusedAndTheChartKept(string content)
		{
			// The content's length goes into the file name, giving these cases different files.
			string file = Temp("bad" + content.Length + ".flo");
			File.WriteAllText(file, content);
			using (Ui ui = new Ui())
			{
				FlowSequence chart = ui.Main;
				Assert.Equal(new[] { "Error" }, Open(ui, file));
				Assert.Same(chart, ui.Main);
				Assert.Equal("Flow - *New*", ui.Form.Text);
			}
		}

		[Fact]
		public void NewerVersionAsksBeforeOpening()
		{
			string file = Temp("newer.flo");
			// Version 9.0 is newer than the 1.0 that is written; answering No keeps the chart, Yes
			// opens the file.
			File.WriteAllText(file, "<?xml version=\"1.0\"?><flowchart version=\"9.0\"><environment></environment><sequence></sequence></flowchart>");
			using (Ui ui = new Ui())
			{
				FlowSequence chart = ui.Main;
				Assert.Equal(new[] { "Warning" }, Ui.Modal(() => Ui.Call(ui.Form, "OpenFrom", file), f => f.DialogResult = DialogResult.No));
				Assert.Same(chart, ui.Main);
				Ui.Modal(() => Ui.Call(ui.Form, "OpenFrom", file), f => f.DialogResult = DialogResult.Yes);
				Assert.NotSame(chart, ui.Main);
			}
		}

		[Fact]
		public void NewAsksToSaveAndCancelKeepsTheChart()
		{
			using (Ui ui = new Ui())
			{
				FlowSequence chart = ui.Main;
				// New asks to save even for a fresh chart; Cancel keeps it, No replaces it.
				Assert.Equal(new[] { "Save Changes?" }, Ui.Modal(() => ui.Menu("MenuNewClick"), f => f.DialogResult = DialogResult.Cancel));
				Assert.Same(chart, ui.Main);
				Ui.Modal(() => ui.Menu("MenuNewClick"), f => f.DialogResult = DialogResult.No);
				Assert.NotSame(chart, ui.Main);
			}
		}
	}
}
