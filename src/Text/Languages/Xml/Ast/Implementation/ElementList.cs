namespace QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation {
	/// <summary>
	/// Represents the content of an element: a list of nodes, as the document's root is.
	/// </summary>
	public class ElementList : CompilationUnit {
	}
}
