using System;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Text.Tagging.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {

	/// <summary>
	/// Represents a token tagger for the language.
	/// </summary>
	public class XmlTokenTagger : TokenTagger {

		/// <summary>
		/// This field is set once in the constructor and never null, because the constructor
		/// rejects null before assigning it.
		/// </summary>
		private readonly IXmlClassificationTypeProvider classificationTypeProvider; 

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlTokenTagger"/> class.
		/// </summary>
		/// <param name="document">The <see cref="ICodeDocument"/> to tag.</param>
		/// <param name="classificationTypeProvider">The <see cref="IXmlClassificationTypeProvider"/> to use for tagging.</param>
		/// <exception cref="ArgumentNullException">If <c>classificationTypeProvider</c> is <c>null</c>.</exception>
		public XmlTokenTagger(ICodeDocument document, IXmlClassificationTypeProvider classificationTypeProvider)
			: base(document) {
			// This check is made after the base constructor has run with the document, so a null
			// provider throws only once the base has done its work.
			if (classificationTypeProvider == null) throw new ArgumentNullException("classificationTypeProvider");

			// The tagger keeps this provider for its whole lifetime; swapping providers means
			// creating a new tagger.
			this.classificationTypeProvider = classificationTypeProvider;
		}

		/// <summary>
		/// Gets the <see cref="IXmlClassificationTypeProvider"/> used for tagging.
		/// </summary>
		/// <value>The <see cref="IXmlClassificationTypeProvider"/> used for tagging.</value>
		public IXmlClassificationTypeProvider ClassificationTypeProvider {
			get {
				return classificationTypeProvider;
			}
		}

		/// <summary>
		/// Returns the classification type of a token, by its id.
		/// </summary>
		/// <param name="token">The <see cref="IToken"/> to classify.</param>
		/// <returns>The <see cref="IClassificationType"/>, or <c>null</c> for a token that has none.</returns>
		protected override IClassificationType ClassifyToken(IToken token) {
			int id = token.Id;
			if (XmlTokenId.IsXmlAttributeClassificationType(id)) return classificationTypeProvider.XmlAttribute;
			if (XmlTokenId.IsXmlAttributeValueClassificationType(id)) return classificationTypeProvider.XmlAttributeValue;
			if (XmlTokenId.IsXmlCDataSectionClassificationType(id)) return classificationTypeProvider.XmlCDataSection;
			if (XmlTokenId.IsXmlCommentClassificationType(id)) return classificationTypeProvider.XmlComment;
			if (XmlTokenId.IsXmlDeclarationClassificationType(id)) return classificationTypeProvider.XmlDeclaration;
			if (XmlTokenId.IsXmlDelimiterClassificationType(id)) return classificationTypeProvider.XmlDelimiter;
			if (XmlTokenId.IsXmlEntityClassificationType(id)) return classificationTypeProvider.XmlEntity;
			if (XmlTokenId.IsXmlNameClassificationType(id)) return classificationTypeProvider.XmlName;
			if (XmlTokenId.IsXmlProcessingInstructionClassificationType(id)) return classificationTypeProvider.XmlProcessingInstruction;
			return null;
		}
	}
}
