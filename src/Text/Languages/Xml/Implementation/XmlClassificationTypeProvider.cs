using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Text.Tagging.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {

	/// <summary>
	/// Provides the classification types of XML tokens, each keyed by its property's name.
	/// </summary>
	public class XmlClassificationTypeProvider : IXmlClassificationTypeProvider {

		/// <summary>
		/// The first argument is the key, equal to the property name and printed by the tokens
		/// command; the second is the display name.
		/// </summary>
		public IClassificationType XmlAttribute { get; } = new ClassificationType("XmlAttribute", "XML Attribute");
		public IClassificationType XmlAttributeValue { get; } = new ClassificationType("XmlAttributeValue", "XML Attribute Value");
		public IClassificationType XmlCDataSection { get; } = new ClassificationType("XmlCDataSection", "XML CDATA Section");
		public IClassificationType XmlComment { get; } = new ClassificationType("XmlComment", "XML Comment");
		public IClassificationType XmlDeclaration { get; } = new ClassificationType("XmlDeclaration", "XML Declaration");
		public IClassificationType XmlDelimiter { get; } = new ClassificationType("XmlDelimiter", "XML Delimiter");
		public IClassificationType XmlEntity { get; } = new ClassificationType("XmlEntity", "XML Entity");
		public IClassificationType XmlName { get; } = new ClassificationType("XmlName", "XML Name");
		public IClassificationType XmlProcessingInstruction { get; } = new ClassificationType("XmlProcessingInstruction", "XML Processing Instruction");
	}
}
