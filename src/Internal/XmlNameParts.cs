using System;
using QuaneniaSoftware.Text;

namespace QuaneniaSoftware.Internal
{
	/// <summary>
	/// Represents a parsed XML attribute.
	/// </summary>
	internal class XmlNameParts
	{
		/// <summary>
		/// Name and GetPrefix both read this range each time they are called, so changing it
		/// through SetSnapshotRange changes what both of them return.
		/// </summary>
		private TextSnapshotRange snapshotRange;
		#region Name

		/// <summary>
		/// Gets the value of the node stripped of any prefix.
		/// </summary>
		#pragma warning disable 1591
		public string Name
		{
			get
			{
				TextSnapshotRange nameSnapshotRange = GetSnapshotRange();
				string value = nameSnapshotRange.Text;
				// Empty or null range text gives a null name rather than an empty string.
				if (string.IsNullOrEmpty(value))
					return null;

				// Only the first colon counts. Everything after it is the local name, so "a:b:c"
				// gives the local name "b:c".
				int colonIndex = value.IndexOf(StringTable.uQr(182), StringComparison.Ordinal);
				if (colonIndex == -1)
					return value.Trim();

				return value.Substring(colonIndex + 1).Trim();
			}
		}
		#pragma warning restore 1591

		#region GetSnapshotRange
		public TextSnapshotRange GetSnapshotRange()
		{
			return snapshotRange;
		}
		#endregion
		#region SetSnapshotRange
		public void SetSnapshotRange(TextSnapshotRange range)
		{
			snapshotRange = range;
		}
		#endregion
		#endregion
		#region GetPrefix

		/// <summary>
		/// Gets the namespace prefix of the node.
		/// </summary>
		#pragma warning disable 1591
		public string GetPrefix()
		{
			TextSnapshotRange nameSnapshotRange = GetSnapshotRange();
			string value = nameSnapshotRange.Text;
			// An empty name and an unprefixed name both give null, so a null prefix can't tell
			// those two cases apart.
			if (string.IsNullOrEmpty(value))
				return null;
			
			int colonIndex = value.IndexOf(StringTable.uQr(182), StringComparison.Ordinal);
			if (colonIndex == -1)
				return null;

			// The prefix is trimmed separately from the local name, so spaces next to the colon
			// never end up in either part.
			return value.Substring(0, colonIndex).Trim();
		}
		#pragma warning restore 1591
		#endregion
		#region ToString

		/// <summary>
		/// Returns a <see cref="String" /> that represents the current <see cref="XmlNameParts" />.
		/// </summary>
		/// <returns>A <see cref="String" /> that represents the current <see cref="XmlNameParts" />.</returns>
		#pragma warning disable 1591
		public override string ToString()
		#pragma warning restore 1591
		{
			return StringTable.uQr(188) + Name + StringTable.uQr(176);
		}
		#endregion
	}
}
