using System;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Text.Tagging.Implementation;
using QuaneniaSoftware.Text.Utility;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {
	
	/// <summary>
	/// Represents a tagger provider for producing token taggers for the language.
	/// </summary>
	public class XmlTokenTaggerProvider : TaggerProviderBase<XmlTokenTagger>, ICodeDocumentTaggerProvider {
		
		/// <summary>
		/// The provider passes this same instance to every tagger its factories create.
		/// </summary>
		private IXmlClassificationTypeProvider classificationTypeProvider; 

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlTokenTaggerProvider"/> class.
		/// </summary>
		/// <param name="classificationTypeProvider">The <see cref="IXmlClassificationTypeProvider"/> to use for tagging.</param>
		/// <exception cref="ArgumentNullException">If <c>classificationTypeProvider</c> is <c>null</c>.</exception>
		public XmlTokenTaggerProvider(IXmlClassificationTypeProvider classificationTypeProvider) {
			if (classificationTypeProvider == null) throw new ArgumentNullException("classificationTypeProvider");

			this.classificationTypeProvider = classificationTypeProvider;
		}

		/// <summary>
		/// Returns the tagger for the specified document.
		/// </summary>
		/// <typeparam name="T">The type of <see cref="ITag"/> being produced.</typeparam>
		/// <param name="document">The <see cref="ICodeDocument"/>.</param>
		/// <returns>An <see cref="ITagger{T}"/>.</returns>
		public ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag {
			// This branch runs only when the requested tagger type is one that XmlTokenTagger can
			// be cast to; any other tag type gets null.
			if (typeof(ITagger<T>).IsAssignableFrom(typeof(XmlTokenTagger))) {
				// Create a new TaggerFactory to capture component dependencies
				var taggerFactory = new TaggerFactory(this, document);

				// Get or create the tagger
				return (ITagger<T>)document.Properties.GetOrCreateSingleton<XmlTokenTagger>(
					typeof(ITagger<ITokenTag>),
					taggerFactory.CreateTagger
				);
			}

			// A null result means the requested tag type is not produced here.
			return null;
		}
		
		/// <summary>
		/// Represents a factory for producing token taggers for the language documents.
		/// </summary>
		public class TaggerFactory {
			private ICodeDocument document;
			private XmlTokenTaggerProvider provider;
		
			/// <summary>
			/// Initializes a new instance of the <see cref="TaggerFactory"/> class.
			/// </summary>
			/// <param name="provider">The provider.</param>
			/// <param name="document">The document.</param>
			internal TaggerFactory(XmlTokenTaggerProvider provider, ICodeDocument document) {
				this.provider = provider;
				this.document = document;
			}
			
			/// <summary>
			/// Creates a language token tagger.
			/// </summary>
			/// <returns>A language token tagger.</returns>
			public XmlTokenTagger CreateTagger() {
				// The provider's private field can be read here because the factory is a nested
				// class.
				return new XmlTokenTagger(this.document, this.provider.classificationTypeProvider);
			}
		}
	}
}
