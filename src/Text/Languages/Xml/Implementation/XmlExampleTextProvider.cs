using QuaneniaSoftware.Internal;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	/// <summary>
	/// Represents a custom <see cref="IExampleTextProvider"/> for XML.
	/// </summary>
	public class XmlExampleTextProvider : IExampleTextProvider
	{
		/// <summary>
		/// Gets the text to use as an example.
		/// </summary>
		/// <value>Example text to place in an editable control demonstrating the language plugin.</value>
		public string ExampleText
		{
			// The example text comes from the string table, so it is not visible here.
			get { return StringTable.uQr(488); }
		}
	}
}
