using System.Collections.Generic;
using System.Linq;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Parsing.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation {
	/// <summary>
	/// Represents an element: its start tag, the element list of its content and its end tag, as
	/// children in that order. Its value is its name.
	/// </summary>
	public class Element : AstNodeBase {

		/// <summary>
		/// Gets the element's name, with any prefix.
		/// </summary>
		public string Name {
			get {
				return this.Value;
			}
		}

		/// <summary>
		/// Gets the start tag, the first child.
		/// </summary>
		public StartTag StartTag {
			get {
				return this.Children.FirstOrDefault() as StartTag;
			}
		}

		/// <summary>
		/// Gets the end tag, the last child, if there is one.
		/// </summary>
		public EndTag EndTag {
			get {
				return this.Children.LastOrDefault() as EndTag;
			}
		}

		/// <summary>
		/// Gets the attributes of the start tag.
		/// </summary>
		public IEnumerable<ElementAttribute> Attributes {
			get {
				StartTag startTag = this.StartTag;
				return (startTag != null ? startTag.Children.OfType<ElementAttribute>() : Enumerable.Empty<ElementAttribute>());
			}
		}

		/// <summary>
		/// Gets whether the start tag has attributes.
		/// </summary>
		public bool HasAttributes {
			get {
				return this.Attributes.Any();
			}
		}

		/// <summary>
		/// Gets the ID of the AST node.
		/// </summary>
		public override int Id {
			get {
				return XmlAstNodeId.Element;
			}
		}
	}
}
