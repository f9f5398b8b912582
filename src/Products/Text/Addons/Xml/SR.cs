using System;
using System.Globalization;

namespace QuaneniaSoftware.Products.Text.Addons.Xml {

	/// <summary>
	/// Names the add-on's resource strings.
	/// </summary>
	public enum SRName {
		ParseErrorExpectingEndTag,
		ParseErrorMultipleRootElements,
		ParseErrorNoRootElement,
		ParseErrorNotExpectingEndTag,
		ParseErrorTagNotClosed,
		TerminalEndTagEndDelimiterErrorAlias,
		TerminalEndTagTextErrorAlias,
		TerminalStartTagAttributeNameErrorAlias,
		TerminalStartTagEndDelimiterErrorAlias,
		TerminalStartTagNameErrorAlias,
	}

	/// <summary>
	/// Provides the add-on's resource strings.
	/// </summary>
	public static class SR {

		/// <summary>
		/// Returns the resource string of the name, formatted with the arguments.
		/// </summary>
		/// <param name="name">The name of the string.</param>
		/// <param name="args">The arguments of the format.</param>
		/// <returns>The string.</returns>
		public static string GetString(SRName name, params object[] args) {
			string format;
			switch (name) {
				case SRName.ParseErrorExpectingEndTag: format = "Expecting end tag '</{0}>'."; break;
				case SRName.ParseErrorMultipleRootElements: format = "Only one root element is allowed."; break;
				case SRName.ParseErrorNoRootElement: format = "The root element is missing."; break;
				case SRName.ParseErrorNotExpectingEndTag: format = "The end tag '</{0}>' is not expected."; break;
				case SRName.ParseErrorTagNotClosed: format = "The tag is not closed."; break;
				case SRName.TerminalEndTagEndDelimiterErrorAlias: format = ">"; break;
				case SRName.TerminalEndTagTextErrorAlias: format = "end tag name"; break;
				case SRName.TerminalStartTagAttributeNameErrorAlias: format = "attribute name"; break;
				case SRName.TerminalStartTagEndDelimiterErrorAlias: format = "> or />"; break;
				case SRName.TerminalStartTagNameErrorAlias: format = "start tag name"; break;
				default: throw new ArgumentOutOfRangeException("name");
			}
			return String.Format(CultureInfo.CurrentCulture, format, args);
		}
	}
}
