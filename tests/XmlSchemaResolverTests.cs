/*
 * Exercises XmlSchemaResolver on schemas built from inline XSD bodies. The tests cover which
 * global and child elements it offers, and how adding a schema extends the set while loading one
 * replaces it. They also cover how xs:any namespace rules, attribute refs, documentation, content
 * types and facets come out, and how DefaultNamespace maps the empty prefix.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using Xunit;

public class XmlSchemaResolverTests {

	/// <summary>
	/// Sets ns as both the target and the default namespace, keeps prefix t bound to urn:t so
	/// bodies in other namespaces can refer to urn:t components, and qualifies local elements.
	/// </summary>
	static string Xsd(string body, string ns = "urn:t") =>
		"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns:t='urn:t' targetNamespace='" + ns + "' xmlns='" + ns + "' elementFormDefault='qualified'>" + body + "</xs:schema>";

	static XmlSchemaResolver Load(string body) {
		var resolver = new XmlSchemaResolver();
		resolver.LoadSchemaFromString(Xsd(body));
		return resolver;
	}

	static XmlSchemaElement Get(XmlSchemaResolver resolver, string name, string ns = "urn:t") =>
		resolver.GetGlobalSchemaElement(new XmlQualifiedName(name, ns));

	static ISet<string> Names(IEnumerable<XmlSchemaElement> elements) =>
		new HashSet<string>(elements.Select(e => e.QualifiedName.Name));

	static ISet<string> Set(params string[] names) => new HashSet<string>(names);

	/// <summary>
	/// root's children are a, then a choice of b or anything substituting for the abstract head; m1
	/// and the abstract m2 join head's substitution group.
	/// </summary>
	const string Tree =
		"<xs:element name='root'><xs:complexType><xs:sequence><xs:element name='a'/><xs:choice>" +
		"<xs:element name='b'/><xs:element ref='head'/></xs:choice></xs:sequence></xs:complexType></xs:element>" +
		"<xs:element name='head' abstract='true'/><xs:element name='m1' substitutionGroup='head'/>" +
		"<xs:element name='m2' substitutionGroup='head' abstract='true'/>";

	[Fact]
	public void ElementsThroughSequenceChoiceAndSubstitutionGroup() {
		var resolver = Load(Tree);
		// Only top-level, non-abstract declarations count: a and b are local, while head and m2
		// are abstract.
		Assert.Equal(Set("m1", "root"), Names(resolver.GetGlobalSchemaElements()));
		var root = Get(resolver, "root");
		// The abstract head and the abstract member are left out of the children.
		Assert.Equal(Set("a", "b", "m1"), Names(resolver.GetChildSchemaElements(root)));
		Assert.Equal("b", resolver.GetChildSchemaElement(root, new XmlQualifiedName("b", "urn:t")).Name);
		// Lookup matches the namespace as well as the local name.
		Assert.Null(resolver.GetChildSchemaElement(root, new XmlQualifiedName("b", "urn:o")));
	}

	[Fact]
	public void AddExtendsTheSetAndLoadReplacesIt() {
		var resolver = Load(Tree);
		Assert.DoesNotContain("m3", Names(resolver.GetChildSchemaElements(Get(resolver, "root"))));
		// The added schema is in urn:o but joins urn:t's head group; its import names no location,
		// so the reference relies on urn:t already being in the set.
		resolver.AddSchemaFromString(Xsd("<xs:import namespace='urn:t'/><xs:element name='m3' substitutionGroup='t:head'/>", "urn:o"));
		Assert.Equal(Set("m1", "m3", "root"), Names(resolver.GetGlobalSchemaElements()));
		// root's children are worked out from the current set, so m3 appears without reloading
		// anything.
		Assert.Contains("m3", Names(resolver.GetChildSchemaElements(Get(resolver, "root"))));
		resolver.LoadSchemaFromString(Xsd("<xs:element name='z'/>", "urn:z"));
		Assert.Equal(Set("z"), Names(resolver.GetGlobalSchemaElements()));
		Assert.Null(Get(resolver, "root"));
	}


	[Theory]
	[InlineData("", "w,x")]
	[InlineData(" namespace='urn:o'", "x")]
	[InlineData(" namespace='##other'", "x")]
	[InlineData(" namespace='##targetNamespace'", "w")]
	public void AnyOffersTheGlobalElementsItsNamespaceRuleAllows(string rule, string expected) {
		// With w in urn:t and x in urn:o, no rule allows both, urn:o and ##other allow only x, and
		// ##targetNamespace allows only w.
		var resolver = Load("<xs:element name='w'><xs:complexType><xs:sequence><xs:any" + rule + "/></xs:sequence></xs:complexType></xs:element>");
		resolver.AddSchemaFromString(Xsd("<xs:element name='x'/>", "urn:o"));
		Assert.Equal(Set(expected.Split(',')), Names(resolver.GetChildSchemaElements(Get(resolver, "w"))));
	}

	[Fact]
	public void AttributesResolveTheirRef() {
		var resolver = Load("<xs:attribute name='g'/><xs:element name='e'><xs:complexType>" +
			"<xs:attribute ref='g'/><xs:attribute name='l'/></xs:complexType></xs:element>");
		var attributes = resolver.GetSchemaAttributes(Get(resolver, "e")).ToList();
		var g = new XmlQualifiedName("g", "urn:t");
		// The ref resolves to the very same global attribute object; the local l is unqualified,
		// so its name differs from g.
		Assert.Same(resolver.SchemaSet.GlobalAttributes[g], attributes.Single(a => a.QualifiedName == g));
		Assert.Equal("l", attributes.Single(a => a.QualifiedName != g).Name);
	}

	[Fact]
	public void DocumentationTrimsEachEntryAndEndsItWithANoBreakSpace() {
		var resolver = Load("<xs:element name='d'><xs:annotation><xs:documentation> One </xs:documentation>" +
			"<xs:appinfo>x</xs:appinfo><xs:documentation>Two<b>!</b></xs:documentation></xs:annotation></xs:element><xs:element name='n'/>");
		// The appinfo is skipped and " One " becomes "One". The text inside the nested b element
		// comes out as its own entry after "Two".
		Assert.Equal("One\u00A0Two\u00A0!\u00A0", resolver.GetDocumentation(Get(resolver, "d")));
		// An element with no annotation gives an empty string.
		Assert.Equal("", resolver.GetDocumentation(Get(resolver, "n")));
	}

	[Theory]
	[InlineData("s", XmlSchemaContentType.TextOnly, "a,b")]
	[InlineData("mx", XmlSchemaContentType.Mixed, "")]
	[InlineData("el", XmlSchemaContentType.ElementOnly, "")]
	public void ContentTypeAndOwnFacets(string name, XmlSchemaContentType type, string facets) {
		var resolver = Load("<xs:simpleType name='st'><xs:restriction base='xs:string'><xs:maxLength value='5'/></xs:restriction></xs:simpleType>" +
			"<xs:element name='s'><xs:simpleType><xs:restriction base='st'><xs:enumeration value='a'/><xs:enumeration value='b'/></xs:restriction></xs:simpleType></xs:element>" +
			"<xs:element name='mx'><xs:complexType mixed='true'><xs:sequence><xs:element name='c'/></xs:sequence></xs:complexType></xs:element>" +
			"<xs:element name='el'><xs:complexType><xs:sequence><xs:element name='c'/></xs:sequence></xs:complexType></xs:element>");
		var element = Get(resolver, name);
		Assert.Equal(type, XmlSchemaResolver.GetSchemaElementContentType(element));
		// Only facets written on the element's own restriction are returned, so s yields a and b
		// but not maxLength from its base st; the complex types yield none.
		Assert.Equal(facets, string.Join(",", XmlSchemaResolver.GetSchemaElementContentFacets(element).Select(f => f.Value)));
	}

	[Fact]
	public void DefaultNamespaceIsTheEmptyPrefixMapping() {
		var resolver = new XmlSchemaResolver();
		Assert.Equal(string.Empty, resolver.DefaultNamespace);
		resolver.DefaultNamespace = "urn:d";
		Assert.Equal("urn:d", resolver.DefaultNamespacePrefixMappings[""]);
		// Setting null removes the empty-prefix mapping rather than storing null.
		resolver.DefaultNamespace = null;
		Assert.Null(resolver.DefaultNamespace);
		Assert.Empty(resolver.DefaultNamespacePrefixMappings);
	}
}
