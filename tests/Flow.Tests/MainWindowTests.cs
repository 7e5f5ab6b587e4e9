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
				Assert.Equal("Flow - *New*", ui.Form.Text);
			}
		}
	}
}
