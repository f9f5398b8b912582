using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Ast;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Parsing.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation {
	/// <summary>
	/// Represents a node in the AST.
	/// </summary>
	[GeneratedCode("LanguageDesigner", "14.1.602.0")]
	public class Comment : AstNodeBase {

		/// <summary>
		/// Gets the ID of the AST node.
		/// </summary>
		public override int Id {
			get {
				return XmlAstNodeId.Comment;
			}
		}
	}
}
