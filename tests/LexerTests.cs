/*
 * Checks the XML lexer token by token: most tests lex a bare snapshot with no document and compare
 * each token's key and text, while one goes through a document's language to the token tagger and
 * checks each token's classification. The cases cover content, start and end tags, unclosed
 * markup, comments, processing instructions, the declaration, CDATA and a DOCTYPE.
 */
using System.Linq;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using QuaneniaSoftware.Text.Languages.Xml.Lexing;
using QuaneniaSoftware.Text.Tagging;
using Xunit;

namespace QuaneniaSoftware.Text.Languages.Xml.Tests {

	public class LexerTests {

		/// <summary>Lexes the text and returns each token as "Key:text", joined by spaces.</summary>
		private static string Lex(string text) {
			var tokens = new XmlLexer().GetTokens(new TextBufferReader(new TextSnapshot(null, text))).ToList();
			// Joining the token texts must rebuild the input exactly, so every character belongs
			// to a token, in order.
			Assert.Equal(text, string.Concat(tokens.Select(t => text.Substring(t.StartOffset, t.Length))));
			return string.Join(" ", tokens.Select(t => t.Key + ":" + text.Substring(t.StartOffset, t.Length)));
		}

		[Fact]
		public void TaggerClassifiesTokensThroughTheLanguage() {
			string text = "<?xml version=\"1.0\"?>\n<!DOCTYPE root [<!ENTITY e \"x\">]>\n<!-- note -->\n<root a=\"1\" b='x y'>text &amp; more<![CDATA[<raw>]]><?pi data?><child/></root>\n";
			var document = new CodeDocument { Language = new XmlSyntaxLanguage() };
			document.SetText(text);
			var tagger = document.Language.GetService<ICodeDocumentTaggerProvider>().GetTagger<ITokenTag>(document);
			var tags = tagger.GetTags(new[] { document.CurrentSnapshot.SnapshotRange }).ToList();
			Assert.Equal(text, string.Concat(tags.Select(t => t.SnapshotRange.Text)));
			// Last is used because names such as root occur twice; Classify("root") thus checks
			// the name in </root>.
			string Classify(string tokenText) => tags.Last(t => t.SnapshotRange.Text == tokenText).Tag.ClassificationType?.Key;
			Assert.Equal("XmlName", Classify("root"));
			Assert.Equal("XmlName", Classify("child"));
			Assert.Equal("XmlAttribute", Classify("b"));
			Assert.Equal("XmlAttributeValue", Classify("x y"));
			Assert.Equal("XmlEntity", Classify("&amp;"));
			Assert.Equal("XmlCDataSection", Classify("<raw>"));
			Assert.Equal("XmlComment", Classify(" note "));
			Assert.Equal("XmlProcessingInstruction", Classify("pi data"));
			Assert.Equal("XmlDeclaration", Classify(" version=\"1.0\""));
			Assert.Equal("XmlDelimiter", Classify("/>"));
			Assert.Equal("XmlDelimiter", Classify("<!--"));
			Assert.Equal("XmlDelimiter", Classify("-->"));
			Assert.Equal("XmlDelimiter", Classify("=\""));
			Assert.Equal("XmlDelimiter", Classify("'"));
			Assert.Null(Classify("text"));
			// Offsets 26 to 28 lie inside the <!DOCTYPE delimiter that starts at 22, so a range
			// inside one token yields just that token's tag.
			Assert.Single(tagger.GetTags(new[] { new TextSnapshotRange(document.CurrentSnapshot, 26, 28) }));
		}

		[Fact]
		public void ContentSplitsTextWhitespaceAndEntities() {
			// The space inside a b stays in that text token, the runs before and after it become
			// Whitespace tokens, and &d, not ended by ';', is plain text.
			Assert.Equal("Whitespace:\n   Default:a b Whitespace:   Entity:&#38; Default:c Default:&d Entity:&x;", Lex("\n  a b  &#38;c&d&x;"));
		}

		[Fact]
		public void StartTagReadsNamesAttributesAndEnds() {
			// The name keeps its prefix, '=' with the space and quote after it forms one
			// delimiter, an empty value has no text token, and y may follow the quote with no
			// space.
			Assert.Equal("StartTagStartDelimiter:< StartTagName:p:a StartTagText:  StartTagAttributeName:x StartTagAttributeValueStartDelimiter:= \" StartTagAttributeValueText:1 StartTagAttributeValueEndDelimiter:\" StartTagAttributeName:y StartTagAttributeValueStartDelimiter:=' StartTagAttributeValueEndDelimiter:' StartTagEndDelimiter:/> StartTagStartDelimiter:< StartTagName:b StartTagEndDelimiter:>",
				Lex("<p:a x= \"1\"y=''/><b>"));
			var states = new XmlLexer().GetTokens(new TextBufferReader(new TextSnapshot(null, "<a x='1'>"))).Select(t => t.LexicalStateId).ToArray();
			// The attribute value's delimiters and text carry state 4, the other tokens of the
			// tag, its '>' included, state 2.
			Assert.Equal(new[] { 2, 2, 2, 2, 4, 4, 4, 2 }, states);
		}

		[Fact]
		public void UnclosedStartTagEndsAtTheNextMarkup() {
			// A '<' inside the open <a tag ends it and starts <b, while a '<' followed by a space
			// is an invalid start.
			Assert.Equal("StartTagStartDelimiter:< StartTagName:a StartTagText:  StartTagNextTagStartDelimiter:< StartTagName:b StartTagEndDelimiter:> EndTagStartDelimiter:</ EndTagText:b EndTagEndDelimiter:> InvalidStartTagStartDelimiter:< Whitespace: ",
				Lex("<a <b></b>< "));
		}

		[Fact]
		public void EndTagNameCarriesItsWhitespace() {
			// The space after a goes into EndTagText, and a '<' right after </ leaves that end tag
			// with only its delimiter.
			Assert.Equal("EndTagStartDelimiter:</ EndTagText:a  EndTagEndDelimiter:> EndTagStartDelimiter:</ StartTagStartDelimiter:< StartTagName:b", Lex("</a ></<b"));
		}

		/// <summary>
		/// An empty comment gives no text token, a ']' before ]]&gt; belongs to the CDATA text,
		/// &lt;?xml is a declaration, and an unclosed comment runs its text to the end.
		/// </summary>
		[Theory]
		[InlineData("<!-- c --><!---->", "CommentStartDelimiter:<!-- CommentText: c  CommentEndDelimiter:--> CommentStartDelimiter:<!-- CommentEndDelimiter:-->")]
		[InlineData("<?pi a?><?xml v?>", "ProcessingInstructionStartDelimiter:<? ProcessingInstructionText:pi a ProcessingInstructionEndDelimiter:?> DeclarationStartDelimiter:<?xml DeclarationText: v DeclarationEndDelimiter:?>")]
		[InlineData("<![CDATA[<a>]]]>", "CDataSectionStartDelimiter:<![CDATA[ CDataSectionText:<a>] CDataSectionEndDelimiter:]]>")]
		[InlineData("<!-- open", "CommentStartDelimiter:<!-- CommentText: open")]
		public void DelimitedMarkupReadsTextToItsEnd(string text, string expected) {
			Assert.Equal(expected, Lex(text));
		}

		[Fact]
		public void DocTypeReadsItsInternalSubset() {
			// The ']' inside the quoted entity value does not end the internal subset; names are
			// Identifier tokens and the quoted system literal is Default.
			Assert.Equal("DocTypeDeclarationStartDelimiter:<!DOCTYPE Whitespace:  Identifier:a Whitespace:  Identifier:SYSTEM Whitespace:  Default:\"a.dtd\" Whitespace:  DocTypeDeclarationInternalSubsetStartDelimiter:[ DocTypeDeclarationInternalSubsetText:<!ENTITY e \"]\"> DocTypeDeclarationInternalSubsetEndDelimiter:] DocTypeDeclarationEndDelimiter:>",
				Lex("<!DOCTYPE a SYSTEM \"a.dtd\" [<!ENTITY e \"]\">]>"));
		}
	}
}
