using System.Windows.Forms;
using Xunit;

namespace Flow.Tests
{
	public class MainWindowTests
	{
		[Fact]
		public void NewWindowHoldsStartCommandStopAndVariables()
		{
			using (Ui ui = new Ui())
			{
				Control.ControlCollection chart = ui.Main.Controls;
				Assert.Equal(3, chart.Count);
				Assert.IsType<CapStatement>(chart[0]);
				Assert.IsType<CommandStatement>(chart[1]);
				Assert.IsType<CapStatement>(chart[2]);
				Assert.Equal(1, ui.Main.Count);
				WindowPanel env = ui.Field<WindowPanel>("pnlEnv");
				Assert.Same(ui.Form, env.Parent);
				Assert.Equal("Variables", env.Title);
				Assert.Same(ui.Vars, env.Contents);
				Assert.Equal(5, ui.Form.Menu.MenuItems.Count);
				ToolBar toolbar = ui.Field<ToolBar>("tbEnv");
				Assert.Equal(13, toolbar.Buttons.Count);
				// A click on the toolbar leaves the focus on the control its buttons act on.
				Assert.False(toolbar.CanSelect);
				// View > Toolbar hides the toolbar, the chart and the variables move up into its
				// place, and a second choice brings it back; the check mark follows.
				MenuItem view = ui.Form.Menu.MenuItems[3], item = view.MenuItems[2];
				Assert.Equal(Shortcut.CtrlShiftT, item.Shortcut);
				Control flow = ui.Field<Control>("pnlFlow");
				foreach (bool shown in new[] { false, true })
				{
					item.PerformClick();
					Application.DoEvents();
					Ui.Call(view, "OnPopup", System.EventArgs.Empty);
					Assert.Equal(shown, item.Checked);
					Assert.Equal(shown, toolbar.Parent != null);
					Assert.Equal(shown ? toolbar.Bottom : 0, flow.Top);
					Assert.Equal(flow.Top, env.Top);
				}
				Assert.Equal("Flow - *New*", ui.Form.Text);
			}
		}

		[Fact]
		public void MovedPanelKeepsItsSplitterJustInFront()
		{
			using (Ui ui = new Ui())
			{
				WindowPanel env = ui.Field<WindowPanel>("pnlEnv");
				Control.ControlCollection controls = ui.Form.Controls;
				foreach (int i in new[] { controls.Count - 1, 0 })
				{
					env.MoveToIndex(i);
					Assert.Equal(controls.GetChildIndex(env) - 1, controls.GetChildIndex(Ui.Get<Splitter>(env, "spl")));
				}
			}
		}
	}
}
