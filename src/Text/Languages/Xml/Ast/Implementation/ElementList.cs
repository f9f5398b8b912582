using QuaneniaSoftware.Text.Parsing.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation {
	/// <summary>
	/// Represents the content of an element: its child elements, comments and CDATA sections.
	/// </summary>
	public class ElementList : AstNodeBase {

		/// <summary>
		/// Gets the ID of the AST node.
		/// </summary>
		public override int Id {
			get {
				return XmlAstNodeId.ElementList;
			}
		}
	}
}
