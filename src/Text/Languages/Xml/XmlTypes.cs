using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Parsing.LLParser.Implementation;
using QuaneniaSoftware.Text.Tagging;

namespace QuaneniaSoftware.Text.Languages.Xml {

	/// <summary>
	/// Specifies the kind of text at a context's offset. The start tag kinds stand together, from
	/// <see cref="StartTagName"/> to <see cref="StartTagOther"/>.
	/// </summary>
	public enum XmlContextType {
		/// <summary>No known context.</summary>
		None,
		/// <summary>Element content, between tags.</summary>
		Default,
		/// <summary>The name of an end tag.</summary>
		EndTagName,
		/// <summary>The name of a start tag.</summary>
		StartTagName,
		/// <summary>An attribute name in a start tag.</summary>
		StartTagAttributeName,
		/// <summary>An attribute value in a start tag.</summary>
		StartTagAttributeValue,
		/// <summary>Elsewhere in a start tag.</summary>
		StartTagOther,
	}

	/// <summary>Specifies what an <see cref="IXmlValidator"/> validates against.</summary>
	public enum XmlValidationMode {
		/// <summary>The schemas of the language's schema resolver.</summary>
		Schema,
		/// <summary>The document's DTD.</summary>
		Dtd,
		/// <summary>The schemas, with the DTD parsed.</summary>
		SchemaWithDtd,
	}

	/// <summary>Specifies how a formatter spaces the attributes of a tag.</summary>
	public enum XmlAttributeSpacingMode {
		/// <summary>The white space between attributes is kept.</summary>
		Preserve,
		/// <summary>One space stands between attributes.</summary>
		NormalizeWhitespace,
		/// <summary>Each attribute of a tag with several stands on its own line.</summary>
		SeparateLines,
	}

	/// <summary>Specifies how a formatter treats the empty lines between elements.</summary>
	public enum XmlElementSpacingMode {
		/// <summary>Empty lines are kept.</summary>
		Preserve,
		/// <summary>At most one empty line is kept.</summary>
		NormalizeEmptyLines,
		/// <summary>Empty lines are removed.</summary>
		RemoveEmptyLines,
	}

	/// <summary>Provides information about the XSD schemas that a document is edited against.</summary>
	public interface IXmlSchemaResolver {
		string DefaultNamespace { get; set; }
		IDictionary<string, string> DefaultNamespacePrefixMappings { get; }
		XmlSchemaSet SchemaSet { get; }
		XmlSchemaElement GetGlobalSchemaElement(XmlQualifiedName name);
		IEnumerable<XmlSchemaElement> GetGlobalSchemaElements();
		XmlSchemaElement GetChildSchemaElement(XmlSchemaElement parentElement, XmlQualifiedName name);
		IEnumerable<XmlSchemaElement> GetChildSchemaElements(XmlSchemaElement parentElement);
		IEnumerable<XmlSchemaAttribute> GetSchemaAttributes(XmlSchemaElement parentElement);
		string GetDocumentation(XmlSchemaAnnotated source);
		XmlSchemaAttribute ResolveSchemaAttribute(XmlSchemaAttribute attribute);
	}

	/// <summary>Validates parsed XML text.</summary>
	public interface IXmlValidator {
		IEnumerable<IParseError> Validate(IParseRequest request, IAstNode ast);
	}

	/// <summary>The parse data of XML text.</summary>
	public interface IXmlParseData : ILLParseData {
		bool IsWellFormed { get; }
	}

	/// <summary>Provides the classification types of XML tokens.</summary>
	public interface IXmlClassificationTypeProvider {
		IClassificationType XmlAttribute { get; }
		IClassificationType XmlAttributeValue { get; }
		IClassificationType XmlCDataSection { get; }
		IClassificationType XmlComment { get; }
		IClassificationType XmlDeclaration { get; }
		IClassificationType XmlDelimiter { get; }
		IClassificationType XmlEntity { get; }
		IClassificationType XmlName { get; }
		IClassificationType XmlProcessingInstruction { get; }
	}

	/// <summary>Describes the XML at an offset.</summary>
	public interface IXmlContext {
		IList<IXmlElementContext> ElementHierarchy { get; }
		TextSnapshotRange? InitializationSnapshotRange { get; }
		IDictionary<string, string> NamespaceDeclarations { get; }
		IXmlSchemaResolver SchemaResolver { get; }
		TextSnapshotOffset SnapshotOffset { get; }
		IXmlAttributeContext TargetAttribute { get; }
		IXmlElementContext TargetElement { get; }
		XmlContextType Type { get; }
	}

	/// <summary>Describes an element of a context.</summary>
	public interface IXmlElementContext {
		IAstNode AstNode { get; }
		IDictionary<XmlQualifiedName, IXmlAttributeContext> Attributes { get; }
		TextSnapshotRange? EndTagSnapshotRange { get; }
		string Name { get; }
		string Namespace { get; }
		string NamespacePrefix { get; }
		XmlQualifiedName QualifiedName { get; }
		XmlSchemaElement SchemaElement { get; }
		TextSnapshotRange StartTagNameSnapshotRange { get; }
	}

	/// <summary>Describes an attribute of a context.</summary>
	public interface IXmlAttributeContext {
		IXmlElementContext Element { get; }
		string Name { get; }
		TextSnapshotRange NameSnapshotRange { get; }
		string Namespace { get; }
		string NamespacePrefix { get; }
		XmlQualifiedName QualifiedName { get; }
		XmlSchemaAttribute SchemaAttribute { get; }
	}
}
