using System.Drawing;
using System.Xml;
using System.Windows.Forms;

namespace Flow
{
	/// <summary>
	/// A command statement represents a statement in the flowchart that is not a decision, a loop, or a start or stop statement
	/// </summary>
	public class CommandStatement : FlowStatement
	{
		Command com;
		Arrow aenter, aexit;

		/// <summary>
		/// Creates a new command statement with no statement in it
		/// </summary>
		public CommandStatement() : this(new Command())
		{
		}

		/// <summary>
		/// Creates a new command statement with the specified inside command
		/// </summary>
		/// <param name="init">Inside command</param>
		protected CommandStatement(Command init)
		{
			// The children are added in the order entry arrow, box, exit arrow. OnLayout stacks
			// them in that same order.
			SuspendLayout();

			aenter = new Arrow();
			aenter.Point = true;
			entrance = aenter;
			Controls.Add(aenter);

			com = init;
			Controls.Add(com);

			aexit = new Arrow();
			exit = aexit;
			Controls.Add(aexit);

			ResumeLayout();
		}

		///<inheritdoc/>
		public override FlowBase Clone()
		{
			// The command is cloned through the protected constructor so the copy gets fresh
			// arrows around a cloned box.
			return new CommandStatement((Command)com.Clone());
		}

		///<inheritdoc/>
		public override void WriteXML1(XmlTextWriter xout)
		{
			com.WriteXML1(xout);
		}

		/// <summary>
		/// Reads XML programming format v1.0 from the specified stream
		/// </summary>
		/// <exception cref="System.Exception">The XML is invalid or not well-formed</exception>
		/// <exception cref="Flow.ParserException">A parser error occurred</exception>
		public static new CommandStatement ReadXML1(XmlTextReader xin, Environment env)
		{
			return new CommandStatement(Command.ReadXML1(xin, env));
		}

		///<inheritdoc/>
		protected override void OnLayout(LayoutEventArgs lea)
		{
			base.OnLayout(lea);

			if (Parent == null)
			{
				return;
			}

			Parent.SuspendLayout();

			int yp = 0;
			int w = 0;

			// The statement takes the width of its widest child and the sum of the children's
			// heights. Each child is then centered on Center and stacked with no gaps.
			foreach(Control c in Controls)
			{
				w = System.Math.Max(c.Width, w);
				yp += c.Height;
			}

			Width = w;
			Center = Width/2;
			Height = yp;

			yp = 0;

			foreach(Control c in Controls)
			{
				c.Left = Center - c.Width/2;
				c.Top = yp;
				yp += c.Height;
			}

			Parent.ResumeLayout();
		}

		///<inheritdoc/>
		public override void FindAllContaining(Variable var, System.EventHandler action)
		{
			if (com.Statement != null && com.Statement.Contains(var))
			{
				action(com, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Executes the command
		/// <exception cref="Flow.DivideByZeroException">An arithmetic error occurred</exception>
		/// <exception cref="Flow.FormatException">A formatting error occurred</exception>
		/// <exception cref="Flow.OverflowException">An arithmetic overflow occurred</exception>
		/// <exception cref="Flow.UndefinedVarException">A variable with no value was referenced</exception>
		/// </summary>
		/// <param name="focus">Control to receive focus once this command finishes</param>
		public override void Execute(Control focus)
		{
			// Execution moves in steps based on focus: from the entrance arrow to the box, from
			// the box the statement runs, and from the exit arrow on to the next statement.
			if (focus == entrance)
			{
				com.Focus();
			}
			else if (focus == exit)
			{
				((FlowSequence)Parent).MoveToNext(this);
			}
			else
			{
				try
				{
					Assignment a;
					Variable lval;

					// The casts below assume that ReadXML1 or the editor has already matched the
					// rvalue's type to the variable's type.
					if ((a = com.Statement as Assignment) != null)
					{
						lval = a.LValue;

						if (lval is DoubleVar)
						{
							((DoubleVar)lval).DoubleVal = ((DoubleExpr)a.RValue).DoubleVal;
						}
						else if (lval is StringVar)
						{
							((StringVar)lval).StringVal = ((StringExpr)a.RValue).StringVal;
						}
						else if (lval is BoolVar)
						{
							((BoolVar)lval).BoolVal = ((BoolExpr)a.RValue).BoolVal;
						}

						((FlowSequence)Parent).MoveToNext(this);
					}

					Output o;

					if ((o = com.Statement as Output) != null)
					{
						Environment env = ContainingEnvironment;

						env.Stdout.Output(o.Values, o.Endl);

						((FlowSequence)Parent).MoveToNext(this);
					}

					Input i;

					// Input does not advance right away. The sequence moves on only when the stdin
					// stream calls InputFinished.
					if ((i = com.Statement as Input) != null)
					{
						Environment env = ContainingEnvironment;

						env.Stdout.Output(i.Prompt, false);
						env.Stdin.Input(i.Variable, new InputFinishedHandler(InputFinished));
					}
				}
				catch (UndefinedVarException uve)
				{
					// An undefined variable stops execution on this statement, because MoveToNext
					// is not called.
					MessageBox.Show(this, "Unable to execute because variable " + uve.Variable + " is undefined", "Undefined Variable", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
		private void InputFinished(InputStream sin)
		{
			((FlowSequence)Parent).MoveToNext(this);
		}
	}
}
