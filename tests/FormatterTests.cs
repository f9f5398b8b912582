/*
 * Formats whole XML documents with the language's text formatter and compares the resulting text,
 * for nesting, the attribute and element spacing modes, tag wrapping, a second pass and mixed
 * content. Each case builds a new document with its own tab settings and lets the test set up the
 * formatter before formatting.
 */
using System;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using Xunit;

namespace QuaneniaSoftware.Text.Languages.Xml.Tests {

	public class FormatterTests {

		/// <summary>Formats the whole text with the formatter of an XML document's language and returns the result.</summary>
		private static string Format(string text, Action<XmlTextFormatter> setup = null, int tabSize = 4, bool spaces = false) {
			var document = new CodeDocument { Language = new XmlSyntaxLanguage(), TabSize = tabSize, AutoConvertTabsToSpaces = spaces };
			document.SetText(text);
			setup?.Invoke(document.Language.GetService<XmlTextFormatter>());
			var snapshot = document.CurrentSnapshot;
			var range = new TextPositionRange(snapshot.OffsetToPosition(0), snapshot.OffsetToPosition(snapshot.Length));
			document.Language.GetService<ITextFormatter>().Format(snapshot, TextPositionRange.CreateCollection(range, true), TextFormatMode.All);
			// Formatting changes the document, so the result comes from its current snapshot;
			// snapshot still holds the old text.
			return document.CurrentSnapshot.Text;
		}

		[Fact]
		public void FormatIndentsNestedMarkupThroughTheLanguage() {
			string text = "<r>\n<!-- c --><a x=\"1\"><b>t &amp; u</b><![CDATA[d]]></a>\n\n\n<e/></r>";
			// Each level is one tab, the comment and CDATA section go on lines of their own, the
			// text-only <b> stays on one line, and the two empty lines before <e/> remain.
			Assert.Equal("<r>\n\t<!-- c -->\n\t<a x=\"1\">\n\t\t<b>t &amp; u</b>\n\t\t<![CDATA[d]]>\n\t</a>\n\n\n\t<e/>\n</r>", Format(text));
		}

		[Fact]
		public void CaretWithNoSelectionFormatsTheDocument() {
			var document = new CodeDocument { Language = new XmlSyntaxLanguage() };
			document.SetText("<r><a/></r>");
			// Offset 3 lies between <r> and <a/>, a caret with no selection, yet the whole
			// document is formatted.
			var caret = new TextPositionRange(document.CurrentSnapshot.OffsetToPosition(3));
			document.Language.GetService<ITextFormatter>().Format(document.CurrentSnapshot, TextPositionRange.CreateCollection(caret, true));
			Assert.Equal("<r>\n\t<a/>\n</r>", document.CurrentSnapshot.Text);
		}

		[Theory]
		[InlineData(XmlAttributeSpacingMode.Preserve, "<r>\n\t<a  x=\"1\"   y= \"2\"/>\n\t<b\n z=\"3\"/>\n</r>")]
		[InlineData(XmlAttributeSpacingMode.NormalizeWhitespace, "<r>\n\t<a x=\"1\" y= \"2\" />\n\t<b z=\"3\" />\n</r>")]
		[InlineData(XmlAttributeSpacingMode.SeparateLines, "<r>\n\t<a\n\t\tx=\"1\"\n\t\ty= \"2\" />\n\t<b z=\"3\" />\n</r>")]
		public void AttributeSpacingModes(XmlAttributeSpacingMode mode, string expected) {
			// Every mode drops the space before the '=' of y and keeps the one after it;
			// NormalizeWhitespace leaves single spaces and one before '/>', and SeparateLines puts
			// each attribute of <a> on its own deeper line but keeps the lone attribute of <b> on
			// its tag.
			Assert.Equal(expected, Format("<r>\n<a  x=\"1\"   y = \"2\"/><b\n z=\"3\"/>\n</r>", f => f.AttributeSpacingMode = mode));
			// A tag with an unquoted value is left as written in every mode.
			Assert.Equal("<u x=1/>", Format("<u x=1/>", f => f.AttributeSpacingMode = mode));
		}

		[Theory]
		[InlineData(XmlElementSpacingMode.Preserve, "\n\n\n")]
		[InlineData(XmlElementSpacingMode.NormalizeEmptyLines, "\n\n")]
		[InlineData(XmlElementSpacingMode.RemoveEmptyLines, "\n")]
		public void ElementSpacingModes(XmlElementSpacingMode mode, string breaks) {
			string formatted = Format("<r>\n    <a/>\n  \n\t\n   <b/></r>", f => f.ElementSpacingMode = mode, 2, true);
			// With tab size 2 and spaces each level is two spaces; the two lines holding only
			// spaces or a tab come out as two empty lines, one when normalized, none when removed.
			Assert.Equal("<r>\n  <a/>" + breaks + "  <b/>\n</r>", formatted);
		}

		[Fact]
		public void WrapMovesOnlyTheAttributeThatPassesTheWrapLength() {
			// The second attribute ends at column 21 and stays; the third would pass it.
			Assert.Equal("<r a=\"1\" bbbbbbbb=\"2\"\n  c=\"3\"/>", Format("<r a=\"1\" bbbbbbbb=\"2\" c=\"3\"/>", f => f.TagWrapLength = 21, 2, true));
		}

		[Fact]
		public void FormattedTextComesBackUnchanged() {
			Action<XmlTextFormatter> setup = f => {
				f.AttributeSpacingMode = XmlAttributeSpacingMode.SeparateLines;
				f.ElementSpacingMode = XmlElementSpacingMode.NormalizeEmptyLines;
			};
			string once = Format("<r><a x=\"1\" y=\"2\"><b>t</b>\n\n\n<!-- c --> <c k=\"v\"/></a></r>", setup);
			Assert.Equal(once, Format(once, setup));
		}

		[Fact]
		public void TextOnlyElementStaysOnOneLineAndMixedContentIsSplit() {
			// The text-only <a> stays on one line, while in the mixed <m> the text t and <c/> each
			// get a line and the space after t is dropped.
			Assert.Equal("<r>\n\t<a>t u</a>\n\t<m>\n\t\tt\n\t\t<c/>\n\t</m>\n</r>", Format("<r><a>t u</a><m>t <c/></m></r>"));
		}

		[Fact]
		public void AttributeValueLosesItsLineBreaks() {
			// The CR LF inside the value of k is removed with nothing in its place, giving ab.
			Assert.Equal("<r>\n\t<v k=\"ab\">t</v>\n</r>", Format("<r><v k=\"a\r\nb\">t</v></r>"));
		}
	}
}
