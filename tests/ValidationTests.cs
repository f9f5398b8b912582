/*
 * Checks that parsing a document also validates it and reports problems as positioned parse
 * errors. The grammar comes either from a schema loaded into the language's resolver or, in DTD
 * mode, from an internal or external DTD. Each test builds a fresh language through Parse, whose
 * set-up action runs before the document gets its text, so the resolver and validator are
 * configured before the parse that yields the errors.
 */
using System.IO;
using System.Linq;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using Xunit;

namespace QuaneniaSoftware.Text.Languages.Xml.Tests {

	public class ValidationTests {

		/// <summary>
		/// WithSchema fills the {0} slot with nothing, or with a targetNamespace and qualified
		/// element form. Because qty is typed xs:int, a non-numeric value is an error as well as a
		/// missing one.
		/// </summary>
		private const string Schema = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'{0}><xs:element name='order'><xs:complexType><xs:sequence>"
			+ "<xs:element name='item' minOccurs='0' maxOccurs='unbounded'><xs:complexType><xs:attribute name='qty' type='xs:int' use='required'/></xs:complexType></xs:element>"
			+ "</xs:sequence></xs:complexType></xs:element></xs:schema>";

		/// <summary>
		/// This has the same shape as Schema, but qty is CDATA, so under the DTD only its absence
		/// is an error.
		/// </summary>
		private const string Dtd = "<!ELEMENT order (item*)><!ELEMENT item EMPTY><!ATTLIST item qty CDATA #REQUIRED>";

		/// <summary>Parses the text with a language set up by the action and returns its errors as "line:col message" (0-based).</summary>
		private static string[] Parse(string text, System.Action<XmlSyntaxLanguage> setUp) {
			var language = new XmlSyntaxLanguage();
			setUp(language);
			var document = new CodeDocument { Language = language };
			document.SetText(text);
			return ((IXmlParseData)document.ParseData).Errors.Select(e => e.PositionRange.StartPosition.Line + ":" + e.PositionRange.StartPosition.Character + " " + e.Description).ToArray();
		}

		private static System.Action<XmlSyntaxLanguage> WithSchema(string targetNamespace = null) => language => {
			var resolver = (XmlSchemaResolver)language.GetService<IXmlSchemaResolver>();
			resolver.LoadSchemaFromString(string.Format(Schema, targetNamespace != null ? " targetNamespace='" + targetNamespace + "' elementFormDefault='qualified'" : string.Empty));
			// Without a namespace the resolver's existing default is kept; with one, unprefixed
			// element names in the document resolve into it.
			resolver.DefaultNamespace = targetNamespace ?? resolver.DefaultNamespace;
		};

		[Fact]
		public void ParseValidatesAgainstTheLanguagesSchema() {
			Assert.Empty(Parse("<order>\n  <item qty='2'/>\n</order>", WithSchema()));
			var errors = Parse("<order>\n  <item qty='x'/>\n  <item/>\n  <thing/>\n</order>", WithSchema());
			Assert.Equal(new[] { "1:8", "2:3", "3:3" }, errors.Select(e => e.Split(' ')[0]));
			Assert.Contains("'qty'", errors[0]);
			Assert.Contains("'thing'", errors[2]);
		}

		[Fact]
		public void UnprefixedDocumentValidatesAgainstTheDefaultNamespace() {
			Assert.Empty(Parse("<order><item qty='2'/></order>", WithSchema("urn:o")));
			Assert.Single(Parse("<order><item/></order>", WithSchema("urn:o")));
		}

		[Fact]
		public void DtdModeReadsTheInternalSubsetAndTheDtdPath() {
			var errors = Parse("<!DOCTYPE order [" + Dtd + "]>\n<order><item/></order>", language => ((XmlValidator)language.GetService<IXmlValidator>()).Mode = XmlValidationMode.Dtd);
			Assert.Equal("1:8", Assert.Single(errors).Split(' ')[0]);

			string directory = Directory.CreateTempSubdirectory().FullName;
			File.WriteAllText(Path.Combine(directory, "order.dtd"), Dtd);
			errors = Parse("<!DOCTYPE order SYSTEM \"order.dtd\">\n<order><item/></order>", language => {
				var validator = (XmlValidator)language.GetService<IXmlValidator>();
				validator.Mode = XmlValidationMode.Dtd;
				// The relative SYSTEM identifier order.dtd is looked up in this directory.
				validator.DtdPath = directory;
			});
			Assert.Equal("1:8", Assert.Single(errors).Split(' ')[0]);
			// Schema mode, the default, ignores the DTD and without a schema validates nothing.
			Assert.Empty(Parse("<!DOCTYPE order [" + Dtd + "]>\n<order><item/></order>", language => {}));
		}

		[Fact]
		public void TextThatIsNotWellFormedGetsNoValidationError() {
			var errors = Parse("<order>\n  <item qty='x'>\n</order>", WithSchema());
			Assert.NotEmpty(errors);
			// The unclosed item produces a syntax error, but qty='x', which the schema would
			// reject, does not, so text that is not well formed is not validated.
			Assert.DoesNotContain(errors, e => e.Contains("qty"));
		}
	}
}
