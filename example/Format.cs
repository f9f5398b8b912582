using System;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;

namespace XmlAddonExample {

	public static partial class Program {

		/// <summary>Formats the whole document with the language's formatter and prints the text.</summary>
		private static int Format(CodeDocument document, string[] args) {
			var formatter = document.Language.GetService<XmlTextFormatter>();
			string value;
			// Enum.Parse throws on a name that is not a member, and int.Parse on a value that is
			// not a number.
			if ((value = Option(args, "--attributes")) != null) formatter.AttributeSpacingMode = Enum.Parse<XmlAttributeSpacingMode>(value);
			if ((value = Option(args, "--elements")) != null) formatter.ElementSpacingMode = Enum.Parse<XmlElementSpacingMode>(value);
			if ((value = Option(args, "--wrap")) != null) formatter.TagWrapLength = int.Parse(value);
			if ((value = Option(args, "--tab")) != null) document.TabSize = int.Parse(value);
			// Always set: tabs are converted only when --spaces is given, whatever the document
			// had before.
			document.AutoConvertTabsToSpaces = (Array.IndexOf(args, "--spaces") >= 0);

			var snapshot = document.CurrentSnapshot;
			// The range runs from offset 0 to the text length, the whole document.
			var range = new TextPositionRange(snapshot.OffsetToPosition(0), snapshot.OffsetToPosition(snapshot.Length));
			formatter.Format(snapshot, TextPositionRange.CreateCollection(range, true), TextFormatMode.All);
			// Formatting replaced the snapshot, so the text is read from the document again.
			Console.Write(document.CurrentSnapshot.Text);
			return 0;
		}
	}
}
