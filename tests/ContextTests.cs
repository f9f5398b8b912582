/*
 * Builds an XML document of one fixed text, places an offset relative to the first occurrence of a
 * marker string, and checks what the language's context factory reports there: the context type,
 * the target element and attribute, the enclosing elements and the namespace data. A schema loaded
 * into the language's resolver adds schema declarations to those elements and attributes, and one
 * test clears the parse data so the factory works from tokens alone.
 */
using System.Linq;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using Xunit;

namespace QuaneniaSoftware.Text.Languages.Xml.Tests {

	public class ContextTests {

		private const string Text = "<order xmlns:p=\"urn:p\" id=\"1\">\n  <item qty=\"2\">ab &amp;</item>\n  <p:note/>\n  <item \n</order>";

		private const string Schema = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'>"
			+ "<xs:element name='order'><xs:complexType><xs:sequence><xs:element ref='item' maxOccurs='unbounded'/></xs:sequence><xs:attribute name='id'/></xs:complexType></xs:element>"
			+ "<xs:element name='item'><xs:complexType mixed='true'><xs:attribute name='qty' type='xs:int'/></xs:complexType></xs:element></xs:schema>";

		/// <summary>
		/// The offset is the first index of before in Text plus delta, so the marker qty with delta
		/// 1 falls between the q and the t of the first item's attribute name.
		/// </summary>
		private static IXmlContext CreateContext(string before, int delta = 0, string schema = null) {
			var language = new XmlSyntaxLanguage();
			if (schema != null) ((XmlSchemaResolver)language.GetService<IXmlSchemaResolver>()).LoadSchemaFromString(schema);
			var document = new CodeDocument { Language = language };
			document.SetText(Text);
			int offset = Text.IndexOf(before) + delta;
			return language.GetService<XmlContextFactory>().CreateContext(new TextSnapshotOffset(document.CurrentSnapshot, offset));
		}

		/// <summary>
		/// Joins the enclosing elements' names with '/', outermost first as the expected values
		/// read; an empty string means the target has no enclosing element.
		/// </summary>
		private static string Hierarchy(IXmlContext context) => string.Join("/", context.ElementHierarchy.Select(e => e.Name));

		[Fact]
		public void ContextThroughTheLanguageFindsSchemaElementAndAttribute() {
			var context = CreateContext("qty", 1, Schema);
			Assert.Equal(XmlContextType.StartTagAttributeName, context.Type);
			Assert.Equal("item", context.TargetElement.Name);
			Assert.NotNull(context.TargetElement.SchemaElement);
			Assert.Equal("qty", context.TargetAttribute.Name);
			Assert.Equal("qty", context.TargetAttribute.SchemaAttribute.Name);
			// The hierarchy lists the elements around the target, not the target itself: the
			// offset is in item's start tag, so only order appears.
			Assert.Equal("order", Hierarchy(context));
			Assert.NotNull(context.ElementHierarchy[0].SchemaElement);
			// The map goes from namespace URI to prefix, here from the xmlns:p declared on the
			// root.
			Assert.Equal("p", context.NamespaceDeclarations["urn:p"]);
		}

		/// <summary>
		/// Worked offsets: right after the name qty still counts as that attribute's name; just
		/// past the quote that closes id="1", before the '&gt;' of &lt;order&gt;, gives
		/// StartTagOther with order as target and no enclosing element; after the space in the
		/// last, unclosed &lt;item is an attribute-name position with no attribute yet.
		/// </summary>
		[Theory]
		[InlineData("item qty", 1, XmlContextType.StartTagName, "item", null, "order")]
		[InlineData("2\">", 0, XmlContextType.StartTagAttributeValue, "item", "qty", "order")]
		[InlineData("=\"2", 0, XmlContextType.StartTagAttributeName, "item", "qty", "order")]
		[InlineData("ab", 1, XmlContextType.Default, null, null, "order/item")]
		[InlineData("amp;", 0, XmlContextType.Default, null, null, "order/item")]
		[InlineData("item>", 2, XmlContextType.EndTagName, null, null, "order/item")]
		[InlineData(">\n  <p:", 0, XmlContextType.EndTagName, null, null, "order/item")]
		[InlineData("<p:", 1, XmlContextType.StartTagName, "note", null, "order")]
		[InlineData("/>", 0, XmlContextType.StartTagName, "note", null, "order")]
		[InlineData("\">\n  <item", 1, XmlContextType.StartTagOther, "order", null, "")]
		[InlineData("item \n", 5, XmlContextType.StartTagAttributeName, "item", null, "order")]
		[InlineData("id=", 2, XmlContextType.StartTagAttributeName, "order", "id", "")]
		public void ContextTypeAtOffset(string before, int delta, XmlContextType type, string element, string attribute, string hierarchy) {
			var context = CreateContext(before, delta);
			Assert.Equal(type, context.Type);
			Assert.Equal(element, context.TargetElement?.Name);
			Assert.Equal(attribute, context.TargetAttribute?.Name);
			Assert.Equal(hierarchy, Hierarchy(context));
		}

		[Fact]
		public void EndTagBeforeTheScanWindowLeavesTheEnclosingTag() {
			// With no parse data the scan reads 100 tag tokens back, and stops inside <a> after its end tag.
			string text = "<r><a>" + string.Concat(Enumerable.Repeat("<c></c>", 60)) + "</a><b>x";
			var language = new XmlSyntaxLanguage();
			var document = new CodeDocument { Language = language };
			document.SetText(text);
			document.ParseData = null;
			var context = language.GetService<XmlContextFactory>().CreateContext(new TextSnapshotOffset(document.CurrentSnapshot, text.Length));
			// Only b is expected: a ends with </a> before the offset, and r lies beyond the
			// scanned tokens, so it is missing from the hierarchy though it encloses b.
			Assert.Equal("b", Hierarchy(context));
		}

		[Fact]
		public void PrefixedElementTakesItsDeclaredNamespace() {
			// Delta 2 puts the offset inside the name note of <p:note/>, whose prefix p resolves
			// to urn:p through the xmlns:p on the root element.
			var context = CreateContext("note", 2);
			Assert.Equal("p", context.TargetElement.NamespacePrefix);
			Assert.Equal("urn:p", context.TargetElement.Namespace);
		}
	}
}
