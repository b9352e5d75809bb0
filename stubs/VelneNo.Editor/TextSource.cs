// Stand-in for the maker's separate code-editor product: the text source a SyntaxEdit shows,
// holding the lines, caret, selection, undo history, line styles and bookmarks. Views sharing
// one source share all of these.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using VelneNo.Common;
using VelneNo.Syntax.Parsers;

namespace VelneNo.Editor.TextSource
{
	public interface IImport
	{
		void LoadFile(string fileName);
	}

	public interface IExport
	{
		void SaveFile(string fileName);
	}

	public interface IUndo
	{
		bool CanUndo();
		void Undo();
		bool CanRedo();
		void Redo();
	}

	public class SyntaxSource : IImport, IExport, IUndo
	{
		internal readonly List<string> lines = new List<string> { string.Empty };
		private readonly Stack<KeyValuePair<string, Point>> undo = new Stack<KeyValuePair<string, Point>>();
		private readonly Stack<KeyValuePair<string, Point>> redo = new Stack<KeyValuePair<string, Point>>();
		private Point position;
		private Point anchor;
		private bool readOnly;
		private bool modified;
		private bool overwrite;
		/// <summary>
		/// The last edit was typing that a further keystroke at the caret joins in one undo step.
		/// </summary>
		private bool typing;

		/// <summary>
		/// Raised on any change of text, caret, selection, marks or state.
		/// </summary>
		internal event EventHandler Changed;

		public SyntaxSource()
		{
			Lines = new TextLines(lines);
			LineStyles = new LineStyles(this);
			BookMarks = new BookMarks(this);
		}

		public string FileName { get; set; } = string.Empty;
		public Parser Lexer { get; set; }
		public TextLines Lines { get; }
		public LineStyles LineStyles { get; }
		public BookMarks BookMarks { get; }

		/// <summary>
		/// The caret as column and 0-based line. Setting it clears the selection.
		/// </summary>
		public Point Position
		{
			get { return position; }
			set { Select(value, value); }
		}

		public bool ReadOnly
		{
			get { return readOnly; }
			set { readOnly = value; OnChanged(); }
		}

		public bool Modified
		{
			get { return modified; }
			set { modified = value; OnChanged(); }
		}

		public bool Overwrite
		{
			get { return overwrite; }
			set { overwrite = value; OnChanged(); }
		}

		internal Point Anchor
		{
			get { return anchor; }
		}

		internal bool HasSelection
		{
			get { return position != anchor; }
		}

		internal Point SelStart
		{
			get { return Before(anchor, position) ? anchor : position; }
		}

		internal Point SelEnd
		{
			get { return Before(anchor, position) ? position : anchor; }
		}

		internal string SelectedText
		{
			get { return Text.Substring(ToIndex(SelStart), ToIndex(SelEnd) - ToIndex(SelStart)); }
		}

		internal string Text
		{
			get { return string.Join("\n", lines); }
		}

		internal void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		private static bool Before(Point a, Point b)
		{
			return a.Y < b.Y || (a.Y == b.Y && a.X < b.X);
		}

		internal Point Clamp(Point p)
		{
			int y = Math.Max(0, Math.Min(p.Y, lines.Count - 1));
			return new Point(Math.Max(0, Math.Min(p.X, lines[y].Length)), y);
		}

		internal int ToIndex(Point p)
		{
			int index = p.X;
			for (int i = 0; i < p.Y; i++)
				index += lines[i].Length + 1;
			return index;
		}

		internal Point ToPoint(int index)
		{
			int y = 0;
			while (y < lines.Count - 1 && index > lines[y].Length)
				index -= lines[y++].Length + 1;
			return new Point(index, y);
		}

		/// <summary>
		/// Selects from anchor to caret; the caret ends at caret.
		/// </summary>
		internal void Select(Point anchor, Point caret)
		{
			this.anchor = Clamp(anchor);
			position = Clamp(caret);
			typing = false;
			OnChanged();
		}

		/// <summary>
		/// Replaces the text from start to end with text ('\n' between lines) as one undo step and
		/// leaves the caret after it. Typed text at the caret joins the previous typing step until
		/// a blank is typed.
		/// </summary>
		internal void Replace(Point start, Point end, string text, bool typed)
		{
			if (readOnly)
				return;
			if (!(typed && typing && start == position && text.Trim().Length > 0))
				undo.Push(Save());
			redo.Clear();
			string all = Text;
			int from = ToIndex(start);
			SetText(all.Substring(0, from) + text + all.Substring(ToIndex(end)));
			position = anchor = ToPoint(from + text.Length);
			typing = typed;
			modified = true;
			OnChanged();
		}

		private void SetText(string text)
		{
			lines.Clear();
			lines.AddRange(text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'));
		}

		private KeyValuePair<string, Point> Save()
		{
			return new KeyValuePair<string, Point>(Text, position);
		}

		private void Restore(KeyValuePair<string, Point> state)
		{
			SetText(state.Key);
			modified = true;
			Select(state.Value, state.Value);
		}

		public bool CanUndo()
		{
			return undo.Count > 0;
		}

		public void Undo()
		{
			if (undo.Count == 0)
				return;
			redo.Push(Save());
			Restore(undo.Pop());
		}

		public bool CanRedo()
		{
			return redo.Count > 0;
		}

		public void Redo()
		{
			if (redo.Count == 0)
				return;
			undo.Push(Save());
			Restore(redo.Pop());
		}

		public void LoadFile(string fileName)
		{
			SetText(File.ReadAllText(fileName));
			undo.Clear();
			redo.Clear();
			modified = false;
			Select(Point.Empty, Point.Empty);
		}

		public void SaveFile(string fileName)
		{
			File.WriteAllText(fileName, string.Join(Environment.NewLine, lines));
			Modified = false;
		}
	}

	public class TextLines
	{
		private readonly List<string> lines;

		internal TextLines(List<string> lines)
		{
			this.lines = lines;
		}

		public int Count
		{
			get { return lines.Count; }
		}

		public string this[int index]
		{
			get { return lines[index]; }
		}

		/// <summary>
		/// Finds the word (letters, digits, '_') holding the column; end is inclusive. False when
		/// no word character is at the column.
		/// </summary>
		public bool GetWord(int line, int column, out int start, out int end)
		{
			string s = line >= 0 && line < lines.Count ? lines[line] : string.Empty;
			start = end = column;
			if (column < 0 || column >= s.Length || !IsWordChar(s[column]))
				return false;
			while (start > 0 && IsWordChar(s[start - 1]))
				start--;
			while (end < s.Length - 1 && IsWordChar(s[end + 1]))
				end++;
			return true;
		}

		private static bool IsWordChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_';
		}
	}

	/// <summary>
	/// One style per 0-based line; a style is an index into the SyntaxEdit's LineStyles. Lines
	/// keep their styles by number when text is edited.
	/// </summary>
	public class LineStyles
	{
		private readonly Dictionary<int, int> styles = new Dictionary<int, int>();
		private readonly SyntaxSource source;

		internal LineStyles(SyntaxSource source)
		{
			this.source = source;
		}

		/// <summary>
		/// The line's style, or -1 when it has none.
		/// </summary>
		public int GetLineStyle(int line)
		{
			int style;
			return styles.TryGetValue(line, out style) ? style : -1;
		}

		/// <summary>
		/// Gives each line of the range the style. The stand-in styles whole lines, so the columns
		/// and the last argument are not used.
		/// </summary>
		public void SetLineStyle(Range range, int style, int options)
		{
			for (int line = range.StartPoint.Y; line <= range.EndPoint.Y; line++)
				styles[line] = style;
			source.OnChanged();
		}

		/// <summary>
		/// Removes the style when the line has it, otherwise gives the line the style.
		/// </summary>
		public void ToggleLineStyle(int line, int style)
		{
			if (GetLineStyle(line) == style)
				styles.Remove(line);
			else
				styles[line] = style;
			source.OnChanged();
		}

		public void RemoveLineStyle(int line)
		{
			styles.Remove(line);
			source.OnChanged();
		}
	}

	/// <summary>
	/// Bookmarks by 0-based line and index, one a line: setting one replaces the line's mark.
	/// int.MaxValue is the unnumbered bookmark. The gutter shows bookmark n with its image n, and
	/// the unnumbered one with image 10.
	/// </summary>
	public class BookMarks
	{
		private readonly Dictionary<int, int> marks = new Dictionary<int, int>();
		private readonly SyntaxSource source;

		internal BookMarks(SyntaxSource source)
		{
			this.source = source;
		}

		public void SetBookMark(int line, int index)
		{
			marks[line] = index;
			source.OnChanged();
		}

		public void ToggleBookMark(int line, int index)
		{
			if (At(line).Contains(index))
				marks.Remove(line);
			else
				marks[line] = index;
			source.OnChanged();
		}

		public void ClearBookMark(int line, int index)
		{
			if (At(line).Contains(index))
				marks.Remove(line);
			source.OnChanged();
		}

		internal IEnumerable<int> At(int line)
		{
			return marks.Where(m => m.Key == line).Select(m => m.Value);
		}
	}
}
