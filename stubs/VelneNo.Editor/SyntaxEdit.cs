// Stand-in for the maker's separate code-editor product: the SyntaxEdit control, an owner-drawn
// plain-text editor with a gutter for bookmark images and whole-line styles. It does no syntax
// colouring, outlining or completion lists.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Editor.TextSource;
using VelneNo.Syntax;
using VelneNo.Syntax.CodeCompletion;

namespace VelneNo.Editor
{
	[Flags]
	public enum GutterOptions
	{
		None = 0,
		AllowClick = 1
	}

	public class Gutter
	{
		internal const int Width = 20;

		/// <summary>
		/// Starts with 13 blank 16x16 images for the bookmarks to show.
		/// </summary>
		public ImageList Images { get; } = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
		public GutterOptions Options { get; set; }

		internal Gutter()
		{
			for (int i = 0; i < 13; i++)
				Images.Images.Add(new Bitmap(16, 16));
		}
	}

	public class EditLineStyle
	{
		public EditLineStyle(SyntaxEdit owner)
		{
		}

		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
	}

	public class CodeCompletionBox
	{
		public ImageList Images { get; set; }
	}

	public class Selection
	{
		private readonly SyntaxEdit owner;

		public event EventHandler SelectionChanged;

		internal Selection(SyntaxEdit owner)
		{
			this.owner = owner;
		}

		private SyntaxSource Source
		{
			get { return owner.Source; }
		}

		internal void OnSelectionChanged()
		{
			if (SelectionChanged != null)
				SelectionChanged(owner, EventArgs.Empty);
		}

		public bool CanCut()
		{
			return !Source.ReadOnly && Source.HasSelection;
		}

		public bool CanCopy()
		{
			return Source.HasSelection;
		}

		public bool CanPaste()
		{
			return !Source.ReadOnly && Clipboard.ContainsText();
		}

		public void Cut()
		{
			if (!CanCut())
				return;
			Copy();
			Insert(string.Empty, false);
		}

		public void Copy()
		{
			if (CanCopy())
				Clipboard.SetText(Source.SelectedText);
		}

		public void Paste()
		{
			if (CanPaste())
				Insert(Clipboard.GetText(), false);
		}

		public void SelectAll()
		{
			Source.Select(Point.Empty, new Point(int.MaxValue, int.MaxValue));
		}

		/// <summary>
		/// Selects the caret's line with its line break.
		/// </summary>
		public void SelectLine()
		{
			int line = Source.Position.Y;
			Source.Select(new Point(0, line), line < Source.Lines.Count - 1 ? new Point(0, line + 1) : new Point(int.MaxValue, line));
		}

		/// <summary>
		/// Replaces the selection, or inserts at the caret.
		/// </summary>
		internal void Insert(string text, bool typed)
		{
			Source.Replace(Source.SelStart, Source.SelEnd, text, typed);
		}
	}

	public class SyntaxEdit : Control
	{
		private static readonly StringFormat format = new StringFormat(StringFormat.GenericTypographic)
		{
			FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap
		};
		/// <summary>
		/// Measures text without the control's handle, so sizes are known before it shows.
		/// </summary>
		private static readonly Graphics measure = Graphics.FromImage(new Bitmap(1, 1));
		private static readonly Brush selectionBrush = new SolidBrush(Color.FromArgb(173, 214, 255));
		private readonly VScrollBar vScroll = new VScrollBar { Dock = DockStyle.Right, Cursor = Cursors.Default };
		private readonly HScrollBar hScroll = new HScrollBar { Dock = DockStyle.Bottom, Cursor = Cursors.Default };
		private readonly Timer hoverTimer = new Timer { Interval = 600 };
		private readonly ToolTip hint = new ToolTip();
		private SyntaxSource source;
		private SearchDialog searchDialog;
		private GotoLineDialog gotoLineDialog;
		private Point mouse;
		private bool dragging;
		private Point lastPosition;
		private Point lastAnchor;

		public event EventHandler GutterClick;
		public event CodeCompletionEvent NeedCodeCompletion;
		public event NotifyEvent SourceStateChanged;

		public SyntaxEdit()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			ForeColor = SystemColors.WindowText;
			Cursor = Cursors.IBeam;
			Font = new Font(FontFamily.GenericMonospace, 10);
			Selection = new Selection(this);
			Printing = new Printing(this);
			Controls.Add(vScroll);
			Controls.Add(hScroll);
			vScroll.ValueChanged += delegate { Invalidate(); };
			hScroll.ValueChanged += delegate { Invalidate(); };
			hoverTimer.Tick += HoverTick;
			Source = null;
		}

		/// <summary>
		/// The shown text source. Views may share one; setting null detaches the view, which
		/// then shows an empty source of its own.
		/// </summary>
		public SyntaxSource Source
		{
			get { return source; }
			set
			{
				if (source != null)
					source.Changed -= SourceChanged;
				source = value ?? new SyntaxSource();
				source.Changed += SourceChanged;
				SourceChanged(source, EventArgs.Empty);
			}
		}

		public Selection Selection { get; }
		public Gutter Gutter { get; } = new Gutter();
		public List<EditLineStyle> LineStyles { get; } = new List<EditLineStyle>();
		public CodeCompletionBox CodeCompletionBox { get; } = new CodeCompletionBox();
		public Printing Printing { get; }

		public SearchDialog SearchDialog
		{
			get { return searchDialog ?? (searchDialog = new SearchDialog()); }
		}

		public GotoLineDialog GotoLineDialog
		{
			get { return gotoLineDialog ?? (gotoLineDialog = new GotoLineDialog()); }
		}

		public TextLines Lines
		{
			get { return source.Lines; }
		}

		/// <summary>
		/// The caret as column and 0-based line.
		/// </summary>
		public Point Position
		{
			get { return source.Position; }
			set { source.Position = value; }
		}

		public void MoveToLine(int line)
		{
			Position = new Point(0, line);
			MakeVisible(Position, true);
		}

		/// <summary>
		/// Scrolls the position into view, to the middle of the view when center is set.
		/// </summary>
		public void MakeVisible(Point position, bool center)
		{
			position = source.Clamp(position);
			int visible = VisibleLines;
			int top = vScroll.Value;
			if (position.Y < top || position.Y >= top + visible)
				top = center ? position.Y - visible / 2 : position.Y < top ? position.Y : position.Y - visible + 1;
			vScroll.Value = Math.Max(0, Math.Min(top, MaxTop));
			int x = (int)Measure(source.lines[position.Y].Substring(0, position.X));
			int width = TextWidth;
			if (x < hScroll.Value || x > hScroll.Value + width - 10)
				hScroll.Value = Math.Max(0, Math.Min(x - width / 2, Math.Max(0, hScroll.Maximum - hScroll.LargeChange + 1)));
			Invalidate();
		}

		/// <summary>
		/// The column and line of the character under a client point, clamped into the text.
		/// </summary>
		public Point ScreenToText(int x, int y)
		{
			return HitTest(x, y, false);
		}

		/// <summary>
		/// Shows the members' DisplayText in a hint below the caret.
		/// </summary>
		public void ShowCodeCompletionHint(IListMembers members, string title)
		{
			Point caret = source.Position;
			int x = (int)TextX(source.lines[caret.Y], caret.X);
			hint.ToolTipTitle = title ?? string.Empty;
			hint.Show(string.Join(Environment.NewLine, members.Select(m => m.DisplayText)), this,
				x, (caret.Y - vScroll.Value + 1) * LineHeight, 10000);
		}

		public void SaveFile(string fileName)
		{
			source.SaveFile(fileName);
		}

		private int LineHeight
		{
			get { return Font.Height; }
		}

		private int VisibleLines
		{
			get { return Math.Max(1, (ClientSize.Height - hScroll.Height) / LineHeight); }
		}

		private int MaxTop
		{
			get { return Math.Max(0, source.Lines.Count - VisibleLines); }
		}

		private int TextWidth
		{
			get { return Math.Max(1, ClientSize.Width - vScroll.Width - Gutter.Width - 2); }
		}

		private float Measure(string text)
		{
			return text.Length == 0 ? 0 : measure.MeasureString(text.Replace("\t", "    "), Font, int.MaxValue, format).Width;
		}

		/// <summary>
		/// The client x of a column in a line.
		/// </summary>
		private float TextX(string line, int column)
		{
			return Gutter.Width + 2 - hScroll.Value + Measure(line.Substring(0, Math.Min(column, line.Length)));
		}

		/// <summary>
		/// The text position at a client point: the nearest caret place, or the character under it.
		/// </summary>
		private Point HitTest(int x, int y, bool nearest)
		{
			int line = Math.Max(0, Math.Min(source.Lines.Count - 1, vScroll.Value + (int)Math.Floor((double)y / LineHeight)));
			string text = source.lines[line];
			int column = 0;
			float left = TextX(text, 0);
			while (column < text.Length)
			{
				float right = TextX(text, column + 1);
				if (x < (nearest ? (left + right) / 2 : right))
					break;
				left = right;
				column++;
			}
			return new Point(column, line);
		}

		private Point Step(Point p, bool forward)
		{
			if (!forward)
				return p.X > 0 ? new Point(p.X - 1, p.Y) : p.Y > 0 ? new Point(int.MaxValue, p.Y - 1) : p;
			if (p.X < source.lines[p.Y].Length)
				return new Point(p.X + 1, p.Y);
			return p.Y < source.Lines.Count - 1 ? new Point(0, p.Y + 1) : p;
		}

		private void SourceChanged(object sender, EventArgs e)
		{
			UpdateScrollBars();
			Invalidate();
			if (SourceStateChanged != null)
				SourceStateChanged(this, new NotifyEventArgs());
			if (source.Position != lastPosition || source.Anchor != lastAnchor)
			{
				lastPosition = source.Position;
				lastAnchor = source.Anchor;
				Selection.OnSelectionChanged();
			}
		}

		private void UpdateScrollBars()
		{
			vScroll.LargeChange = VisibleLines;
			vScroll.Maximum = Math.Max(0, source.Lines.Count - 1);
			vScroll.Value = Math.Min(vScroll.Value, MaxTop);
			string longest = source.lines.OrderByDescending(l => l.Length).First();
			hScroll.Maximum = (int)Measure(longest) + 20;
			hScroll.LargeChange = TextWidth;
			hScroll.Value = Math.Min(hScroll.Value, Math.Max(0, hScroll.Maximum - hScroll.LargeChange + 1));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			int height = LineHeight;
			Point start = source.SelStart;
			Point end = source.SelEnd;
			g.FillRectangle(SystemBrushes.Control, 0, 0, Gutter.Width, ClientSize.Height);
			for (int line = vScroll.Value, y = 0; line < source.Lines.Count && y < ClientSize.Height; line++, y += height)
			{
				string text = source.lines[line];
				Color fore = ForeColor;
				int style = source.LineStyles.GetLineStyle(line);
				if (style >= 0 && style < LineStyles.Count)
				{
					using (Brush back = new SolidBrush(LineStyles[style].BackColor))
						g.FillRectangle(back, Gutter.Width, y, ClientSize.Width, height);
					fore = LineStyles[style].ForeColor;
				}
				if (source.HasSelection && line >= start.Y && line <= end.Y)
				{
					float x1 = TextX(text, line == start.Y ? start.X : 0);
					float x2 = line == end.Y ? TextX(text, end.X) : TextX(text, text.Length) + 6;
					g.FillRectangle(selectionBrush, x1, y, x2 - x1, height);
				}
				using (Brush brush = new SolidBrush(fore))
				{
					g.DrawString(text.Replace("\t", "    "), Font, brush, TextX(text, 0), y, format);
					if (Focused && line == source.Position.Y)
						g.FillRectangle(brush, TextX(text, source.Position.X), y, source.Overwrite ? 4 : 2, height);
				}
				g.FillRectangle(SystemBrushes.Control, 0, y, Gutter.Width, height);
				foreach (int mark in source.BookMarks.At(line))
				{
					int image = mark == int.MaxValue ? 10 : mark;
					if (image < Gutter.Images.Images.Count)
						Gutter.Images.Draw(g, 2, y + (height - Gutter.Images.ImageSize.Height) / 2, image);
				}
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (source != null)
				UpdateScrollBars();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			if (source != null)
				UpdateScrollBars();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			hint.Hide(this);
			if (e.Button != MouseButtons.Left)
				return;
			Point p = HitTest(e.X, e.Y, true);
			if (e.X < Gutter.Width)
			{
				Position = new Point(0, p.Y);
				if ((Gutter.Options & GutterOptions.AllowClick) != 0 && GutterClick != null)
					GutterClick(this, EventArgs.Empty);
				return;
			}
			source.Select((ModifierKeys & Keys.Shift) != 0 ? source.Anchor : p, p);
			dragging = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Cursor = e.X < Gutter.Width ? Cursors.Default : Cursors.IBeam;
			if (dragging && e.Button == MouseButtons.Left)
			{
				source.Select(source.Anchor, HitTest(e.X, e.Y, true));
				MakeVisible(source.Position, false);
			}
			else if (e.Location != mouse)
			{
				mouse = e.Location;
				hoverTimer.Stop();
				hoverTimer.Start();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			dragging = false;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			hoverTimer.Stop();
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			Point p = source.Position;
			int start, end;
			if (source.Lines.GetWord(p.Y, p.X, out start, out end))
				source.Select(new Point(start, p.Y), new Point(end + 1, p.Y));
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			vScroll.Value = Math.Max(0, Math.Min(vScroll.Value - e.Delta / 40, MaxTop));
		}

		/// <summary>
		/// Asks for quick info when the mouse has rested on a character of the text.
		/// </summary>
		private void HoverTick(object sender, EventArgs e)
		{
			hoverTimer.Stop();
			if (mouse.X < Gutter.Width || mouse.Y < 0 || vScroll.Value + mouse.Y / LineHeight >= source.Lines.Count)
				return;
			Point p = HitTest(mouse.X, mouse.Y, false);
			if (p.X < source.lines[p.Y].Length && NeedCodeCompletion != null)
				NeedCodeCompletion(this, new CodeCompletionArgs { CompletionType = CodeCompletionType.QuickInfo });
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.Tab:
				case Keys.Enter:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Every character typed goes into the text, so plain letters are not taken as menu
		/// mnemonics.
		/// </summary>
		protected override bool IsInputChar(char charCode)
		{
			return true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			hint.Hide(this);
			Point p = source.Position;
			switch (e.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
					p = Step(p, e.KeyCode == Keys.Right);
					break;
				case Keys.Up:
				case Keys.Down:
				case Keys.PageUp:
				case Keys.PageDown:
					int lines = e.KeyCode == Keys.Up || e.KeyCode == Keys.Down ? 1 : VisibleLines;
					p.Y += e.KeyCode == Keys.Up || e.KeyCode == Keys.PageUp ? -lines : lines;
					break;
				case Keys.Home:
					p = new Point(0, e.Control ? 0 : p.Y);
					break;
				case Keys.End:
					p = new Point(int.MaxValue, e.Control ? int.MaxValue : p.Y);
					break;
				case Keys.Delete:
					if (!source.HasSelection)
						source.Select(p, Step(p, true));
					if (source.HasSelection)
						Selection.Insert(string.Empty, false);
					return;
				case Keys.Insert:
					source.Overwrite = !source.Overwrite;
					return;
				case Keys.A when e.Control:
					Selection.SelectAll();
					return;
				case Keys.C when e.Control:
					Selection.Copy();
					return;
				case Keys.X when e.Control:
					Selection.Cut();
					return;
				case Keys.V when e.Control:
					Selection.Paste();
					return;
				case Keys.Z when e.Control:
					source.Undo();
					return;
				case Keys.Y when e.Control:
					source.Redo();
					return;
				default:
					return;
			}
			source.Select(e.Shift ? source.Anchor : p, p);
			MakeVisible(source.Position, false);
			e.Handled = true;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			Point p = source.Position;
			char c = e.KeyChar;
			if (c == '\b')
			{
				if (!source.HasSelection)
					source.Select(p, Step(p, false));
				if (source.HasSelection)
					Selection.Insert(string.Empty, false);
			}
			else if (c == '\r')
				Selection.Insert("\n", false);
			else if (c == '\t' || !char.IsControl(c))
			{
				if (source.Overwrite && !source.HasSelection && p.X < source.lines[p.Y].Length)
					source.Select(p, new Point(p.X + 1, p.Y));
				Selection.Insert(c.ToString(), true);
			}
			else
				return;
			MakeVisible(source.Position, false);
			e.Handled = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				source.Changed -= SourceChanged;
				hoverTimer.Dispose();
				hint.Dispose();
				if (searchDialog != null)
					searchDialog.Dispose();
				if (gotoLineDialog != null)
					gotoLineDialog.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
