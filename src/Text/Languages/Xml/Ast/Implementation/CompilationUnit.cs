using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Ast;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Parsing.Implementation;
using System.Collections.Generic;

namespace QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation {
	/// <summary>
	/// Represents a node in the AST.
	/// </summary>
	[GeneratedCode("LanguageDesigner", "14.1.602.0")]
	public class CompilationUnit : AstNodeBase {

		private IList<IAstNode> nodes;

		/// <summary>
		/// Gets the sequence of AST nodes that directly descend from the node.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator() {
			var baseEnumerator = base.GetChildrenEnumerator();
			if (baseEnumerator != null)
				while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			if (this.nodes != null) {
				var subEnumerator = Nodes.GetEnumerator();
				try {
					while (subEnumerator.MoveNext()) {
						var child = subEnumerator.Current;
						if (child != null) yield return child;
					}
				}
				finally {
					if (subEnumerator != null) subEnumerator.Dispose();
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="IAstNode"/>s.
		/// </summary>
		public IList<IAstNode> Nodes {
			get {
				if (this.nodes == null) this.nodes = new List<IAstNode>();
				return this.nodes;
			}
		}
		
		/// <summary>
		/// Gets whether the node has <see cref="Nodes"/>.
		/// </summary>
		public bool HasNodes {
			get {
				if (this.nodes == null) return false;
				return (this.nodes.Count > 0);
			}
		}

		/// <summary>
		/// Gets the ID of the AST node.
		/// </summary>
		public override int Id {
			get {
				return XmlAstNodeId.CompilationUnit;
			}
		}
	}
}
