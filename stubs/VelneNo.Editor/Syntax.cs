// Stand-in for the maker's separate code-editor product: its common types, syntax parsers and
// code completion types, as far as the debugger demo uses them. The parsers only hold their
// settings; the stand-in neither parses nor colours text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace VelneNo.Common
{
	/// <summary>
	/// A text range; X is a column and Y a 0-based line.
	/// </summary>
	public class Range
	{
		public Point StartPoint;
		public Point EndPoint;

		public Range(int startX, int startY, int endX, int endY)
		{
			StartPoint = new Point(startX, startY);
			EndPoint = new Point(endX, endY);
		}
	}

	public class NotifyEventArgs : EventArgs
	{
	}

	public delegate void NotifyEvent(object sender, NotifyEventArgs e);
}

namespace VelneNo.Syntax
{
	[Flags]
	public enum SyntaxOptions
	{
		None = 0,
		Outline = 1,
		SmartIndent = 2,
		CodeCompletion = 4,
		SyntaxErrors = 8,
		FormatCase = 16,
		QuickInfoTips = 32,
		FormatSpaces = 64
	}

	public enum CodeCompletionType
	{
		/// <summary>
		/// The mouse rests on text.
		/// </summary>
		QuickInfo
	}

	public class CodeCompletionArgs : EventArgs
	{
		public CodeCompletionType CompletionType { get; set; }
	}

	public delegate void CodeCompletionEvent(object sender, CodeCompletionArgs e);
}

namespace VelneNo.Syntax.CodeCompletion
{
	public interface IListMember
	{
		string DisplayText { get; set; }
	}

	public interface IListMembers : IEnumerable<IListMember>
	{
		IListMember AddListMember();
	}

	public class ListMembers : IListMembers
	{
		private readonly List<IListMember> items = new List<IListMember>();

		public IListMember AddListMember()
		{
			IListMember member = new ListMember();
			items.Add(member);
			return member;
		}

		public IEnumerator<IListMember> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}

		private class ListMember : IListMember
		{
			public string DisplayText { get; set; }
		}
	}
}

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// The settings of a language parser, set as a text source's Lexer.
	/// </summary>
	public class Parser
	{
		public int DefaultState { get; set; }
		public SyntaxOptions Options { get; set; }
		public int ParseInterval { get; set; }
		public string XmlScheme { get; set; }
		public char[] CodeCompletionChars { get; set; }
	}

	public class CsParser : Parser
	{
	}

	public class VbParser : Parser
	{
	}

	public class JScriptNETParser : Parser
	{
	}
}
