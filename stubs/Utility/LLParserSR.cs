// Stand-in for the editor framework (QuaneniaSoftware.Products.Text.LLParser): the LL parser's messages.
namespace QuaneniaSoftware.Products.Text.LLParser {

	/// <summary>The names of the LL parser's messages.</summary>
	public enum SRName {
		ParseErrorExpectedTerminal,
		ParseErrorExpectedNonTerminal,
		ParseErrorUnexpectedToken,
	}

	/// <summary>The LL parser's messages.</summary>
	public static class SR {
		public static string GetString(SRName name, params object[] args) {
			switch (name) {
				case SRName.ParseErrorExpectedTerminal: return string.Format("Expected '{0}'.", args);
				case SRName.ParseErrorExpectedNonTerminal: return string.Format("Expected {0}.", args);
				default: return string.Format("Unexpected '{0}'.", args);
			}
		}
	}
}
