// Stand-in for the editor framework (QuaneniaSoftware.Text.Parsing.LLParser): the LL parser's grammar, state and token reader.
using System;
using System.Collections.Generic;
using System.Linq;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Parsing.LLParser.Implementation;

namespace QuaneniaSoftware.Text.Parsing.LLParser {

	/// <summary>What an error handler tells the parser to do next.</summary>
	public interface IParserErrorResult {}

	/// <summary>The error handler results.</summary>
	public static class ParserErrorResults {
		private class Result : IParserErrorResult {
			private readonly string name;
			public Result(string name) { this.name = name; }
			public override string ToString() => name;
		}

		/// <summary>Report the error and go on with the rule.</summary>
		public static readonly IParserErrorResult Continue = new Result("Continue");

		/// <summary>Go on with the rule without reporting an error of the parser's own.</summary>
		public static readonly IParserErrorResult NoReport = new Result("NoReport");
	}

	/// <summary>A node that a rule matched, with its label.</summary>
	public interface IAstNodeMatch {
		string Label { get; }
		IAstNode Node { get; }
	}

	/// <summary>Builds the AST while rules match.</summary>
	public interface IAstNodeBuilder {
		IAstNode RootNode { get; }

		/// <summary>The matches of the rule being parsed.</summary>
		IList<IAstNodeMatch> Matches { get; }
	}

	/// <summary>Reads tokens for the parser, with look-ahead.</summary>
	public interface ITokenReader {
		int Offset { get; }
		IToken Token { get; }
		IToken LookAheadToken { get; }
		bool IsAtEnd { get; }
		IToken GetLookAheadToken(int count);
		IToken Advance();
		bool AdvanceTo(params int[] ids);
		string GetTokenText(IToken token);
		TextPosition OffsetToPosition(int offset);
	}

	/// <summary>The state of one parse.</summary>
	public interface IParserState {
		ITextSnapshot Snapshot { get; }
		ITokenReader TokenReader { get; }
		IAstNodeBuilder AstNodeBuilder { get; }
		object CustomData { get; set; }
		IEnumerable<IParseError> ParseErrors { get; }
		int[] UntargetableParseErrorTokenIds { get; set; }
		void ReportError(IParseError error);
	}

	/// <summary>A grammar: the rules of an LL parser.</summary>
	public class Grammar {
	}
}

namespace QuaneniaSoftware.Text.Parsing.LLParser.Implementation {

	/// <summary>Parse data of an LL parser.</summary>
	public interface ILLParseData : IParseData {
		IAstNode Ast { get; }
		IEnumerable<IParseError> Errors { get; }
		ITextSnapshot Snapshot { get; }
	}

	/// <summary>Parse data of an LL parser.</summary>
	public class LLParseData : ILLParseData {
		public IAstNode Ast { get; set; }
		public IEnumerable<IParseError> Errors { get; set; } = new List<IParseError>();
		public ITextSnapshot Snapshot { get; set; }
	}

	/// <summary>A token reader over the tokens that a lexer reads from a text buffer.</summary>
	public class MergableTokenReader : ITokenReader {
		private readonly ITextBufferReader reader;
		private readonly IEnumerator<IToken> tokens;
		private bool isAtEnd;

		public MergableTokenReader(ITextBufferReader reader, IMergableLexer rootLexer) {
			this.reader = reader;
			tokens = rootLexer.GetTokens(reader).GetEnumerator();
		}

		public int Offset => Token?.EndOffset ?? 0;
		public IToken Token { get; private set; }
		public IToken LookAheadToken => GetLookAheadToken(1);
		public bool IsAtEnd => isAtEnd;

		/// <summary>Reads the next token from the lexer; at the end, an end token.</summary>
		protected virtual IToken GetNextToken() {
			if (tokens.MoveNext()) return tokens.Current;
			isAtEnd = true;
			return null;
		}

		public IToken GetLookAheadToken(int count) => throw new NotImplementedException();
		public IToken Advance() => throw new NotImplementedException();
		public bool AdvanceTo(params int[] ids) => throw new NotImplementedException();
		public string GetTokenText(IToken token) => reader.GetSubstring(token.StartOffset, token.Length);
		public TextPosition OffsetToPosition(int offset) => reader.OffsetToPosition(offset);
	}

	/// <summary>A base for LL parsers.</summary>
	public abstract class LLParserBase : IParser {
		protected LLParserBase(Grammar grammar) { Grammar = grammar; }

		public Grammar Grammar { get; }

		public virtual IParseData Parse(IParseRequest request) => throw new NotImplementedException();

		protected virtual IParseData CreateParseData(IParseRequest request, IParserState state) => throw new NotImplementedException();

		protected virtual void InitializeParserState(IParserState state, IParseRequest request) {}

		protected void InitializeParseData(LLParseData parseData, IParserState state) => throw new NotImplementedException();
	}
}
