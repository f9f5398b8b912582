// Stand-in for the editor framework (QuaneniaSoftware.Text.Lexing): tokens, lexers and id providers.
using System.Collections.Generic;

namespace QuaneniaSoftware.Text.Lexing {

	/// <summary>A token read by a lexer.</summary>
	public interface IToken {
		int Id { get; }
		string Key { get; }
		int LexicalStateId { get; }
		int StartOffset { get; }
		int EndOffset { get; }
		int Length { get; }
		TextRange TextRange { get; }
		TextPosition StartPosition { get; }
		TextPosition EndPosition { get; }
		TextPositionRange PositionRange { get; }
	}

	/// <summary>Reads a text into tokens that cover it with no gap or overlap.</summary>
	public interface ILexer {
		/// <summary>Returns the tokens of the text from the reader's offset to its end.</summary>
		IEnumerable<IToken> GetTokens(ITextBufferReader reader);
	}

	/// <summary>A lexer that a merged token reader reads through.</summary>
	public interface IMergableLexer : ILexer {}

	/// <summary>Gives the keys and descriptions of ids.</summary>
	public interface IIdProvider {
		int MinId { get; }
		int MaxId { get; }
		bool ContainsId(int id);
		string GetDescription(int id);
		string GetKey(int id);
	}

	/// <summary>Gives the keys of token ids.</summary>
	public interface ITokenIdProvider : IIdProvider {}

	/// <summary>Gives the keys of lexical state ids.</summary>
	public interface ILexicalStateIdProvider : IIdProvider {}
}

namespace QuaneniaSoftware.Text.Lexing.Implementation {

	/// <summary>A token read by a lexer.</summary>
	public class Token : IToken {
		public Token(int id, string key, int lexicalStateId, TextRange textRange, TextPositionRange positionRange) {
			Id = id;
			Key = key;
			LexicalStateId = lexicalStateId;
			TextRange = textRange;
			PositionRange = positionRange;
		}

		public int Id { get; }
		public string Key { get; }
		public int LexicalStateId { get; }
		public TextRange TextRange { get; }
		public TextPositionRange PositionRange { get; }
		public int StartOffset => TextRange.StartOffset;
		public int EndOffset => TextRange.EndOffset;
		public int Length => TextRange.Length;
		public TextPosition StartPosition => PositionRange.StartPosition;
		public TextPosition EndPosition => PositionRange.EndPosition;
		public override string ToString() => Key + "[" + TextRange + "]";
	}

	/// <summary>A base for token id providers.</summary>
	public abstract class TokenIdProviderBase : ITokenIdProvider {
		public abstract int MinId { get; }
		public abstract int MaxId { get; }
		public abstract bool ContainsId(int id);
		public abstract string GetDescription(int id);
		public abstract string GetKey(int id);
	}

	/// <summary>A base for lexical state id providers.</summary>
	public abstract class LexicalStateIdProviderBase : ILexicalStateIdProvider {
		public abstract int MinId { get; }
		public abstract int MaxId { get; }
		public abstract bool ContainsId(int id);
		public abstract string GetDescription(int id);
		public abstract string GetKey(int id);
	}
}
