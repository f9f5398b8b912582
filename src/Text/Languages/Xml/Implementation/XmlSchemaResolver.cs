#define CODE_ANALYSIS

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {

	/// <summary>
	/// Represents a default implementation of a resolver that provides information about an XSD or DTD.
	/// </summary>
	public class XmlSchemaResolver : IXmlSchemaResolver {

		private IDictionary<string, string> defaultNamespacePrefixMappings;
		private XmlSchemaSet schemaSet;

		#region Private Fields

		private Dictionary<XmlQualifiedName, Internal.ElementSubstitutionGroup> elementSubstitutionLookupTable;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlSchemaResolver"/> class.
		/// </summary>
		public XmlSchemaResolver() {
			// The empty key holds the default namespace, so a new resolver maps unprefixed names
			// to no namespace.
			this.defaultNamespacePrefixMappings = new Dictionary<string, string>();
			this.defaultNamespacePrefixMappings[String.Empty] = String.Empty;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Prepares the resolver for use.
		/// </summary>
		private void Init() {
			// Compile schemas if not compiled
			if (this.schemaSet != null) {
				// Adding a schema leaves the set uncompiled, so the next SchemaSet read compiles
				// it and drops the substitution cache, which no longer matches the compiled
				// elements.
				if (!this.schemaSet.IsCompiled) {
					this.schemaSet.Compile();
					this.elementSubstitutionLookupTable = null;
				}

				// The table is built lazily and only rebuilt after it was cleared by a compile or
				// a new SchemaSet, so repeated property reads stay cheap.
				if (this.elementSubstitutionLookupTable == null) {
					// Cache all element substitution members
					this.elementSubstitutionLookupTable = new Dictionary<XmlQualifiedName, Internal.ElementSubstitutionGroup>();
					if (this.schemaSet.GlobalElements != null) {
						foreach (XmlSchemaElement schemaElement in this.schemaSet.GlobalElements.Values) {
							// Only members that name a head are cached, keyed by the head name; an
							// element with an empty substitution group is not a member of any
							// group.
							if ((schemaElement.SubstitutionGroup != null) && (!schemaElement.SubstitutionGroup.IsEmpty)) {
								Internal.ElementSubstitutionGroup substitutionDerivations;
								if (!this.elementSubstitutionLookupTable.TryGetValue(schemaElement.SubstitutionGroup, out substitutionDerivations)) {
									substitutionDerivations = new Internal.ElementSubstitutionGroup(schemaElement.SubstitutionGroup);
									this.elementSubstitutionLookupTable[schemaElement.SubstitutionGroup] = substitutionDerivations;
								}

								// ResolveSchemaElement reads SchemaSet, which calls Init again;
								// the table is already assigned at this point, so the inner call
								// does not rebuild it.
								XmlSchemaElement resolvedSchemaElement = this.ResolveSchemaElement(schemaElement);
								// Abstract members cannot appear in a document, so they are kept
								// out of the group even though the group entry for their head
								// still exists.
								if (!resolvedSchemaElement.IsAbstract)
									substitutionDerivations.Add(resolvedSchemaElement);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Recursively adds elements belonging to an <see cref="XmlSchemaParticle"/> to a set.
		/// </summary>
		/// <param name="particle">The particle from which to retrieve child elements.</param>
		/// <param name="schemaElements">The set to which to add the found child elements.</param>
		/// <param name="elementNamespace">The namespace filter for items to find.</param>
		private void AddChildSchemaElements(XmlSchemaParticle particle, HashSet<XmlSchemaElement> schemaElements, string elementNamespace) {
			XmlSchemaElement schemaElement = particle as XmlSchemaElement;
			if (schemaElement != null) {
				// A ref particle is swapped for its global declaration so the abstract check and
				// the substitution lookup use the real element and its name.
				schemaElement = this.ResolveSchemaElement(schemaElement);
				if (!schemaElement.IsAbstract)
					schemaElements.Add(schemaElement);

				Internal.ElementSubstitutionGroup substitutionDerivations;
				// The table may be null when no schema set exists; in that case only the element
				// itself is offered, with no substitutes.
				if ((this.elementSubstitutionLookupTable != null) && (this.elementSubstitutionLookupTable.TryGetValue(schemaElement.QualifiedName, out substitutionDerivations))) {
					foreach (XmlSchemaElement subSchemaElement in substitutionDerivations)
						schemaElements.Add(subSchemaElement);
				}
			}
			else {
				XmlSchemaGroupBase schemaGroup = particle as XmlSchemaGroupBase;
				if (schemaGroup != null) {
					foreach (XmlSchemaObject item in schemaGroup.Items) {
						// Group items may be non-particle objects such as annotations, which are
						// skipped.
						particle = item as XmlSchemaParticle;
						if (particle != null)
							this.AddChildSchemaElements(particle, schemaElements, elementNamespace);
					}
				}
				else {
					XmlSchemaAny anyElement = particle as XmlSchemaAny;
					if (anyElement != null) {
						// A wildcard offers every non-abstract global element whose namespace
						// passes the any namespace rule, judged against the parent element's
						// namespace.
						var anyElementFilter = new Internal.WordFilter(anyElement.Namespace, elementNamespace);
						HashSet<XmlSchemaElement> globalSchemaElements = this.EvaluateGlobalSchemaElements(anyElementFilter);
						schemaElements.UnionWith(globalSchemaElements);
					}
				}
			}
		}

		/// <summary>
		/// Attempts to retrieve a global <see cref="XmlSchemaElement"/> by its qualified name.
		/// </summary>
		/// <param name="name">The name of the element.</param>
		/// <param name="elementNamespaceFilter">An optional namespace filter.</param>
		/// <returns>The <see cref="XmlSchemaElement"/> that matches the name.</returns>
		private XmlSchemaElement FindGlobalSchemaElement(XmlQualifiedName name, Internal.WordFilter elementNamespaceFilter) {
			if (name == null)
				throw new ArgumentNullException("name");

			// This scans every global element on each call, so lookup cost grows with the schema
			// size rather than using the set's own index.
			IEnumerable<XmlSchemaElement> enumerable = this.EvaluateGlobalSchemaElements(elementNamespaceFilter);
			if (enumerable != null) {
				foreach (XmlSchemaElement element in enumerable)
					if (element.QualifiedName == name)
						return element;
			}

			return null;
		}

		/// <summary>
		/// Evaluates all global schema elements that pass an optional filter.
		/// </summary>
		/// <param name="elementNamespaceFilter">An optional namespace filter.</param>
		/// <returns>A set that contains all matching global schema elements.</returns>
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		private HashSet<XmlSchemaElement> EvaluateGlobalSchemaElements(Internal.WordFilter elementNamespaceFilter) {
			HashSet<XmlSchemaElement> elements = new HashSet<XmlSchemaElement>();
			XmlSchemaSet schemaSet = this.SchemaSet;
			if ((schemaSet != null) && (schemaSet.GlobalElements != null)) {
				foreach (XmlSchemaElement element in schemaSet.GlobalElements.Values) {
					if (!element.IsAbstract) {
						if ((elementNamespaceFilter == null) || elementNamespaceFilter.IsAllowed(element.QualifiedName.Namespace))
							elements.Add(element);
					}
				}
			}

			return elements;
		}

		/// <summary>
		/// Resolves the schema element if it is a <code>ref</code> instance.
		/// </summary>
		/// <param name="element">The element to potentially resolve.</param>
		/// <returns>The resolved element if it is ref based, or the element itself.</returns>
		private XmlSchemaElement ResolveSchemaElement(XmlSchemaElement element) {
			// RefName is never null for a parsed element but is empty when there is no ref; an
			// empty name simply finds no global element and the element itself is returned.
			if ((element != null) && (element.RefName != null)) {
				XmlSchemaElement refElement = this.SchemaSet.GlobalElements[element.RefName] as XmlSchemaElement;
				if (refElement != null)
					return refElement;
			}

			return element;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Adds a unique schema from an <see cref="XmlSchema"/> instance.
		/// </summary>
		/// <param name="schema">The <see cref="XmlSchema"/> instance to add.</param>
		public void AddSchema(XmlSchema schema) {
			if (schema == null)
				throw new ArgumentNullException("schema");
			if (this.schemaSet == null)
				this.schemaSet = new XmlSchemaSet();
			this.schemaSet.Add(schema);
		}


		/// <summary>
		/// Adds a unique schema from a file.
		/// </summary>
		/// <param name="path">The path of the file.</param>
		public void AddSchemaFromFile(string path) {
			if (path == null)
				throw new ArgumentNullException("path");
			// The file is closed once the schema has been read; the set keeps only the parsed
			// schema object.
			using (FileStream stream = File.OpenRead(path))
				this.AddSchema(XmlSchema.Read(stream, null));
		}

		/// <summary>
		/// Adds a unique schema from a stream.
		/// </summary>
		/// <param name="stream">The <see cref="Stream"/> containing the schema to load.</param>
		public void AddSchemaFromStream(Stream stream) {
			if (stream == null)
				throw new ArgumentNullException("stream");
			this.AddSchema(XmlSchema.Read(stream, null));
		}

		/// <summary>
		/// Adds a unique schema from a string.
		/// </summary>
		/// <param name="schemaData">The schema XML content to add to the schema collection.</param>
		public void AddSchemaFromString(string schemaData) {
			// The exception names "schema" although the parameter is schemaData.
			if (schemaData == null)
				throw new ArgumentNullException("schema");
			using (MemoryStream stream = new MemoryStream()) {
				// The writer is not disposed because disposing it would close the memory stream
				// before XmlSchema.Read runs; flushing and rewinding to position 0 is enough for
				// the read to see the full text.
				StreamWriter writer = new StreamWriter(stream);
				writer.Write(schemaData);
				writer.Flush();
				stream.Position = 0;
				this.AddSchema(XmlSchema.Read(stream, null));
			}
		}

		/// <summary>
		/// Gets or sets the default namespace.
		/// </summary>
		/// <value>The default namespace.</value>
		public string DefaultNamespace {
			get {
				string defaultNamespace;
				if (this.defaultNamespacePrefixMappings.TryGetValue(String.Empty, out defaultNamespace))
					return defaultNamespace;
				else
					return null;
			}
			set {
				// A null or empty value removes the default mapping, so the getter then returns
				// null rather than an empty string.
				if (!String.IsNullOrEmpty(value))
					this.defaultNamespacePrefixMappings[String.Empty] = value;
				else if (this.defaultNamespacePrefixMappings.ContainsKey(String.Empty)) {
					this.defaultNamespacePrefixMappings.Remove(String.Empty);
				}
			}
		}

		/// <summary>
		/// Gets the default namespace prefix mappings.
		/// </summary>
		/// <value>The default namespace prefix mappings.</value>
		public IDictionary<string, string> DefaultNamespacePrefixMappings {
			get {
				// The live dictionary is returned, so callers' changes also alter
				// DefaultNamespace.
				return this.defaultNamespacePrefixMappings;
			}
		}

		/// <summary>
		/// Attempts to retrieve a child <see cref="XmlSchemaElement"/> by its qualified name from the specified parent <see cref="XmlSchemaElement"/>.
		/// </summary>
		/// <param name="parentElement">The parent <see cref="XmlSchemaElement"/> to traverse.</param>
		/// <param name="name">The name of the element.</param>
		/// <returns>The <see cref="XmlSchemaElement"/> that matches the name.</returns>
		public XmlSchemaElement GetChildSchemaElement(XmlSchemaElement parentElement, XmlQualifiedName name) {
			if (parentElement == null)
				throw new ArgumentNullException("parentElement");
			if (name == null)
				throw new ArgumentNullException("name");
			IEnumerable<XmlSchemaElement> enumerable = this.GetChildSchemaElements(parentElement);
			if (enumerable != null) {
				foreach (XmlSchemaElement element in enumerable)
					if (element.QualifiedName == name)
						return element;
			}

			return null;
		}

		/// <summary>
		/// Returns an enumerable of child <see cref="XmlSchemaElement"/> instances from the specified parent <see cref="XmlSchemaElement"/>.
		/// </summary>
		/// <param name="parentElement">The parent <see cref="XmlSchemaElement"/> to traverse.</param>
		/// <returns>An enumerable of child <see cref="XmlSchemaElement"/> instances.</returns>
		public IEnumerable<XmlSchemaElement> GetChildSchemaElements(XmlSchemaElement parentElement) {
			if (parentElement == null)
				throw new ArgumentNullException("parentElement");
			HashSet<XmlSchemaElement> schemaElements = new HashSet<XmlSchemaElement>();

			XmlSchemaComplexType complexType = parentElement.ElementSchemaType as XmlSchemaComplexType;
			// Simple types and complex types without a content particle, such as empty or
			// text-only content, yield an empty set.
			if ((complexType != null) && (complexType.ContentTypeParticle != null))
				this.AddChildSchemaElements(complexType.ContentTypeParticle, schemaElements, parentElement.QualifiedName.Namespace);

			return schemaElements;
		}

		/// <summary>
		/// Gets a documentation string for the specified schema source.
		/// </summary>
		/// <param name="source">The schema to evaluate.</param>
		/// <returns>A documentation string, if found; otherwise an empty string.</returns>
		public virtual string GetDocumentation(XmlSchemaAnnotated source) {
			if (source == null)
				throw new ArgumentNullException("source");
			System.Text.StringBuilder documentation = new System.Text.StringBuilder();

			if (source.Annotation != null) {
				foreach (XmlSchemaObject item in source.Annotation.Items) {
					XmlSchemaDocumentation schemaDocumentation = item as XmlSchemaDocumentation;
					if (schemaDocumentation != null) {
						foreach (XmlNode node in schemaDocumentation.Markup) {
							// Each non-empty documentation node is trimmed and followed by a
							// non-breaking space, so the result ends with that separator when
							// anything was found.
							if ((node != null) && (!String.IsNullOrEmpty(node.InnerText)))
								documentation.Append(node.InnerText.Trim() + char.ConvertFromUtf32(160));
						}
					}
				}
			}

			return documentation.ToString();
		}

		/// <summary>
		/// Attempts to retrieve a global <see cref="XmlSchemaElement"/> by its qualified name.
		/// </summary>
		/// <param name="name">The name of the element.</param>
		/// <returns>The <see cref="XmlSchemaElement"/> that matches the name.</returns>
		public XmlSchemaElement GetGlobalSchemaElement(XmlQualifiedName name) {
			return this.FindGlobalSchemaElement(name, null);
		}

		/// <summary>
		/// Returns an enumerable of global <see cref="XmlSchemaElement"/> instances.
		/// </summary>
		/// <returns>An enumerable of global <see cref="XmlSchemaElement"/> instances.</returns>
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		public IEnumerable<XmlSchemaElement> GetGlobalSchemaElements() {
			return this.EvaluateGlobalSchemaElements(null);
		}

		/// <summary>
		/// Returns an enumerable of <see cref="XmlSchemaAttribute"/> instances from the specified parent <see cref="XmlSchemaElement"/>.
		/// </summary>
		public IEnumerable<XmlSchemaAttribute> GetSchemaAttributes(XmlSchemaElement parentElement) {
			if (parentElement == null)
				throw new ArgumentNullException("parentElement");

			List<XmlSchemaAttribute> schemaAttributes = new List<XmlSchemaAttribute>();

			XmlSchemaComplexType complexType = parentElement.ElementSchemaType as XmlSchemaComplexType;
			if (complexType != null) {
				// AttributeUses is filled only after compilation; reading it through an element
				// taken from this resolver means SchemaSet was read and compiled first.
				foreach (object item in complexType.AttributeUses.Values) {
					XmlSchemaAttribute itemAttribute = item as XmlSchemaAttribute;
					if (itemAttribute != null)
						schemaAttributes.Add(this.ResolveSchemaAttribute(itemAttribute));
				}
			}

			return schemaAttributes;
		}

		/// <summary>
		/// Gets the <see cref="XmlSchemaContentType"/> for the specified schema element.
		/// </summary>
		/// <param name="element">The <see cref="XmlSchemaElement"/> to evaluate.</param>
		/// <returns>The <see cref="XmlSchemaContentType"/> for the specific element.</returns>
		public static XmlSchemaContentType GetSchemaElementContentType(XmlSchemaElement element) {
			if (element == null)
				throw new ArgumentNullException("element");

			XmlSchemaType elementSchemaType = element.ElementSchemaType;
			// A missing type is treated as mixed so the editor allows both text and elements when
			// nothing is known.
			if ((elementSchemaType == null) || (elementSchemaType.IsMixed))
				return XmlSchemaContentType.Mixed;

			XmlSchemaComplexType complexType = elementSchemaType as XmlSchemaComplexType;
			if (complexType != null)
				return complexType.ContentType;

			// Any type that is neither mixed nor complex is simple, so the element holds text
			// only.
			return XmlSchemaContentType.TextOnly;
		}

		/// <summary>
		/// Gets an enumerable of <see cref="XmlSchemaFacet"/> instances for the specified schema element.
		/// </summary>
		/// <param name="element">The <see cref="XmlSchemaElement"/> to evaluate.</param>
		/// <returns>An enumerable of <see cref="XmlSchemaFacet"/> instances for the specific element.</returns>
		public static IEnumerable<XmlSchemaFacet> GetSchemaElementContentFacets(XmlSchemaElement element) {
			if (element == null)
				throw new ArgumentNullException("element");
			List<XmlSchemaFacet> facets = new List<XmlSchemaFacet>();

			// Only facets declared directly on the element's own restriction are listed; facets
			// inherited from a base type are not collected.
			XmlSchemaSimpleType simpleType = element.ElementSchemaType as XmlSchemaSimpleType;
			if (simpleType != null) {
				XmlSchemaSimpleTypeRestriction simpleTypeRestriction = simpleType.Content as XmlSchemaSimpleTypeRestriction;
				if (simpleTypeRestriction != null) {
					foreach (object itemFacet in simpleTypeRestriction.Facets) {
						// The cast throws if a facet entry is not an XmlSchemaFacet.
						XmlSchemaFacet facet = (XmlSchemaFacet)itemFacet;
						facets.Add(facet);
					}
				}
			}

			return facets;
		}

		/// <summary>
		/// Loads an <see cref="XmlSchema"/>.
		/// </summary>
		/// <param name="schema">The <see cref="XmlSchema"/> to load.</param>
		public void LoadSchema(XmlSchema schema) {
			// Clearing the set first makes Load replace every schema, whereas Add extends the
			// current set.
			this.SchemaSet = null;
			this.AddSchema(schema);
		}

		/// <summary>
		/// Loads an <see cref="XmlSchema"/> from a file.
		/// </summary>
		/// <param name="path">The path to the XML content to add to the schema collection.</param>
		public void LoadSchemaFromFile(string path) {
			this.SchemaSet = null;
			this.AddSchemaFromFile(path);
		}

		/// <summary>
		/// Loads an <see cref="XmlSchema"/> from a <see cref="Stream"/>.
		/// </summary>
		/// <param name="stream">The <see cref="Stream"/> containing the schema to load.</param>
		public void LoadSchemaFromStream(Stream stream) {
			this.SchemaSet = null;
			this.AddSchemaFromStream(stream);
		}

		/// <summary>
		/// Loads an <see cref="XmlSchema"/> from a string.
		/// </summary>
		/// <param name="schemaData">The schema XML content to add to the schema provider.</param>
		public void LoadSchemaFromString(string schemaData) {
			this.SchemaSet = null;
			this.AddSchemaFromString(schemaData);
		}

		/// <summary>
		/// Resolves the schema attribute if it is a <code>ref</code> instance.
		/// </summary>
		/// <param name="attribute">The attribute to potentially resolve.</param>
		/// <returns>The resolved attribute if it is ref based, or the attribute itself.</returns>
		public XmlSchemaAttribute ResolveSchemaAttribute(XmlSchemaAttribute attribute) {
			if ((attribute != null) && (attribute.RefName != null)) {
				XmlSchemaSet schemaSet = this.SchemaSet;
				if ((schemaSet != null) && (schemaSet.GlobalAttributes != null)) {
					// Unlike elements, attributes are looked up directly in the compiled global
					// attribute table by name.
					XmlSchemaAttribute refAttribute = schemaSet.GlobalAttributes[attribute.RefName] as XmlSchemaAttribute;
					if (refAttribute != null)
						return refAttribute;
				}
			}

			return attribute;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the <see cref="XmlSchemaSet"/> being used.
		/// </summary>
		/// <value>The <see cref="XmlSchemaSet"/> being used.</value>
		public XmlSchemaSet SchemaSet {
			get {
				this.Init();
				return this.schemaSet;
			}
			set {
				this.schemaSet = value;
				// Assigning a set, including null, drops the substitution cache so Init rebuilds
				// it from the new set.
				this.elementSubstitutionLookupTable = null;
			}
		}
		#endregion
	}
}
