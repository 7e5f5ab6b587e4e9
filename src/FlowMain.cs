/*
 * Hosts the flow chart editor's main window. It builds the chart panel, a docked console and
 * variable list, the menus and a toolbar, and sends each menu and toolbar command to whichever
 * chart node or text box has the focus. The chart is one FlowSequence held in main, and the new,
 * open and startup paths each install it through NewMain, which also points the variable list at
 * its environment. Charts are read from and written to a small XML format: an environment of typed
 * variables, the chart body and, in the extended form, an embedded GIF picture. Layout metrics and
 * the chart clipboard are static, so they are shared and can be read without a reference to the
 * form. Before a new or opened chart replaces the current one, and before the window closes,
 * CheckSave offers to save and can cancel the action.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;

namespace Flow
{
	public class FlowMain : Form
	{
		/// <summary>
		/// The chart currently shown; NewMain replaces it and also detaches the previous one from
		/// pnlFlow.
		/// </summary>
		private FlowSequence main;
		private Panel pnlFlow;
		/// <summary>
		/// Dockable frames. A null Parent means the frame is hidden, and the View menu both reads
		/// and toggles that.
		/// </summary>
		private WindowPanel pnlEnv;
		private WindowPanel pnlConsole;
		private VarList pnlVars;
		private IOPanel pnlIO;
		private ToolBar tbEnv;

		/// <summary>
		/// Kept as fields because MenuEditPopup enables and disables them from the focused control
		/// each time the Edit menu opens.
		/// </summary>
		private MenuItem menCut, menCopy, menPaste, menClear, menDelete, menInsert, menContents, menTransform, menRemove;
		private MenuItem menExecute, menFlash;
		private MenuItem menVarWin, menIOWin, menToolbar;

		/// <summary>
		/// Flash starts true; Outline starts false and is set true in the constructor.
		/// </summary>
		public static bool Outline, Flash = true;
		/// <summary>
		/// Layout metrics in pixels, all derived from the form font in OnFontChanged, where the
		/// worked numbers are.
		/// </summary>
		public static int Pad, Space, Half, MaxWidth, LineWidth;
		/// <summary>
		/// Built once in CreateMenu from clones of Edit menu items; TestMenu lacks the Transform
		/// entries and ArrowMenu holds only Insert and Paste.
		/// </summary>
		public static ContextMenu CommandMenu, TestMenu, ArrowMenu;

		/// <summary>
		/// Clipboard for chart statements, separate from the system clipboard that TextBox Cut,
		/// Copy and Paste use; Paste on an arrow is offered only while it is non-null.
		/// </summary>
		private static FlowStatement clip = null;

		private string filename = null;

		/// <summary>
		/// True when the last file opened carried an image element or the last save used the
		/// extended format, so a plain Save writes the same kind of file again.
		/// </summary>
		private bool Extended = false;

		/// <summary>
		/// Moves the reader past comment and whitespace nodes and returns false once the document
		/// ends. Significant whitespace and every other node type are stopped on, so callers check
		/// NodeType after each call.
		/// </summary>
		public static bool Read(XmlReader xin)
		{
			bool ret;
			do {
				ret = xin.Read();
			}while(ret && (xin.NodeType == XmlNodeType.Comment || xin.NodeType == XmlNodeType.Whitespace));
			return ret;
		}

		private string FileName
		{
			get
			{
				return filename;
			}
			set
			{
				// Setting the name also retitles the window; null marks an unsaved chart as *New*.
				filename = value;
				if (filename == null)
				{
					Text = Application.ProductName + " - *New*";
				}
				else
				{
					Text = Application.ProductName + " - " + Path.GetFileName(filename);
				}
			}
		}

		[STAThread]
		static public void Main(string[] args)
		{
			// The form is built, and a file named on the command line is loaded, before the
			// message loop starts; a load error shows its message and leaves the empty chart in
			// place.
			FlowMain FC = new FlowMain();

			if(args.Length > 0)
				FC.OpenFrom(args[0]);

			Application.Run(FC);
		}

		public FlowMain()
		{
			// Prepare the Form
			SuspendLayout();
			StartPosition = FormStartPosition.WindowsDefaultBounds;
			// Setting a font that differs from the default raises OnFontChanged, which fills Pad,
			// Space and the other metrics; this has to happen before Space is read for the scroll
			// margin below.
			Font = new Font(FontFamily.GenericSansSerif, 10);

			// Drawn command & test nodes?
			Outline = true;

			// Title the application
			FileName = null;

			Icon = new Icon(GetType(), "App.ico");

			// Create the flow chart panel
			pnlFlow = new FlowPanel();
			pnlFlow.Parent = this;
			pnlFlow.Dock = DockStyle.Fill;
			pnlFlow.AutoScroll = true;
			// A margin of Space below the lowest node, so the chart does not end flush with the
			// bottom edge when scrolled.
			pnlFlow.AutoScrollMargin = new Size(0, Space);
			pnlFlow.BackColor = Color.Gainsboro;
			pnlFlow.BorderStyle = BorderStyle.Fixed3D;

			// Create the I/O panel
			pnlConsole = new WindowPanel(this, DockStyle.Bottom);
			pnlConsole.Height = 150;
			pnlConsole.Title = "Console";
			// ParentChanged fires when the frame is docked or closed, so the child order is
			// corrected each time it reappears.
			pnlConsole.ParentChanged += new EventHandler(KeepConsoleAboveEnv);

			pnlIO = new IOPanel();
			pnlConsole.Contents = pnlIO;

			// Create the variable panel
			pnlEnv = new WindowPanel(this, DockStyle.Right); // Not really, but hides the tab
			pnlEnv.DockPanel();
			pnlEnv.Width = 150;
			pnlEnv.Title = "Variables";
			pnlEnv.ParentChanged += new EventHandler(KeepEnvAboveToolbar);

			pnlVars = new VarList();
			// Double-clicking the variable list opens the same Add Variable dialog as the menu.
			pnlVars.DoubleClick += new EventHandler(MenuAddVariableClick);

			pnlEnv.Contents = pnlVars;

			// Create the menu bars
			CreateMenu();
			CreateToolBar();

			// Start with a new flowchart
			NewMain(new FlowSequence(null, null, new Environment(pnlIO, pnlIO)));

			// Draw the form to screen
			ResumeLayout();
		}

		//---------------------------------------------------------------------

		protected void NewMain(FlowSequence newmain)
		{
			// Cancel any pending input on the I/O panel
			pnlIO.CancelInput();
			// Pending input is cancelled first and the console emptied, so nothing from the
			// previous chart stays on screen.
			pnlIO.Clear();

			// Discard old main sequence
			pnlFlow.SuspendLayout();
			pnlFlow.Controls.Remove(main);

			// Store new main sequence
			main = newmain;
			pnlFlow.Controls.Add(main);
			// AutoScrollPosition.Y is zero or negative while scrolled, so adding it places the
			// chart Space pixels below the top of the scrolled content rather than of the visible
			// area.
			main.Top = Space + pnlFlow.AutoScrollPosition.Y;
			pnlFlow.ResumeLayout();

			// Inform variable panel of new environment
			pnlVars.Environment = newmain.ContainingEnvironment;
			// The variable list gets both the environment and the chart, so later resets and
			// removals act on the chart now shown.
			pnlVars.Main = newmain;

			// Focus the entry node
			main.Focus();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			// Recalculate positions
			Pad = (int)(Font.SizeInPoints / 4) * 2;
			Half = 3 * Pad;
			Space = Half + Pad;
			MaxWidth = 60 * Pad;
			LineWidth = Math.Max(1, (int)(Font.SizeInPoints / 10));
			base.OnFontChanged(e);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// CheckSave returns false when the user cancels the save prompt or the save dialog,
			// which keeps the window open.
			if(!CheckSave())
			{
				e.Cancel = true;
			}
		}

		//---------------------------------------------------------------------

		/// <summary>
		/// Mono's toolbar takes the focus when clicked; this one leaves it where it was, as on
		/// Windows, so that its buttons act on the focused control.
		/// </summary>
		private class FocuslessToolBar : ToolBar
		{
			public FocuslessToolBar() { SetStyle(ControlStyles.Selectable, false); }
		}

		private void CreateToolBar()
		{
			// Create the toolbar itself
			tbEnv = new FocuslessToolBar();
			tbEnv.Parent = this;
			tbEnv.ImageList = new ImageList();
			// The strip bitmap is cut into cells of the list's image size, and each ImageIndex
			// below picks a cell of that strip; magenta pixels become transparent.
			tbEnv.ImageList.Images.AddStrip(new Bitmap(GetType(), "Toolbar.bmp"));
			tbEnv.ImageList.TransparentColor = Color.Magenta;

			// Create the toolbar commands
			ToolBarButton sep = new ToolBarButton();
			sep.Style = ToolBarButtonStyle.Separator;

			// Each ClickButton carries its own Click handler; OnToolbarButtonClick reaches it
			// through Handle.
			ClickButton fnew = new ClickButton();
			fnew.ImageIndex = 4;
			fnew.ToolTipText = "New Chart";
			fnew.Click += new EventHandler(MenuNewClick);

			ClickButton fopen = new ClickButton();
			fopen.ImageIndex = 5;
			fopen.ToolTipText = "Open Chart";
			fopen.Click += new EventHandler(MenuOpenClick);

			ClickButton fsave = new ClickButton();
			fsave.ImageIndex = 6;
			fsave.ToolTipText = "Save Chart";
			fsave.Click += new EventHandler(MenuSaveClick);

			ClickButton ecut = new ClickButton();
			ecut.ImageIndex = 7;
			ecut.ToolTipText = "Cut";
			ecut.Click += new EventHandler(MenuCutClick);

			ClickButton ecopy = new ClickButton();
			ecopy.ImageIndex = 8;
			ecopy.ToolTipText = "Copy";
			ecopy.Click += new EventHandler(MenuCopyClick);

			ClickButton epaste = new ClickButton();
			epaste.ImageIndex = 9;
			epaste.ToolTipText = "Paste";
			epaste.Click += new EventHandler(MenuPasteClick);

			ClickButton vvaradd = new ClickButton();
			vvaradd.ImageIndex = 0;
			vvaradd.ToolTipText = "Add Variable";
			vvaradd.Click += new EventHandler(MenuAddVariableClick);

			ClickButton vvarrem = new ClickButton();
			vvarrem.ImageIndex = 1;
			vvarrem.ToolTipText = "Remove Variable";
			vvarrem.Click += new EventHandler(MenuRemoveVariableClick);

			ClickButton rreset = new ClickButton();
			rreset.ImageIndex = 2;
			rreset.ToolTipText = "Reset Program";
			rreset.Click += new EventHandler(MenuResetClick);

			ClickButton rstep = new ClickButton();
			rstep.ImageIndex = 3;
			rstep.ToolTipText = "Execute Statement";
			rstep.Click += new EventHandler(MenuExecuteClick);

			// Build it all together
			tbEnv.Buttons.AddRange(new ToolBarButton[]
				{
					fnew, fopen, fsave, sep,
					ecut, ecopy, epaste, sep,
					vvaradd, vvarrem, sep,
					rstep, rreset
				});
			tbEnv.Appearance = ToolBarAppearance.Flat;
			tbEnv.BorderStyle = BorderStyle.None;
			tbEnv.Divider = true;

			// Dispatch button clicks
			tbEnv.ButtonClick += new ToolBarButtonClickEventHandler(OnToolbarButtonClick);
		}

		/// <summary>
		/// A MenuItem can belong to only one menu, so every entry that also appears in a context
		/// menu is copied with CloneMenu, and the copy carries the original's click handler.
		/// </summary>
		private void CreateMenu()
		{
			// File Menu
			MenuItem menFile = new MenuItem ("&File", new MenuItem[]
			{
				new MenuItem("&New"       , new EventHandler(MenuNewClick    ), Shortcut.CtrlN     ),
				new MenuItem("&Open..."   , new EventHandler(MenuOpenClick   ), Shortcut.CtrlO     ),
				new MenuItem("&Save"      , new EventHandler(MenuSaveClick   ), Shortcut.CtrlS     ),
				new MenuItem("Save &As...", new EventHandler(MenuSaveAsClick )                     ),
				new MenuItem("-"),
				new MenuItem("Save &Image...", new EventHandler(MenuSaveImageClick), Shortcut.CtrlI),
				new MenuItem("-"),
				new MenuItem("E&xit"      , new EventHandler(MenuExitClick   ), Shortcut.AltF4     ),
			});

			// Edit Menu
			menCut = new MenuItem("Cu&t", new EventHandler(MenuCutClick), Shortcut.CtrlX);
			menCopy = new MenuItem("&Copy", new EventHandler(MenuCopyClick), Shortcut.CtrlC);
			menPaste = new MenuItem("&Paste", new EventHandler(MenuPasteClick), Shortcut.CtrlV);
			menClear = new MenuItem("C&lear", new EventHandler(MenuClearClick), Shortcut.CtrlK);
			menDelete = new MenuItem("&Delete", new EventHandler(MenuDeleteClick), Shortcut.Del);
			menInsert = new MenuItem("&Insert Statement", new EventHandler(MenuInsertClick), Shortcut.Ins);
			menContents = new MenuItem("&Edit Contents...", new EventHandler(MenuContentsClick), Shortcut.CtrlE);

			// Captured by assignment inside the array so that CommandMenu can clone them at the
			// end.
			MenuItem xseq, xob, xtb, xpl, xpol;
			menTransform = new MenuItem("Trans&form", new MenuItem[]
			{
				xseq = new MenuItem("&Sequence", new EventHandler(MenuXSequenceClick)),
				xob = new MenuItem("&One-Way Branch", new EventHandler(MenuXOneBranchClick)),
				xtb = new MenuItem("Two-Way &Branch", new EventHandler(MenuXTwoBranchClick)),
				xpl = new MenuItem("Pre-Test &Loop", new EventHandler(MenuXPreLoopClick)),
				xpol = new MenuItem("Pos&t-Test Loop", new EventHandler(MenuXPostLoopClick))
			});

			// The original goes into the Edit menu and only a clone is attached to the variable
			// list.
			MenuItem menAdd = new MenuItem("&Add Variable...", new EventHandler(MenuAddVariableClick), Shortcut.CtrlA);
			pnlVars.ContextMenu = new ContextMenu(new MenuItem[]
			{
				menAdd.CloneMenu()
			});
			// A field so that MenuEditPopup can enable it only while a variable is focused.
			menRemove = new MenuItem("&Remove Variable", new EventHandler(MenuRemoveVariableClick), Shortcut.CtrlR);
			pnlVars.ItemContextMenu = new ContextMenu(new MenuItem[]
			{
				menRemove.CloneMenu()
			});

			MenuItem menEdit = new MenuItem("&Edit", new MenuItem[]
			{
				menCut,
				menCopy,
				menPaste,
				menClear,
				menDelete,
				new MenuItem("-"),
				menInsert,
				menContents,
				menTransform,
				new MenuItem("-"),
				menAdd,
				menRemove
			});
			// Enabled states are recomputed each time the Edit menu opens, from whatever holds the
			// focus at that moment.
			menEdit.Popup += new EventHandler(MenuEditPopup);

			// Run Menu
			MenuItem menReset = new MenuItem("&Reset Program", new EventHandler(MenuResetClick), Shortcut.F5);
			menExecute = new MenuItem("&Execute Statement", new EventHandler(MenuExecuteClick), Shortcut.F10);
			MenuItem menCon = new MenuItem("Clear C&onsole", new EventHandler(MenuClearConsoleClick));
			// Right-clicking the console screen offers only Clear Console.
			pnlIO.Screen.ContextMenu = new ContextMenu(new MenuItem[]
			{
				menCon.CloneMenu()
			});
			menFlash = new MenuItem("&Flash Changes", new EventHandler(MenuFlashClick), Shortcut.CtrlF);

			MenuItem menRun = new MenuItem("&Run", new MenuItem[]
			{
				menExecute,
				menReset,
				menCon,
				new MenuItem("-"),
				menFlash
			});
			menRun.Popup += new EventHandler(MenuRunPopup);

			// View Menu
			menVarWin = new MenuItem("&Variables", new EventHandler(MenuViewVarClick), Shortcut.CtrlShiftV);
			menIOWin = new MenuItem("&Console", new EventHandler(MenuViewIOClick), Shortcut.CtrlShiftC);
			menToolbar = new MenuItem("&Toolbar", new EventHandler(MenuViewToolbarClick), Shortcut.CtrlShiftT);
			MenuItem menFSmaller = new MenuItem("Font &Smaller", new EventHandler(MenuFontClick), Shortcut.F3);
			// Both font items share MenuFontClick, which tells them apart by their Text, so these
			// captions and the strings there must match exactly.
			MenuItem menFLarger = new MenuItem("Font &Larger", new EventHandler(MenuFontClick), Shortcut.F4);

			MenuItem menView = new MenuItem("&View", new MenuItem[]
			{
				menVarWin,
				menIOWin,
				menToolbar,
				new MenuItem("-"),
				menFSmaller,
				menFLarger
			});
			menView.Popup += new EventHandler(MenuViewPopup);

			// Help Menu
			MenuItem menHelp = new MenuItem("&Help", new MenuItem[]
			{
				new MenuItem("&About...", new EventHandler(MenuAboutClick))
			});

			// Build the main menu
			Menu = new MainMenu(new MenuItem[]
			{
				menFile,
				menEdit,
				menRun,
				menView,
				menHelp
			});

			// Build command-specific menus
			CommandMenu = new ContextMenu(new MenuItem[]
			{
				xseq.CloneMenu(),
				xob.CloneMenu(),
				xtb.CloneMenu(),
				xpl.CloneMenu(),
				xpol.CloneMenu(),
				new MenuItem("-"),
				menContents.CloneMenu(),
				new MenuItem("-"),
				menCut.CloneMenu(),
				menCopy.CloneMenu(),
				menClear.CloneMenu(),
				menDelete.CloneMenu()
			});
			TestMenu = new ContextMenu(new MenuItem[]
			{
				menContents.CloneMenu(),
				new MenuItem("-"),
				menCut.CloneMenu(),
				menCopy.CloneMenu(),
				menClear.CloneMenu(),
				menDelete.CloneMenu()
			});
			// Item order is relied on: ArrowMenuPopup enables index 2, the Paste clone, after
			// Insert and the separator.
			ArrowMenu = new ContextMenu(new MenuItem[]
			{
				menInsert.CloneMenu(),
				new MenuItem("-"),
				menPaste.CloneMenu()
			});
			ArrowMenu.Popup += new EventHandler(ArrowMenuPopup);
		}

		//---------------------------------------------------------------------

		public static FlowStatement Clipboard
		{
			get
			{
				return clip;
			}
			set
			{
				clip = value;
			}
		}

		private void MenuNewClick(object sender, EventArgs e)
		{
			// Cancelling the save prompt leaves the current chart and file name untouched.
			if (!CheckSave()) return;

			NewMain(new FlowSequence(null, null, new Environment(pnlIO, pnlIO)));
			FileName = null;
		}

		private void MenuOpenClick(object sender, EventArgs e)
		{
			// Save the chart
			if (!CheckSave()) return;

			// Prepare to open
			OpenFileDialog OFD = new OpenFileDialog();
			// Both extensions go through the same reader; an image element inside the file, not
			// the extension, is what marks it as extended.
			OFD.Filter = "Flow Chart Files (*.flo;*.flx)|*.flo;*.flx|All Files (*.*)|*.*";

			// Show dialog
			if (OFD.ShowDialog(this) != DialogResult.OK)
				return;

			OpenFrom(OFD.FileName);
		}

		private void OpenFrom(string fname)
		{
			// The file is parsed into a local environment and chart, which reach NewMain only
			// after the closing tag checks out, so an exception anywhere on the way leaves the
			// current chart as it was.
			XmlTextReader xin = null;
			try 
			{
				// Open the file
				xin = new XmlTextReader(fname);
				// With no resolver, external references in the file are not fetched; with
				// namespaces off, element names are compared as plain strings.
				xin.XmlResolver = null;
				Environment env = new Environment(pnlIO, pnlIO);
				xin.Namespaces = false;
				Read(xin);
				// The file must open with an XML declaration, then a flowchart root with a version
				// attribute; each failure throws with the line number and is reported by the catch
				// below.
				if(xin.NodeType != XmlNodeType.XmlDeclaration) throw new Exception("Expected XML declaration");
				Read(xin);

				// Check root
				if(xin.NodeType != XmlNodeType.Element || xin.Name != "flowchart") throw new Exception("Incorrect root element on line " + xin.LineNumber);
				if(xin["version"] == null)
				{
					throw new Exception("Expected version number on line " + xin.LineNumber);
				}
				// A positive result means the file's major.minor is newer than this program's; the
				// user may still load it, and declining returns with nothing changed.
				if(CompareVersions(xin["version"], Application.ProductVersion) > 0 &&
					MessageBox.Show(this, String.Format("This file was created using a more recent version of {0}.\nTry to open anyway?", Application.ProductName), "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
					return;

				//  Read environment
				Read(xin);
				if(xin.NodeType != XmlNodeType.Element || xin.Name != "environment") throw new Exception("Expected environment on line " + xin.LineNumber);
				// Reads variable elements until the environment's end tag. The type attribute
				// selects the variable class and the element text becomes its name, so a
				// double-typed element holding x yields a DoubleVar named x; any other type
				// throws.
				while(Read(xin) && xin.NodeType != XmlNodeType.EndElement)
				{
					if(xin.NodeType != XmlNodeType.Element || xin.Name != "variable") throw new Exception("Expected variable on line " + xin.LineNumber);
					Variable v;
					switch(xin["type"])
					{
						case "double":
							v = new DoubleVar(xin.ReadElementString());
							break;

						case "string":
							v = new StringVar(xin.ReadElementString());
							break;

						case "bool":
							v = new BoolVar(xin.ReadElementString());
							break;

						default:
							throw new Exception("Unknown variable type on line " + xin.LineNumber);
					}
					env.Add(v);
				}

				//  Read flow chart
				Read(xin);
				// ReadXML1 reads the chart body into the same environment; this local main shadows
				// the field until NewMain stores it.
				FlowSequence main = FlowSequence.ReadXML1(xin, env, true);
				Extended = false;

				// Read image
				Read(xin);
				// The embedded picture is skipped unread; its presence alone sets Extended, so a
				// later Save writes one again.
				if(xin.NodeType == XmlNodeType.Element && xin.Name == "image")
				{
					Extended = true;
					xin.Skip();
					Read(xin);
				}

				// Finish
				if(xin.NodeType != XmlNodeType.EndElement) throw new Exception("Expected end of flowchart on line " + xin.LineNumber);
				xin.Close();
				NewMain(main);
				FileName = fname;
			}
			catch(Exception ex)
			{
				// Errors from opening the file, from the XML reader and from the checks above are
				// all reported the same way.
				MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			finally
			{
				// A refused or declined file is closed too, so it is not left locked.
				if (xin != null) xin.Close();
			}
		}

		private void MenuSaveClick(object sender, EventArgs e)
		{
			// An unsaved chart has no name yet, so Save behaves as Save As.
			if (FileName == null)
			{
				MenuSaveAsClick(sender, e);
				return;
			}

			// Keeps the format the chart was opened or last saved in.
			SaveTo(FileName, Extended);
		}

		private void MenuSaveAsClick(object sender, EventArgs e)
		{
			// Prepare to save
			SaveFileDialog SFD = new SaveFileDialog();
			SFD.Filter = "Flow Chart Extended (*.flx)|*.flx|Flow Chart Minimal (*.flo)|*.flo|All Files (*.*)|*.*";

			// Show dialog
			if (SFD.ShowDialog(this) != DialogResult.OK) return;

			// FilterIndex is 1-based and 1 is the .flx entry, so only that choice embeds an image;
			// the minimal and All Files entries save without one.
			SaveTo(SFD.FileName, SFD.FilterIndex==1);
		}

		private void SaveTo(string filename, bool ext)
		{
			// Open file
			XmlTextWriter xout = new XmlTextWriter(filename, System.Text.Encoding.ASCII);
			xout.Formatting = Formatting.Indented;
			// Writes the XML declaration that OpenFrom requires as the first node; the true
			// argument marks it standalone.
			xout.WriteStartDocument(true);
			xout.WriteStartElement("flowchart");
			xout.WriteAttributeString("version", PublicVersion(Application.ProductVersion));

			// Write environment
			xout.WriteStartElement("environment");
			foreach(string nam in pnlVars.Environment.Order)
			{
				Variable v = pnlVars.Environment[nam];
				xout.WriteStartElement("variable");
				if(v is DoubleVar)
					xout.WriteAttributeString("type", "double");
				else if(v is StringVar)
					xout.WriteAttributeString("type", "string");
				else if(v is BoolVar)
					xout.WriteAttributeString("type", "bool");
				else
					xout.WriteAttributeString("type", "unknown");
				xout.WriteString(v.Name);
				xout.WriteEndElement();
			}
			// A full end tag is written even with no variables: OpenFrom's loop waits for an
			// end-element node, and a self-closing environment element produces none, so the chart
			// element would be read as a bad variable.
			xout.WriteFullEndElement();

			// Save the actual flowchart
			main.WriteXML1(xout);

			// Extended files also get an image
			if(ext)
			{
				// The chart is drawn at its current on-screen size onto a white background,
				// encoded as GIF in memory and embedded as base64.
				Bitmap bmp = new Bitmap(main.Width, main.Height);
				Graphics g = Graphics.FromImage(bmp);
				g.FillRectangle(Brushes.White, 0, 0, main.Width, main.Height);
				main.DrawImage(g);
				MemoryStream m = new MemoryStream();
				bmp.Save(m, ImageFormat.Gif);
				xout.WriteStartElement("image");
				xout.WriteAttributeString("format", "gif");
				// GetBuffer can be longer than the data written, so only m.Length bytes are
				// encoded.
				xout.WriteBase64(m.GetBuffer(), 0, (int)m.Length);
				xout.WriteEndElement();
				m.Dispose(); g.Dispose(); bmp.Dispose();
			}

			// Close
			xout.WriteEndElement();
			xout.WriteEndDocument();
			xout.Flush();
			xout.Close();
			FileName = filename;
			Extended = ext;
		}

		private void MenuSaveImageClick(object sender, EventArgs e)
		{
			// Prepare to save
			SaveFileDialog SFD = new SaveFileDialog();
			// Suggests the chart's own name; AddExtension appends the chosen format's extension
			// when the user types none.
			if(FileName != null)
				SFD.FileName = Path.GetFileNameWithoutExtension(FileName);
			SFD.Filter = "Portable Network Graphics (*.png)|*.png" + 
			             "|Graphics Interchange Format (*.gif)|*.gif" +
			             "|Tagged Imaged File Format (*.tif)|*.tif;*.tiff" +
			             "|Windows Bitmap (*.bmp)|*.bmp" +
			             "|JPEG File Interchange Format (*.jpg)|*.jpg;*.jpeg";
			SFD.AddExtension = true;

			// Show dialog
			if (SFD.ShowDialog(this) != DialogResult.OK) return;

			// Save
			ImageFormat[] fmt = new ImageFormat[]
			{
				ImageFormat.Png,
				ImageFormat.Gif,
				ImageFormat.Tiff,
				ImageFormat.Bmp,
				ImageFormat.Jpeg
			};
			Bitmap bmp = new Bitmap(main.Width, main.Height);
			Graphics g = Graphics.FromImage(bmp);
			g.FillRectangle(Brushes.White, 0, 0, main.Width, main.Height);
			main.DrawImage(g);
			// The fmt array follows the filter order and FilterIndex starts at 1, so choosing the
			// GIF entry gives index 2 and fmt[1].
			bmp.Save(SFD.FileName, fmt[SFD.FilterIndex-1]);
			g.Dispose(); bmp.Dispose();
		}

		private void MenuExitClick(object sender, EventArgs e)
		{
			Close();
		}

		private void MenuEditPopup(object sender, EventArgs e)
		{
			// Commands allow everything except Insert and Paste, tests the same without Transform,
			// and arrows only Insert plus Paste when the chart clipboard holds a statement.
			FlowControl fc = main.GetFocusedControl();
			if(fc is Command)
			{
				menCut.Enabled = true;
				menCopy.Enabled = true;
				menPaste.Enabled = false;
				menClear.Enabled = true;
				menDelete.Enabled = true;
				menInsert.Enabled = false;
				menContents.Enabled = true;
				menTransform.Enabled = true;
			}
			else if(fc is Test)
			{
				menCut.Enabled = true;
				menCopy.Enabled = true;
				menPaste.Enabled = false;
				menClear.Enabled = true;
				menDelete.Enabled = true;
				menInsert.Enabled = false;
				menContents.Enabled = true;
				menTransform.Enabled = false;
			}
			else if(fc is ArrowCtrl)
			{
				menCut.Enabled = false;
				menCopy.Enabled = false;
				menPaste.Enabled = (Clipboard != null);
				menClear.Enabled = false;
				menDelete.Enabled = false;
				menInsert.Enabled = true;
				menContents.Enabled = false;
				menTransform.Enabled = false;
			}
			else if(fc != null)
			{
				// Any other chart control disables every editing command.
				menCut.Enabled = false;
				menCopy.Enabled = false;
				menPaste.Enabled = false;
				menClear.Enabled = false;
				menDelete.Enabled = false;
				menInsert.Enabled = false;
				menContents.Enabled = false;
				menTransform.Enabled = false;
			}
			else // Null
			{
				// With no chart control focused, text editing is offered only when a text box in
				// the console or the variable list has the focus.
				if(pnlIO.GetFocusedTextBox() != null || pnlVars.GetFocusedTextBox() != null)
				{
					menCut.Enabled = true;
					menCopy.Enabled = true;
					menPaste.Enabled = true;
				}
				else
				{
					menCut.Enabled = false;
					menCopy.Enabled = false;
					menPaste.Enabled = false;
				}

				menClear.Enabled = false;
				menDelete.Enabled = false;
				menInsert.Enabled = false;
				menContents.Enabled = false;
				menTransform.Enabled = false;
			}

			// Remove Variable depends only on the variable list, whatever else has focus.
			menRemove.Enabled = pnlVars.GetFocusedVariable() != null;
		}

		private void MenuCutClick(object sender, EventArgs e)
		{
			FlowControl fc;

			// Chart nodes come first; if a chart control other than a command or test has focus,
			// nothing is cut, not even from a text box.
			if ((fc = main.GetFocusedControl()) != null)
			{
				if (fc is Command)
				{
					((Command)fc).Cut();
				}
				else if (fc is Test)
				{
					((Test)fc).Cut();
				}
			}
			else
			{
				TextBox tb;

				// The console's text box is tried first; the variable list is asked only if the
				// console returns null.
				if ((tb = pnlIO.GetFocusedTextBox()) != null || (tb = pnlVars.GetFocusedTextBox()) != null)
				{
					tb.Cut();
				}
			}
		}

		private void MenuCopyClick(object sender, EventArgs e)
		{
			FlowControl fc;

			if ((fc = main.GetFocusedControl()) != null)
			{
				if (fc is Command)
				{
					((Command)fc).Copy();
				}
				else if (fc is Test)
				{
					((Test)fc).Copy();
				}
			}
			else
			{
				TextBox tb;

				if((tb = pnlIO.GetFocusedTextBox()) != null || (tb = pnlVars.GetFocusedTextBox()) != null)
				{
					tb.Copy();
				}
			}
		}

		private void MenuPasteClick(object sender, EventArgs e)
		{
			FlowControl fc;

			if ((fc = main.GetFocusedControl()) != null)
			{
				ArrowCtrl ac;
				// Only an arrow accepts a pasted chart statement; any other focused chart control
				// ignores Paste.
				if((ac = fc as ArrowCtrl) != null)
				{
					ac.Paste();
				}
			}
			else
			{
				TextBox tb;

				if((tb = pnlIO.GetFocusedTextBox()) != null || (tb = pnlVars.GetFocusedTextBox()) != null)
				{
					tb.Paste();
				}
			}
		}

		private void MenuClearClick(object sender, EventArgs e)
		{
			// Acts only on a focused command or test; anything else makes this a no-op, and the
			// same holds for Delete below.
			FlowControl fc = main.GetFocusedControl();

			if (fc is Command)
			{
				((Command)fc).Clear();
			}
			else if (fc is Test)
			{
				((Test)fc).Clear();
			}
		}

		private void MenuDeleteClick(object sender, EventArgs e)
		{
			FlowControl fc = main.GetFocusedControl();

			if (fc is Command)
			{
				((Command)fc).Delete();
			}
			else if (fc is Test)
			{
				((Test)fc).Delete();
			}
		}

		private void MenuInsertClick(object sender, EventArgs e)
		{
			FlowControl fc = main.GetFocusedControl();

			ArrowCtrl ac;
			// Insert needs an arrow focused and is ignored otherwise.
			if ((ac = fc as ArrowCtrl) != null)
			{
				ac.Insert();
			}
		}

		private void MenuContentsClick(object sender, EventArgs e)
		{
			FlowControl fc = main.GetFocusedControl();

			if (fc is Command)
			{
				((Command)fc).Edit();
			}
			else if (fc is Test)
			{
				((Test)fc).Edit();
			}
		}

		private void MenuXSequenceClick(object sender, EventArgs e)
		{
			Command cmd = main.GetFocusedControl() as Command;
			if(cmd != null)
			{
				// Sequence is made by inserting at the command's exit arrow rather than through
				// Transform; the cast requires the command's parent to be a CommandStatement.
				CommandStatement cs = (CommandStatement)cmd.Parent;
				cs.Exit.Insert();
			}
			else
			{
				MessageBox.Show("Can only transform commands", "Oops", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void MenuXOneBranchClick(object sender, EventArgs e)
		{
			Command cmd = main.GetFocusedControl() as Command;
			if(cmd != null)
			{
				// Branch(true) is used for the one-way entry and Branch() for the two-way one.
				cmd.Transform(new Branch(true));
			}
			else
			{
				MessageBox.Show("Can only transform commands", "Oops", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void MenuXTwoBranchClick(object sender, EventArgs e)
		{
			Command cmd = main.GetFocusedControl() as Command;
			if(cmd != null)
			{
				cmd.Transform(new Branch());
			}
			else
			{
				MessageBox.Show("Can only transform commands", "Oops", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void MenuXPreLoopClick(object sender, EventArgs e)
		{
			Command cmd = main.GetFocusedControl() as Command;
			if(cmd != null)
			{
				cmd.Transform(new PreLoop());
			}
			else
			{
				MessageBox.Show("Can only transform commands", "Oops", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void MenuXPostLoopClick(object sender, EventArgs e)
		{
			Command cmd = main.GetFocusedControl() as Command;
			if(cmd != null)
			{
				cmd.Transform(new PostLoop());
			}
			else
			{
				MessageBox.Show("Can only transform commands", "Oops", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void MenuAddVariableClick(object sender, EventArgs e)
		{
			// The dialog receives the current environment; its VarType string picks the class, and
			// a string matching none of the three adds nothing.
			NewVarDlg nvd = new NewVarDlg(pnlVars.Environment);
			if (nvd.ShowDialog(this) == DialogResult.OK)
			{
				if (nvd.VarType == "Number")
					pnlVars.Add(new DoubleVar(nvd.VarName));
				else if (nvd.VarType == "Text")
					pnlVars.Add(new StringVar(nvd.VarName));
				else if (nvd.VarType == "Boolean")
					pnlVars.Add(new BoolVar(nvd.VarName));
			}
		}

		private void MenuRemoveVariableClick(object sender, EventArgs e)
		{
			Variable var = pnlVars.GetFocusedVariable();
			if (var != null)
			{
				// After confirmation, every node that uses the variable has its text cleared
				// through ClearText before the variable leaves the list.
				if (MessageBox.Show(this, "This will clear all nodes using this variable", "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
				{
					main.FindAllContaining(var, new EventHandler(ClearText));
					pnlVars.Remove(var);
				}
			}
		}

		private void MenuRunPopup(object sender, EventArgs e)
		{
			menFlash.Checked = Flash;
		}

		private void MenuResetClick(object sender, EventArgs e)
		{
			// Resets the variables, empties the console and focuses the chart's first control, so
			// the next Execute starts there.
			pnlVars.Reset();
			pnlIO.Clear();
			main.Controls[0].Focus();
		}

		private void MenuExecuteClick(object sender, EventArgs e)
		{
			// Execution follows focus: a focused chart control is run by its parent statement,
			// which is handed that control.
			FlowControl fc = main.GetFocusedControl();
			if (fc != null)
			{
				((FlowStatement)fc.Parent).Execute(fc);
			}
			else if(pnlIO.GetFocusedTextBox() != null)
			{
				// With the console's input box focused, the typed input is processed instead.
				pnlIO.ProcessInput();
			}
			else if(main.NextFocus != null)
			{
				main.NextFocus.Focus();
			}
			else // Data wait or already at End
			{
				main.Focus();
			}
		}

		private void MenuClearConsoleClick(object sender, EventArgs e)
		{
			pnlIO.Clear();
		}

		private void MenuFlashClick(object sender, EventArgs e)
		{
			Flash = !Flash;
		}

		private void MenuViewPopup(object sender, EventArgs e)
		{
			// A null Parent means the frame or toolbar is hidden, so the check marks mirror that.
			menVarWin.Checked = (pnlEnv.Parent != null);
			menIOWin.Checked = (pnlConsole.Parent != null);
			menToolbar.Checked = (tbEnv.Parent != null);
		}

		private void MenuViewVarClick(object sender, EventArgs e)
		{
			if(pnlEnv.Parent == null)
			{
				pnlEnv.DockPanel();
			}
			else
			{
				pnlEnv.ClosePanel();
			}
		}

		private void MenuViewIOClick(object sender, EventArgs e)
		{
			if(pnlConsole.Parent == null)
			{
				pnlConsole.DockPanel();
			}
			else
			{
				pnlConsole.ClosePanel();
			}
		}

		private void MenuViewToolbarClick(object sender, EventArgs e)
		{
			if(tbEnv.Parent == null)
			{
				// The toolbar is shown or hidden by attaching it to the form or detaching it.
				tbEnv.Parent = this;
			}
			else
			{
				tbEnv.Parent = null;
			}
		}

		private void MenuFontClick(object sender, EventArgs e)
		{
			// Larger adds a point while the size is under 72 and otherwise sets 72; Smaller takes
			// off a point but drops to 8.25 below 9. From 10 points Larger gives 11 and Smaller 9;
			// from 8.5 Smaller gives 8.25. Only the chart's font changes, in the form's font
			// family.
			float size = main.Font.SizeInPoints;
			if(((MenuItem)sender).Text == "Font &Larger")
			{
				main.Font = new Font(this.Font.FontFamily, size < 72 ? size + 1 : 72);
			}
			else if(((MenuItem)sender).Text == "Font &Smaller")
			{
				main.Font = new Font(this.Font.FontFamily, size < 9 ? 8.25F : size - 1);
			}
		}

		private void MenuAboutClick(object sender, EventArgs e)
		{
			new AboutDlg().ShowDialog(this);
		}

		private void ArrowMenuPopup(object sender, EventArgs e)
		{
			ContextMenu m = (ContextMenu)sender;
			// Index 2 is the Paste clone, so Paste is enabled only while the chart clipboard holds
			// a statement.
			m.MenuItems[2].Enabled = FlowMain.Clipboard != null;
		}

		private void KeepConsoleAboveEnv(object sender, EventArgs e)
		{
			// When both frames are shown and the variables frame comes before the console in the
			// child order, the console is moved to the variables frame's index; docking follows
			// this order, so it decides which frame takes the corner they share.
			if(pnlEnv.Parent != null && pnlConsole.Parent != null)
			{
				int envl = this.Controls.GetChildIndex(pnlEnv);
				int conl = this.Controls.GetChildIndex(pnlConsole);
				if(envl < conl)
					pnlConsole.MoveToIndex(envl);
			}
		}

		private void KeepEnvAboveToolbar(object sender, EventArgs e)
		{
			// The same rule between the toolbar and the variables frame: the frame is moved to the
			// toolbar's index whenever the toolbar comes first.
			if(pnlEnv.Parent != null && tbEnv.Parent != null)
			{
				int enl = this.Controls.GetChildIndex(pnlEnv);
				int tbl = this.Controls.GetChildIndex(tbEnv);
				if(tbl < enl)
					pnlEnv.MoveToIndex(tbl);
			}
		}

		private void OnToolbarButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			((ClickButton)e.Button).Handle();
		}

		private void ClearText(object sender, EventArgs e)
		{
			// Called by FindAllContaining for each node that uses a removed variable; commands
			// lose their statement and tests their expression.
			if (sender is Command)
			{
				((Command)sender).Statement = null;
			}
			else if (sender is Test)
			{
				((Test)sender).TestExpr = null;
			}
		}

		private bool CheckSave()
		{
			// Check if the document we have needs to be saved
			DialogResult result = MessageBox.Show(this, "Save changes to this chart?", "Save Changes?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if(result == DialogResult.Cancel)
			{
				return false;
			}
			if(result == DialogResult.No)
			{
				return true;
			}

			// Tell whether we have a place to save
			if (FileName == null)
			{
				// Save the file then
				SaveFileDialog SFD = new SaveFileDialog();
				SFD.Filter = "Flow Chart Extended (*.flx)|*.flx|Flow Chart Minimal (*.flo)|*.flo|All Files (*.*)|*.*";

				if (SFD.ShowDialog(this) != DialogResult.OK)
				{
					return false;
				}

				SaveTo(SFD.FileName, SFD.FilterIndex == 1);
			}
			else
			{
				// Just save where we already are
				SaveTo(FileName, Extended);
			}
			return true;
		}

		public static string PublicVersion(string v)
		{
			string[] verarr = v.Split(new char[]{'.'}, 3);
			return String.Format("{0}.{1}", verarr[0], verarr[1]);
		}

		public static int CompareVersions(string v1, string v2)
		{
			string[] v1a = v1.Split(new char[]{'.'});
			string[] v2a = v2.Split(new char[]{'.'});
			int q = int.Parse(v1a[0]) - int.Parse(v2a[0]);
			if(q != 0)
				return q;
			return int.Parse(v1a[1]) - int.Parse(v2a[1]);
		}
	}
}
