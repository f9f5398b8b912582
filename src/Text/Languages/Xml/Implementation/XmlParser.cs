using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Parsing.LLParser;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {

	/// <summary>
	/// Represents the XML parser: the <see cref="XmlGrammar"/> run over an <see cref="XmlTokenReader"/> that reads
	/// the language's lexer.
	/// </summary>
	public class XmlParser : XmlParserBase {

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlParser"/> class.
		/// </summary>
		public XmlParser() : base(new XmlGrammar()) {}

		/// <summary>
		/// Creates the token reader of a parse.
		/// </summary>
		/// <param name="request">The <see cref="IParseRequest"/> being executed.</param>
		/// <returns>An <see cref="XmlTokenReader"/> over the language's lexer.</returns>
		protected override ITokenReader CreateTokenReader(IParseRequest request) {
			return new XmlTokenReader(request.TextBufferReader, (IMergableLexer)request.Language.GetService<ILexer>());
		}
	}
}
