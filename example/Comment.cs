using System;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;

namespace XmlAddonExample {

	public static partial class Program {

		/// <summary>
		/// Comments or uncomments the lines LINE[-LINE] (1-based) with the language's line commenter and prints
		/// the text after the change. A single LINE is a caret at the start of that line; LINE-LINE selects
		/// those lines, from the start of the first to the end of the last.
		/// </summary>
		private static int Comment(CodeDocument document, string[] args, bool uncomment) {
			var snapshot = document.CurrentSnapshot;
			string[] lines = (args.Length > 2 ? args[2].Split('-') : new string[0]);
			if ((lines.Length < 1) || (lines.Length > 2) || !int.TryParse(lines[0], out int first) || !int.TryParse(lines[lines.Length - 1], out int last)
				|| (first < 1) || (last < first) || (last > snapshot.Lines.Count)) {
				Console.Error.WriteLine("LINE[-LINE] must name lines of FILE (1-based)");
				return 2;
			}

			var range = new TextPositionRange(first - 1, 0, last - 1, (last > first ? snapshot.Lines[last - 1].Length : 0));
			var commenter = document.Language.GetService<ILineCommenter>();
			var ranges = TextPositionRange.CreateCollection(range, false);
			if (uncomment)
				commenter.Uncomment(snapshot, ranges, new TextChangeOptions());
			else
				commenter.Comment(snapshot, ranges, new TextChangeOptions());
			Console.Write(document.CurrentSnapshot.Text);
			return 0;
		}

		/// <summary>Prints the language's example text.</summary>
		private static int Example() {
			Console.WriteLine(new XmlSyntaxLanguage().GetService<IExampleTextProvider>().ExampleText);
			return 0;
		}
	}
}
