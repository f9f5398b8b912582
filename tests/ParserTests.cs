/*
 * Parses XML through a document's language and checks the parse data left on the document:
 * well-formedness, the syntax tree and the error list with zero-based line and character spans.
 * One test applies a typing change to see the document parsed again; the rest compare exact
 * errors, in order, for malformed text.
 */
using System.Linq;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using Xunit;

namespace QuaneniaSoftware.Text.Languages.Xml.Tests {

	public class ParserTests {

		private static CodeDocument Load(string text) {
			var document = new CodeDocument { Language = new XmlSyntaxLanguage() };
			document.SetText(text);
			return document;
		}

		/// <summary>Returns the errors as "(line,character)-(line,character) message", zero-based.</summary>
		private static string[] Errors(string text) {
			var parseData = (IXmlParseData)Load(text).ParseData;
			Assert.False(parseData.IsWellFormed);
			return parseData.Errors.Select(e => e.ToString()).ToArray();
		}

		[Fact]
		public void ParsesThroughTheLanguageAndReparsesOnChange() {
			string text = "<?xml version=\"1.0\"?><!DOCTYPE a [<!ELEMENT a ANY>]>\n<a x=\"1\"><b/>text<!--c--><![CDATA[d]]><?pi e?></a>";
			var document = Load(text);
			var parseData = document.ParseData as IXmlParseData;
			Assert.True(parseData.IsWellFormed);
			Assert.Empty(parseData.Errors);
			Assert.Same(document.CurrentSnapshot, parseData.Snapshot);

			var root = Assert.IsType<CompilationUnit>(parseData.Ast);
			// The XML declaration and DOCTYPE add no children, so the compilation unit holds only
			// a.
			var a = Assert.IsType<Element>(Assert.Single(root.Children));
			Assert.Equal("a", a.Name);
			Assert.Equal(text.IndexOf("<a"), a.StartOffset);
			Assert.Equal(text.Length, a.EndOffset);
			var attribute = Assert.Single(a.Attributes);
			Assert.Equal(("x", "1"), (attribute.Name, attribute.TextValue));
			Assert.Equal("a", a.StartTag.Value);
			Assert.Equal("a", a.EndTag.Value);
			Assert.Equal(text.IndexOf("</a>"), a.EndTag.StartOffset);
			// The content list is the element's second child; only b, the comment and the CDATA
			// section become nodes in it, not the text or the processing instruction.
			var content = Assert.IsType<ElementList>(a.Children[1]);
			Assert.Collection(content.Children,
				b => Assert.Equal("b", Assert.IsType<Element>(b).Name),
				c => Assert.Equal("c", Assert.IsType<Comment>(c).Value),
				d => Assert.Equal("d", Assert.IsType<CDataSection>(d).Value));
			// The context factory walks the element and its element list down to the element that holds the offset.
			Assert.Same(content.Children[0], a.FindChildNode(text.IndexOf("<b") + 1).FindChildNode(text.IndexOf("<b") + 1));

			var change = document.CreateTextChange(TextChangeTypes.Typing, new TextChangeOptions());
			change.DeleteText(new TextRange(text.IndexOf("</a>"), text.Length));
			change.Apply();
			parseData = (IXmlParseData)document.ParseData;
			Assert.False(parseData.IsWellFormed);
			// Without </a>, the unclosed-tag error runs from <a at (1,0) to the new end of text,
			// 46 characters into that line.
			Assert.Equal("(1,0)-(1,46) The tag is not closed.", Assert.Single(parseData.Errors).ToString());
		}

		/// <summary>
		/// In &lt;a&gt;&lt;b&gt;&lt;/a&gt; the name a at characters 8 to 9 is reported, that
		/// &lt;/a&gt; then closes a, and only b, spanning &lt;b&gt; from 3 to 6, stays unclosed; in
		/// &lt;a&gt;&lt;/ the missing name is an empty span at the end.
		/// </summary>
		[Theory]
		[InlineData("<a><b></a>", "(0,8)-(0,9) Expecting end tag '</b>'.", "(0,3)-(0,6) The tag is not closed.")]
		[InlineData("<a></b></a>", "(0,5)-(0,6) Expecting end tag '</a>'.")]
		[InlineData("<a/></b>", "(0,6)-(0,7) The end tag '</b>' is not expected.")]
		[InlineData("<a></>", "(0,5)-(0,6) Expected 'end tag name'.", "(0,0)-(0,6) The tag is not closed.")]
		[InlineData("<a></", "(0,5)-(0,5) Expected 'end tag name'.", "(0,3)-(0,5) Expected '>'.", "(0,0)-(0,3) The tag is not closed.")]
		public void ReportsEndTagErrors(string text, params string[] errors) {
			Assert.Equal(errors, Errors(text));
		}

		[Fact]
		public void KeepsTheOuterElementMatchedAfterAStrayEndTag() {
			var parseData = (IXmlParseData)Load("<a><b></c></a>").ParseData;
			Assert.Equal(new[] { "(0,8)-(0,9) Expecting end tag '</b>'.", "(0,12)-(0,13) Expecting end tag '</b>'.", "(0,3)-(0,10) The tag is not closed." },
				parseData.Errors.Select(e => e.ToString()));
			var a = (Element)parseData.Ast.Children.Single();
			// That </a> is reported as expecting </b> yet still becomes a's end tag, while b,
			// unclosed from 3 to the end of </c> at 10, gets none.
			Assert.Equal("a", a.EndTag.Value);
			var b = (Element)a.Children[1].Children.Single();
			Assert.Null(b.EndTag);
		}

		/// <summary>
		/// The second root's name b sits at 5 to 6; a missing root is an empty span at the end of
		/// text, 13 or 0.
		/// </summary>
		[Theory]
		[InlineData("<a/><b/>", "(0,5)-(0,6) Only one root element is allowed.")]
		[InlineData("<!-- only -->", "(0,13)-(0,13) The root element is missing.")]
		[InlineData("", "(0,0)-(0,0) The root element is missing.")]
		public void ReportsRootElementErrors(string text, string error) {
			Assert.Equal(error, Assert.Single(Errors(text)));
		}

		/// <summary>
		/// An unfinished start tag at the end gives only the expected-end error, while an unclosed
		/// comment gets its own error over its text plus one for a.
		/// </summary>
		[Theory]
		[InlineData("<a x=\"1\"", "(0,8)-(0,8) Expected '> or />'.")]
		[InlineData("<a x></a>", "(0,4)-(0,5) Expected '=\"'.")]
		[InlineData("<a x=\"1\" ! y=\"2\"/>", "(0,9)-(0,10) Expected 'attribute name'.")]
		[InlineData("<a>1 < 2</a>", "(0,5)-(0,6) Unexpected '<'.")]
		[InlineData("<a><!-- c", "(0,7)-(0,9) Expected '-->'.", "(0,0)-(0,9) The tag is not closed.")]
		public void ReportsTagAndContentErrors(string text, params string[] errors) {
			Assert.Equal(errors, Errors(text));
		}
	}
}
