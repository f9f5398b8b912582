using System;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using QuaneniaSoftware.Text.Parsing;

namespace XmlAddonExample {

	public static partial class Program {

		/// <summary>Prints whether the text is well-formed, each parse error (line:col-line:col, 1-based) and the AST as an indented outline.</summary>
		private static int Parse(CodeDocument document, string[] args) {
			// The options set up the language's schema resolver and validator, then the text is parsed again.
			string schema = Option(args, "--schema");
			if (schema != null)
				((XmlSchemaResolver)document.Language.GetService<IXmlSchemaResolver>()).LoadSchemaFromFile(schema);
			var validator = (XmlValidator)document.Language.GetService<IXmlValidator>();
			if (Option(args, "--mode") != null)
				validator.Mode = (XmlValidationMode)Enum.Parse(typeof(XmlValidationMode), Option(args, "--mode"));
			validator.DtdPath = Option(args, "--dtd-path");
			document.SetText(document.CurrentSnapshot.Text);

			var parseData = (IXmlParseData)document.ParseData;
			Console.WriteLine("well-formed: " + (parseData.IsWellFormed ? "true" : "false"));
			foreach (IParseError error in parseData.Errors) {
				var range = error.PositionRange;
				Console.WriteLine("{0}:{1}-{2}:{3} {4}", range.StartPosition.Line + 1, range.StartPosition.Character + 1, range.EndPosition.Line + 1, range.EndPosition.Character + 1, error.Description);
			}
			PrintNode(parseData.Ast, 0);
			return 0;
		}

		/// <summary>Prints a node (its type and value; an attribute as name = value) and, indented below it, its children.</summary>
		private static void PrintNode(IAstNode node, int depth) {
			string text = (node is ElementAttribute attribute ? attribute.Name + " = " + attribute.TextValue : node.Value);
			Console.WriteLine(new string(' ', 2 * depth) + node.GetType().Name + (text != null ? " " + text : string.Empty));
			foreach (IAstNode child in node.Children) {
				if (child != null) PrintNode(child, depth + 1);
			}
		}
	}
}
