/*
 * Kinds of token a parser can report, ending with end-of-input.
 */
using System;

namespace VelneNo.Scripter
{

	internal enum ParserToken {
		Unknown,
		WhiteSpace,
		Digit,
		Identifier,
		ResWord,
		String,
		Comment,
		Eof
	}
}
