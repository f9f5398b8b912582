using System;
using System.Linq;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;

namespace XmlAddonExample {

	public static partial class Program {

		/// <summary>Prints the XML context at an offset and, with a schema, what completion would offer there.</summary>
		private static int Context(CodeDocument document, string[] args) {
			var language = document.Language;
			var resolver = language.GetService<IXmlSchemaResolver>();
			string schema = Option(args, "--schema");
			if (schema != null) {
				((XmlSchemaResolver)resolver).LoadSchemaFromFile(schema);
				// Setting the same text again has the document parsed after the schema is loaded,
				// so the context below can match schema elements.
				document.SetText(document.CurrentSnapshot.Text);
			}

			// args[2] must be a character offset; a missing or non-numeric value throws.
			var context = language.GetService<XmlContextFactory>().CreateContext(new TextSnapshotOffset(document.CurrentSnapshot, Int32.Parse(args[2])));
			Console.WriteLine("type: " + context.Type);
			var element = context.TargetElement;
			if (element != null)
				Console.WriteLine("target element: {0} prefix={1} namespace={2} schema={3}", element.Name, element.NamespacePrefix ?? "-", element.Namespace ?? "-", element.SchemaElement != null);
			var attribute = context.TargetAttribute;
			if (attribute != null)
				Console.WriteLine("target attribute: {0} prefix={1} namespace={2} schema={3}", attribute.Name, attribute.NamespacePrefix ?? "-", attribute.Namespace ?? "-", attribute.SchemaAttribute != null);
			// The hierarchy and the namespace map may be null; both then print as empty lists.
			Console.WriteLine("hierarchy: " + string.Join(" > ", (context.ElementHierarchy ?? new IXmlElementContext[0]).Select(e => e.Name)));
			// Each declaration prints its value, then "=", then its key.
			Console.WriteLine("namespaces: " + string.Join(", ", (context.NamespaceDeclarations ?? new System.Collections.Generic.Dictionary<string, string>()).Select(d => d.Value + "=" + d.Key)));

			if (schema != null) {
				// The innermost element of the hierarchy is the parent whose schema children are
				// listed; with no hierarchy, or no schema match for it, the global elements are
				// listed.
				var parent = (context.ElementHierarchy ?? new IXmlElementContext[0]).LastOrDefault()?.SchemaElement;
				var elements = (parent != null ? resolver.GetChildSchemaElements(parent) : resolver.GetGlobalSchemaElements());
				Console.WriteLine("elements: " + string.Join(" ", elements.Select(e => e.QualifiedName.Name).OrderBy(n => n)));
				if (element?.SchemaElement != null) {
					Console.WriteLine("attributes: " + string.Join(" ", resolver.GetSchemaAttributes(element.SchemaElement).Select(a => a.QualifiedName.Name).OrderBy(n => n)));
					// No-break spaces are trimmed from both ends of the documentation.
					Console.WriteLine("documentation: " + resolver.GetDocumentation(element.SchemaElement).Trim('\u00a0'));
				}
			}
			return 0;
		}
	}
}
