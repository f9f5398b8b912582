// Stand-in for the editor framework (QuaneniaSoftware.Text): the snapshot, its lines and offset translation.
using System;
using System.Collections.Generic;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Lexing;

namespace QuaneniaSoftware.Text {

	/// <summary>An immutable version of a document's text.</summary>
	public class TextSnapshot : ITextSnapshot {
		private readonly string text;
		private List<ITextSnapshotLine> lines;
		private IList<IToken> tokens;

		/// <summary>Creates a snapshot; <paramref name="previous"/> and <paramref name="changes"/> tie it to the one it was changed from.</summary>
		public TextSnapshot(ITextDocument document, string text, TextSnapshot previous = null, IList<TextChangeOperation> changes = null) {
			Document = document;
			this.text = text ?? string.Empty;
			Previous = previous;
			Changes = changes ?? new List<TextChangeOperation>();
			Version = (previous != null ? previous.Version + 1 : 0);
		}

		public ITextDocument Document { get; }
		public int Version { get; }
		public TextSnapshot Previous { get; }

		/// <summary>The operations that made this snapshot from <see cref="Previous"/>, in ascending order of the previous snapshot's offsets.</summary>
		public IList<TextChangeOperation> Changes { get; }

		public int Length => text.Length;
		public char this[int offset] => (offset < text.Length ? text[offset] : '\0');
		public string Text => text;
		public TextSnapshotRange SnapshotRange => new TextSnapshotRange(this, 0, text.Length);

		public IReadOnlyList<ITextSnapshotLine> Lines {
			get {
				if (lines == null) {
					lines = new List<ITextSnapshotLine>();
					int start = 0;
					for (int i = 0; i <= text.Length; i++) {
						if (i == text.Length) {
							lines.Add(new Line(this, lines.Count, start, i));
						}
						else if ((text[i] == '\r') || (text[i] == '\n')) {
							lines.Add(new Line(this, lines.Count, start, i));
							if ((text[i] == '\r') && (i + 1 < text.Length) && (text[i + 1] == '\n')) i++;
							start = i + 1;
						}
					}
				}
				return lines;
			}
		}

		/// <summary>The tokens of the whole text, read by the language's lexer.</summary>
		public IList<IToken> Tokens {
			get {
				if (tokens == null) {
					var lexer = ((Document as ICodeDocument)?.Language)?.GetService<ILexer>();
					tokens = new List<IToken>();
					if (lexer != null) {
						foreach (var token in lexer.GetTokens(new TextBufferReader(this)))
							tokens.Add(token);
					}
				}
				return tokens;
			}
		}

		public string GetSubstring(TextRange range) {
			int start = Math.Max(0, Math.Min(range.StartOffset, text.Length));
			int end = Math.Max(start, Math.Min(range.EndOffset, text.Length));
			return text.Substring(start, end - start);
		}

		public TextPosition OffsetToPosition(int offset) {
			offset = Math.Max(0, Math.Min(offset, text.Length));
			var all = Lines;
			int low = 0, high = all.Count - 1;
			while (low < high) {
				int mid = (low + high + 1) / 2;
				if (all[mid].StartOffset <= offset) low = mid;
				else high = mid - 1;
			}
			return new TextPosition(low, offset - all[low].StartOffset);
		}

		public int PositionToOffset(TextPosition position) {
			var all = Lines;
			if (position.Line < 0) return 0;
			if (position.Line >= all.Count) return text.Length;
			var line = all[position.Line];
			return Math.Min(line.StartOffset + Math.Max(0, position.Character), line.EndOffset);
		}

		public TextRange PositionRangeToTextRange(TextPositionRange positionRange) {
			int start = PositionToOffset(positionRange.FirstPosition);
			int end = PositionToOffset(positionRange.LastPosition);
			return new TextRange(start, end);
		}

		public ITextBufferReader GetMergedBufferReader() => new TextBufferReader(this);

		public ITextSnapshotReader GetReader(int offset) => new TextSnapshotReader(this, offset);

		/// <summary>Translates an offset of one snapshot of a document into another.</summary>
		internal static int Translate(ITextSnapshot from, ITextSnapshot to, int offset, bool positive) {
			if ((from == null) || (to == null) || (from == to)) return offset;
			var chain = new List<TextSnapshot>();
			// Forwards: the snapshots after 'from' up to 'to'.
			for (var s = to as TextSnapshot; s != null; s = s.Previous) {
				if (s == from) {
					for (int i = chain.Count - 1; i >= 0; i--) offset = Map(chain[i].Changes, offset, positive, false);
					return Math.Min(offset, to.Length);
				}
				chain.Add(s);
			}
			// Backwards: undo the changes from 'from' down to 'to'.
			for (var s = from as TextSnapshot; (s != null) && (s != to); s = s.Previous) offset = Map(s.Changes, offset, positive, true);
			return Math.Max(0, Math.Min(offset, to.Length));
		}

		private static int Map(IList<TextChangeOperation> changes, int offset, bool positive, bool inverse) {
			int delta = 0;
			int newDelta = 0;
			foreach (var change in changes) {
				int start = (inverse ? change.Offset + newDelta : change.Offset);
				int removed = (inverse ? change.InsertedLength : change.DeletedLength);
				int inserted = (inverse ? change.DeletedLength : change.InsertedLength);
				newDelta += change.InsertedLength - change.DeletedLength;
				if (offset > start + removed) {
					delta += inserted - removed;
					continue;
				}
				if (offset < start) break;
				if (((offset == start + removed) && (removed > 0)) || positive) return start + delta + inserted;
				return start + delta;
			}
			return offset + delta;
		}

		private class Line : ITextSnapshotLine {
			private readonly TextSnapshot snapshot;
			public Line(TextSnapshot snapshot, int index, int start, int end) { this.snapshot = snapshot; Index = index; StartOffset = start; EndOffset = end; }
			public int Index { get; }
			public int StartOffset { get; }
			public int EndOffset { get; }
			public int Length => EndOffset - StartOffset;
			public string Text => snapshot.text.Substring(StartOffset, Length);
			public int FirstNonWhitespaceCharacterOffset {
				get {
					int offset = StartOffset;
					while ((offset < EndOffset) && char.IsWhiteSpace(snapshot.text[offset])) offset++;
					return offset;
				}
			}
		}
	}

	/// <summary>One operation of an applied text change, in the offsets of the snapshot it changed.</summary>
	public struct TextChangeOperation {
		public TextChangeOperation(int offset, int deletedLength, int insertedLength) { Offset = offset; DeletedLength = deletedLength; InsertedLength = insertedLength; }
		public int Offset { get; }
		public int DeletedLength { get; }
		public int InsertedLength { get; }
	}
}
