using QuaneniaSoftware.Text.Parsing.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation {
	/// <summary>
	/// Represents an attribute of a start tag. Its value is its name.
	/// </summary>
	public class ElementAttribute : AstNodeBase {

		/// <summary>
		/// Gets the attribute's name, with any prefix.
		/// </summary>
		public string Name {
			get {
				return this.Value;
			}
		}

		/// <summary>
		/// Gets or sets the attribute's value, without its quotes.
		/// </summary>
		public string TextValue { get; set; }

		/// <summary>
		/// Gets the ID of the AST node.
		/// </summary>
		public override int Id {
			get {
				return XmlAstNodeId.ElementAttribute;
			}
		}
	}
}
