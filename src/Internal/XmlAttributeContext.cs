using System;
using System.Xml;
using System.Xml.Schema;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Languages.Xml;

namespace QuaneniaSoftware.Internal
{
	/// <summary>
	/// Represents a node context that exists within a start tag.
	/// </summary>
	internal class XmlAttributeContext : IXmlAttributeContext
	{

		private IXmlElementContext element;
		/// <summary>
		/// Gets the element in which this attribute exists.
		/// </summary>
		#pragma warning disable 1591
		public IXmlElementContext Element
		{
			get
			{
				return element;
			}
			
			private set
			{
				element = value;
			}
		}
		#pragma warning restore 1591

		/// <summary>
		/// Gets the name of the context's node.
		/// </summary>
		#pragma warning disable 1591
		public string Name
		{
			get
			{
				// The qualified name is only set by the constructor or by internal code, so a null
				// here is still guarded against.
				if (QualifiedName == null)
					return null;
				return QualifiedName.Name;
			}
		}
		#pragma warning restore 1591

		private TextSnapshotRange nameSnapshotRange;
		/// <summary>
		/// Gets the text snapshot range of the name within the element's start tag.
		/// </summary>
		#pragma warning disable 1591
		public TextSnapshotRange NameSnapshotRange
		{
			get
			{
				return nameSnapshotRange;
			}

			private set
			{
				nameSnapshotRange = value;
			}
		}
		#pragma warning restore 1591

		/// <summary>
		/// Gets the namespace of the context's node.
		/// </summary>
		#pragma warning disable 1591
		public string Namespace
		{
			get
			{
				if (QualifiedName == null)
					return null;
				return QualifiedName.Namespace;
			}
		}
		#pragma warning restore 1591

		private string namespacePrefix;
		/// <summary>
		/// Gets the namespace prefix of the context's node.
		/// </summary>
		#pragma warning disable 1591
		public string NamespacePrefix
		{
			get
			{
				return namespacePrefix;
			}
			
			private set
			{
				namespacePrefix = value;
			}
		}
		#pragma warning restore 1591

		private XmlQualifiedName qualifiedName;
		/// <summary>
		/// Gets the node's qualified name.
		/// </summary>
		#pragma warning disable 1591
		public XmlQualifiedName QualifiedName
		{
			get
			{
				return qualifiedName;
			}
			
			internal set
			{
				qualifiedName = value;
			}
		}
		#pragma warning restore 1591

		private XmlSchemaAttribute schemaAttribute;
		/// <summary>
		/// Gets the schema attribute type.
		/// </summary>
		#pragma warning disable 1591
		public XmlSchemaAttribute SchemaAttribute
		{
			get
			{
				return schemaAttribute;
			}
			
			internal set
			{
				schemaAttribute = value;
			}
		}
		#pragma warning restore 1591

		#region Operations
		
		#region XmlAttributeContext
		#pragma warning disable 1591
		/// <summary>
		/// Takes the attribute's parsed name, the element that owns the start tag, and the
		/// prefix-to-namespace map in scope there. None of the three may be null, though the map
		/// may be empty.
		/// </summary>
		public XmlAttributeContext(XmlNameParts attribute, IXmlElementContext element,  System.Collections.Generic.Dictionary<string, string> namespaceDeclarations)
		{
			#pragma warning restore 1591
			if (attribute == null)
				throw new ArgumentNullException(StringTable.uQr(0));
			if (element == null)
				throw new ArgumentNullException(StringTable.uQr(42));
			if (namespaceDeclarations == null)
				throw new ArgumentNullException(StringTable.uQr(72));
			
			Element = element;
			NameSnapshotRange = attribute.GetSnapshotRange();
			NamespacePrefix = attribute.GetPrefix();
				
			// The property keeps a null prefix, while this local copy turns null into an empty
			// string so that the length test below can run without a null check.
			string namespacePrefix = attribute.GetPrefix() ?? string.Empty;
				
			// Determine fully qualified name
			string xmlNamespace;
			// An unprefixed attribute always gets a null namespace, even when the map holds a
			// default-namespace entry. A prefix that has no declaration also gives null rather
			// than throwing. For example, "x:id" with x mapped yields that namespace, while plain
			// "id" yields none.
			if (namespacePrefix.Length == 0 || !namespaceDeclarations.TryGetValue(namespacePrefix, out xmlNamespace))
				xmlNamespace = null;
			// The local name comes from the attribute's Name property, so a prefix and the text
			// around it are already stripped before the qualified name is built.
			QualifiedName = new XmlQualifiedName(attribute.Name, xmlNamespace);
		}
		#endregion
			
		#region ToString
		#pragma warning disable 1591
		public override string ToString()
		#pragma warning restore 1591
		{
			return StringTable.uQr(122) + Name + StringTable.uQr(176);
		}
		#endregion
		
		#endregion
	}
}
