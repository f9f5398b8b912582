// Stand-in for the editor framework (QuaneniaSoftware.Text.Implementation): a document, its text changes and readers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Parsing.Implementation;

namespace QuaneniaSoftware.Text.Implementation {

	/// <summary>A document that holds text, a language and its parse data; it parses each new snapshot.</summary>
	public class CodeDocument : ICodeDocument {
		private ISyntaxLanguage language;

		public CodeDocument() {
			CurrentSnapshot = new TextSnapshot(this, string.Empty);
		}

		public ITextSnapshot CurrentSnapshot { get; private set; }
		public int TabSize { get; set; } = 4;
		public bool AutoConvertTabsToSpaces { get; set; }
		public PropertyDictionary Properties { get; } = new PropertyDictionary();
		public IParseData ParseData { get; set; }

		public ISyntaxLanguage Language {
			get => language;
			set {
				language = value;
				CurrentSnapshot = new TextSnapshot(this, CurrentSnapshot.Text);
				Parse();
			}
		}

		public void SetText(string text) {
			var previous = (TextSnapshot)CurrentSnapshot;
			ApplySnapshot(new TextSnapshot(this, text, previous, new List<TextChangeOperation> { new TextChangeOperation(0, previous.Length, (text ?? string.Empty).Length) }));
		}

		public ITextChange CreateTextChange(TextChangeTypes type, ITextChangeOptions options) => new TextChange(this, CurrentSnapshot, type, options);

		internal void ApplySnapshot(TextSnapshot snapshot) {
			CurrentSnapshot = snapshot;
			Parse();
		}

		/// <summary>Parses the current snapshot with the language's parser, if it has one.</summary>
		private void Parse() {
			var parser = language?.GetService<IParser>();
			ParseData = (parser != null ? parser.Parse(new ParseRequest(language, CurrentSnapshot)) : null);
		}
	}

	/// <summary>Options of a text change.</summary>
	public class TextChangeOptions : ITextChangeOptions {
		public TextChangeOffsetDelta OffsetDelta { get; set; } = TextChangeOffsetDelta.SinceOriginalSnapshot;
		public bool RetainSelection { get; set; }
	}

	/// <summary>
	/// A set of text operations applied together. Every offset refers to the snapshot the change was
	/// created on; operations at one offset apply in the order they were added.
	/// </summary>
	public class TextChange : ITextChange {
		private readonly CodeDocument document;
		private readonly List<(int Offset, int Length, string Text)> operations = new List<(int, int, string)>();

		public TextChange(CodeDocument document, ITextSnapshot snapshot, TextChangeTypes type, ITextChangeOptions options) {
			this.document = document;
			Snapshot = snapshot;
			Type = type;
			Options = options;
		}

		public ITextSnapshot Snapshot { get; }
		public TextChangeTypes Type { get; }
		public ITextChangeOptions Options { get; }

		public void InsertText(int offset, string text) => operations.Add((offset, 0, text ?? string.Empty));
		public void ReplaceText(TextRange range, string text) => operations.Add((range.StartOffset, range.Length, text ?? string.Empty));
		public void DeleteText(TextRange range) => operations.Add((range.StartOffset, range.Length, string.Empty));

		/// <summary>Makes the document's next snapshot; returns whether anything changed.</summary>
		public bool Apply() {
			if (operations.Count == 0) return false;
			var current = (TextSnapshot)document.CurrentSnapshot;
			var sorted = operations.Select((op, index) => (op, index)).OrderBy(x => x.op.Offset).ThenBy(x => x.index).Select(x => x.op);
			var text = new System.Text.StringBuilder();
			var applied = new List<TextChangeOperation>();
			string source = current.Text;
			int position = 0;
			foreach (var op in sorted) {
				int start = TextSnapshot.Translate(Snapshot, current, op.Offset, false);
				int end = TextSnapshot.Translate(Snapshot, current, op.Offset + op.Length, true);
				// An operation that overlaps one already applied is skipped.
				if (start < position) continue;
				end = Math.Min(Math.Max(start, end), source.Length);
				text.Append(source, position, start - position);
				text.Append(op.Text);
				applied.Add(new TextChangeOperation(start, end - start, op.Text.Length));
				position = end;
			}
			text.Append(source, position, source.Length - position);
			operations.Clear();
			document.ApplySnapshot(new TextSnapshot(document, text.ToString(), current, applied));
			return true;
		}
	}

	/// <summary>Reads the characters of a snapshot's text.</summary>
	public class TextBufferReader : ITextBufferReader {
		private readonly ITextSnapshot snapshot;
		private readonly string text;
		private readonly Stack<int> offsets = new Stack<int>();

		public TextBufferReader(ITextSnapshot snapshot) { this.snapshot = snapshot; this.text = snapshot.Text; }

		public int Offset { get; set; }
		public int Length => text.Length;
		public bool IsAtEnd => Offset >= text.Length;
		public TextPosition Position => OffsetToPosition(Offset);
		public TextPosition PositionDelta => TextPosition.Zero;

		public char Peek() => (Offset < text.Length ? text[Offset] : '\0');
		public char Read() => (Offset < text.Length ? text[Offset++] : '\0');
		public void Push() => offsets.Push(Offset);
		public void Pop() => Offset = offsets.Pop();

		public string GetSubstring(int offset, int length) {
			int start = Math.Max(0, Math.Min(offset, text.Length));
			return text.Substring(start, Math.Max(0, Math.Min(length, text.Length - start)));
		}

		public TextPosition OffsetToPosition(int offset) => snapshot.OffsetToPosition(offset);

		public TextReader AsTextReader() => new StringReader(text.Substring(Math.Min(Offset, text.Length)));
	}
}
