using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Parsing.LLParser.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {

	/// <summary>
	/// Represents a buffer of tokens.
	/// </summary>
	public class XmlTokenReader : MergableTokenReader {

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlTokenReader"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Lexer")]
		public XmlTokenReader(ITextBufferReader reader, IMergableLexer rootLexer)
			: base(reader, rootLexer) {}

		/// <summary>
		/// Reads the next token without advancing this reader.
		/// </summary>
		/// <returns>
		/// The next token, or a token with an ID of Eof if there are no more tokens.
		/// </returns>
		protected override IToken GetNextToken() {
			// Default, Identifier, Entity and Whitespace are the four IDs from 12000 to 12003, so
			// the loop below skips Entity and Identifier tokens too, not just default and
			// whitespace ones.
			IToken result = base.GetNextToken();
			while ((!base.IsAtEnd) && (result.Id >= XmlTokenId.Default) && (result.Id <= XmlTokenId.Whitespace)) result = base.GetNextToken();
			// At the end of input the last token read is returned even if it falls in that range,
			// so callers can still see one such token.
			return result;
		}
	}
}
