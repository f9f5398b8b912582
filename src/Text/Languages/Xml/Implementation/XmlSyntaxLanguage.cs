using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml.Lexing;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Tagging;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {

	/// <summary>
	/// Represents the XML language: the start that the host creates. It creates the language's services
	/// and registers them.
	/// </summary>
	public class XmlSyntaxLanguage : SyntaxLanguage {

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlSyntaxLanguage"/> class.
		/// </summary>
		public XmlSyntaxLanguage() : base("Xml") {
			this.RegisterService<ILexer>(new XmlLexer());
			this.RegisterService<IParser>(new XmlParser());
			IXmlClassificationTypeProvider classificationTypeProvider = new XmlClassificationTypeProvider();
			this.RegisterService<IXmlClassificationTypeProvider>(classificationTypeProvider);
			this.RegisterService<ICodeDocumentTaggerProvider>(new XmlTokenTaggerProvider(classificationTypeProvider));
			this.RegisterService<IXmlSchemaResolver>(new XmlSchemaResolver());
			this.RegisterService<IXmlValidator>(new XmlValidator());
			this.RegisterService<XmlContextFactory>(new XmlContextFactory());
			this.RegisterService<ILineCommenter>(new XmlLineCommenter());
			this.RegisterService<IExampleTextProvider>(new XmlExampleTextProvider());
			var textFormatter = new XmlTextFormatter();
			this.RegisterService<ITextFormatter>(textFormatter);
			this.RegisterService<XmlTextFormatter>(textFormatter);
		}
	}
}
