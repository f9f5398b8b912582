using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Languages.Xml;

namespace QuaneniaSoftware.Internal
{
	/// <summary>
	/// Represents a XML element between a start and an end tag.
	/// </summary>
	internal class XmlElementContext : IXmlElementContext
	{
		private IDictionary<XmlQualifiedName, IXmlAttributeContext> attributes;
		private IAstNode astNode;
		private TextSnapshotRange? endTagSnapshotRange;
		private string namespacePrefix;
		private XmlQualifiedName qualifiedName;
		private XmlSchemaElement schemaElement;
		private TextSnapshotRange startTagNameSnapshotRange;

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlElementContext"/> class.
		/// </summary>
		/// <param name="xmlAnalyzerElement">A <see cref="RawTag"/> that provides context.</param>
		/// <param name="namespaces">A dictionary mapping namespace prefixes to namespaces.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <p><paramref name="xmlAnalyzerElement"/> is <see langword="null"/>.</p>
		/// <p>-or-</p>
		/// <p><paramref name="namespaces"/> is <see langword="null"/>.</p>
		/// </exception>
		public XmlElementContext(RawTag xmlAnalyzerElement, Dictionary<string, string> namespaces)
		{
			// Both arguments are checked before any state is set, so a failed call leaves the
			// caller's namespace map unchanged.
			if (xmlAnalyzerElement == null)
				throw new ArgumentNullException("xmlAnalyzerElement");
			if (namespaces == null)
				throw new ArgumentNullException("namespaces");

			// The tag's own fields are copied first; the namespace merge and attribute reading
			// below depend only on the caller's map and the tag's attribute list.
			this.AstNode = xmlAnalyzerElement.GetAstNode();
			this.EndTagSnapshotRange = xmlAnalyzerElement.GetEndTagRange();
			this.NamespacePrefix = xmlAnalyzerElement.GetPrefix();
			this.StartTagNameSnapshotRange = xmlAnalyzerElement.GetStartTagRange();

			// Update the namespaces based on attribute values
			if (xmlAnalyzerElement.GetNamespaces() != null)
				foreach (KeyValuePair<string, string> pair in xmlAnalyzerElement.GetNamespaces())
					namespaces[pair.Key] = pair.Value;

			// Create the qualified name, which includes the namespace URI, when known
			string namespacePrefix = xmlAnalyzerElement.GetPrefix() ?? String.Empty;
			// The merge must run before this lookup so that a prefix declared on this same tag
			// resolves to the namespace it declares there.
			string namespaceURI;
			// An unprefixed element is looked up under the empty-string key, so a default
			// namespace declared under that key applies to it. An unknown prefix leaves the
			// namespace null rather than throwing.
			if (!namespaces.TryGetValue(namespacePrefix, out namespaceURI))
				namespaceURI = null;
			this.QualifiedName = new XmlQualifiedName(xmlAnalyzerElement.Name, namespaceURI);

			// Read attributes
			if ((xmlAnalyzerElement.GetAttributes() != null) && (xmlAnalyzerElement.GetAttributes().Count > 0))
				foreach (XmlNameParts xmlAnalyzerAttribute in xmlAnalyzerElement.GetAttributes())
				{
					// Each attribute receives the already-merged map, so attribute prefixes
					// declared on this tag resolve too. The map is shared with the caller, so
					// declarations persist for later elements.
					XmlAttributeContext xmlAttributeContext = new XmlAttributeContext(xmlAnalyzerAttribute, this, namespaces);
					// Keyed by qualified name, so a later attribute with the same resolved name
					// replaces an earlier one instead of throwing.
					this.Attributes[xmlAttributeContext.QualifiedName] = xmlAttributeContext;
				}
		}

		/// <summary>
		/// Gets the <see cref="IAstNode"/> that represents the element.
		/// </summary>
		/// <value>
		/// The <see cref="IAstNode"/> that represents the element.
		/// </value>
		public IAstNode AstNode
		{
			get { return this.astNode; }
			private set { this.astNode = value; }
		}

		/// <summary>
		/// Gets a dictionary of attributes.
		/// </summary>
		/// <value>A dictionary of attributes.</value>
		public IDictionary<XmlQualifiedName, IXmlAttributeContext> Attributes
		{
			get
			{
				// Created on first access, so the property never returns null, even when the tag
				// has no attributes.
				if (this.attributes == null)
					this.attributes = new Dictionary<XmlQualifiedName, IXmlAttributeContext>();
				return this.attributes;
			}
		}

		/// <summary>
		/// Gets the <see cref="TextSnapshotRange"/> for the end tag.
		/// </summary>
		/// <value>The <see cref="TextSnapshotRange"/> for the end tag.</value>
		public TextSnapshotRange? EndTagSnapshotRange
		{
			get { return this.endTagSnapshotRange; }
			private set { this.endTagSnapshotRange = value; }
		}

		/// <summary>
		/// Gets the element name, without any namespace prefix.
		/// </summary>
		/// <value>The element name.</value>
		public string Name
		{
			get
			{
				// The constructor always assigns a qualified name; the null check only guards
				// access before that assignment.
				return (this.QualifiedName != null ? this.QualifiedName.Name : null);
			}
		}

		/// <summary>
		/// Gets the namespace of the current element; otherwise, returns <see langword="null"/> when unknown.
		/// </summary>
		/// <value>The namespace of the current element.</value>
		public string Namespace
		{
			get
			{
				// Null when the prefix had no entry in the namespace map at construction.
				return (this.QualifiedName != null ? this.QualifiedName.Namespace : null);
			}
		}

		/// <summary>
		/// Gets the namespace prefix.
		/// </summary>
		/// <value>The namespace prefix.</value>
		public string NamespacePrefix
		{
			get { return this.namespacePrefix; }
			private set { this.namespacePrefix = value; }
		}

		/// <summary>
		/// Gets the <see cref="XmlQualifiedName"/> for the element.
		/// </summary>
		/// <value>The <see cref="XmlQualifiedName"/> for the element.</value>
		public XmlQualifiedName QualifiedName
		{
			get { return this.qualifiedName; }
			private set { this.qualifiedName = value; }
		}

		/// <summary>
		/// Gets the <see cref="XmlSchemaElement"/> for the element; otherwise, returns <see langword="null"/> when unknown.
		/// </summary>
		/// <value>The <see cref="XmlSchemaElement"/> for the element.</value>
		public XmlSchemaElement SchemaElement
		{
			get { return this.schemaElement; }
			// Not set by the constructor; it stays null until assembly code assigns it.
			internal set { this.schemaElement = value; }
		}

		/// <summary>
		/// Gets the <see cref="TextSnapshotRange"/> for the tag name of the start tag.
		/// </summary>
		/// <value>The <see cref="TextSnapshotRange"/> for the tag name of the start tag.</value>
		public TextSnapshotRange StartTagNameSnapshotRange
		{
			get { return this.startTagNameSnapshotRange; }
			private set { this.startTagNameSnapshotRange = value; }
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return "Element: " + this.Name + StringTable.uQr(176);
		}
	}
}
