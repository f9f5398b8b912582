using System;
using System.Linq;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using QuaneniaSoftware.Text.Tagging;

namespace XmlAddonExample {

	public static partial class Program {

		/// <summary>Prints each token: offset, length, key, lexical state key, classification key (or -), text.</summary>
		private static int Tokens(CodeDocument document) {
			var snapshot = document.CurrentSnapshot;
			var tagger = document.Language.GetService<ICodeDocumentTaggerProvider>().GetTagger<ITokenTag>(document);
			// Maps a token's lexical state id to the key printed.
			var states = new XmlLexicalStateId();
			foreach (var tag in tagger.GetTags(new[] { snapshot.SnapshotRange })) {
				var token = tag.Tag.Token;
				// Line breaks and tabs are escaped so each token stays on one tab-separated line;
				// "\r\n" prints as \r\n.
				string text = snapshot.GetSubstring(token.TextRange).Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
				// A token with no classification type prints "-".
				Console.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", token.StartOffset, token.Length, token.Key, states.GetKey(token.LexicalStateId), tag.Tag.ClassificationType?.Key ?? "-", text);
			}
			return 0;
		}
	}
}
