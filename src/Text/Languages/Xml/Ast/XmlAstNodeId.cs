namespace QuaneniaSoftware.Text.Languages.Xml.Ast {

	/// <summary>
	/// Holds the ids of the XML AST nodes.
	/// </summary>
	public static class XmlAstNodeId {
		public const int CompilationUnit = 15000;
		public const int CDataSection = 15001;
		public const int Comment = 15002;
		public const int ElementAttribute = 15003;
		public const int Element = 15004;
		/// <summary>A list of nodes: the document's root and an element's content, which the context factory walks.</summary>
		public const int ElementList = CompilationUnit;
		public const int StartTag = 15006;
		public const int EndTag = 15007;
	}
}
