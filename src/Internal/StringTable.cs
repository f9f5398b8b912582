// A stand-in for the add-on's hidden string table: its data is not part of this source, so each entry
// returns a placeholder that names its index, never the hidden text.
namespace QuaneniaSoftware.Internal {

	/// <summary>
	/// Stands in for the table of the add-on's hidden strings.
	/// </summary>
	internal static class StringTable {

		/// <summary>
		/// Returns the placeholder of the string at the index.
		/// </summary>
		/// <param name="index">The index of the string.</param>
		/// <returns>A placeholder that names the index.</returns>
		public static string uQr(int index) {
			return "{StringTable:" + index + "}";
		}
	}
}
