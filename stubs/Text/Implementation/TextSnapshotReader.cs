// Stand-in for the editor framework (QuaneniaSoftware.Text.Implementation): walks a snapshot's tokens.
using System;
using System.Linq;
using QuaneniaSoftware.Text.Lexing;

namespace QuaneniaSoftware.Text.Implementation {

	/// <summary>
	/// Walks the tokens of a snapshot, read by its document's language's lexer. The current token is the
	/// one that holds the offset; at the snapshot's end it is the last token, while moves backwards count
	/// from the end.
	/// </summary>
	public class TextSnapshotReader : ITextSnapshotReader {
		private readonly TextSnapshot snapshot;
		private int offset;

		public TextSnapshotReader(TextSnapshot snapshot, int offset) {
			this.snapshot = snapshot;
			Offset = offset;
		}

		public ITextSnapshot Snapshot => snapshot;
		public ISyntaxLanguage Language => (snapshot.Document as ICodeDocument)?.Language;
		public TextSnapshotReaderOptions Options { get; } = new TextSnapshotReaderOptions();

		public int Offset {
			get => offset;
			set => offset = Math.Max(0, Math.Min(value, snapshot.Length));
		}

		public TextPosition Position => snapshot.OffsetToPosition(offset);
		public ITextSnapshotLine SnapshotLine => snapshot.Lines[Position.Line];
		public bool IsAtSnapshotStart => offset == 0;
		public bool IsAtSnapshotEnd => offset >= snapshot.Length;

		/// <summary>The index of the token that holds the offset, or the token count at the end.</summary>
		private int CurrentIndex {
			get {
				var tokens = snapshot.Tokens;
				int low = 0, high = tokens.Count;
				while (low < high) {
					int mid = (low + high) / 2;
					if (tokens[mid].EndOffset <= offset) low = mid + 1;
					else high = mid;
				}
				return low;
			}
		}

		private IToken TokenAt(int index) => ((index >= 0) && (index < snapshot.Tokens.Count) ? snapshot.Tokens[index] : null);

		public IToken Token {
			get {
				int index = CurrentIndex;
				return (index < snapshot.Tokens.Count ? snapshot.Tokens[index] : TokenAt(snapshot.Tokens.Count - 1));
			}
		}

		public string TokenText {
			get {
				var token = Token;
				return (token != null ? snapshot.GetSubstring(token.TextRange) : null);
			}
		}

		public bool IsAtTokenStart {
			get {
				var token = TokenAt(CurrentIndex);
				return (token != null) && (token.StartOffset == offset);
			}
		}

		public void GoToCurrentTokenStart() {
			var token = TokenAt(CurrentIndex);
			if (token != null) offset = token.StartOffset;
		}

		/// <summary>Returns the token at the offset and moves past it.</summary>
		public IToken ReadToken() {
			var token = TokenAt(CurrentIndex);
			if (token != null) offset = token.EndOffset;
			return token;
		}

		/// <summary>Returns the token at the offset without moving.</summary>
		public IToken PeekToken() => TokenAt(CurrentIndex);

		/// <summary>Moves to the start of the token before the current one and returns it.</summary>
		public IToken ReadTokenReverse() {
			var token = TokenAt(CurrentIndex - 1);
			if (token != null) offset = token.StartOffset;
			return token;
		}

		/// <summary>Returns the token before the current one without moving.</summary>
		public IToken PeekTokenReverse() => TokenAt(CurrentIndex - 1);

		public bool GoToPreviousToken() => GoToPreviousToken(1);

		/// <summary>Moves to the start of the n-th token before the current one.</summary>
		public bool GoToPreviousToken(int count) {
			var token = TokenAt(CurrentIndex - count);
			if (token == null) return false;
			offset = token.StartOffset;
			return true;
		}

		/// <summary>Moves to the start of the token after the current one.</summary>
		public bool GoToNextToken() {
			var token = TokenAt(CurrentIndex + 1);
			offset = (token != null ? token.StartOffset : snapshot.Length);
			return token != null;
		}

		/// <summary>Moves to the nearest token with one of the ids before the current one; at the snapshot start when none is found.</summary>
		public bool GoToPreviousTokenWithId(params int[] ids) {
			for (int index = CurrentIndex - 1; index >= 0; index--) {
				if (ids.Contains(snapshot.Tokens[index].Id)) {
					offset = snapshot.Tokens[index].StartOffset;
					return true;
				}
			}
			offset = 0;
			return false;
		}

		/// <summary>Moves to the nearest token with one of the ids after the current one; at the snapshot end when none is found.</summary>
		public bool GoToNextTokenWithId(params int[] ids) {
			for (int index = CurrentIndex + 1; index < snapshot.Tokens.Count; index++) {
				if (ids.Contains(snapshot.Tokens[index].Id)) {
					offset = snapshot.Tokens[index].StartOffset;
					return true;
				}
			}
			offset = snapshot.Length;
			return false;
		}
	}

	/// <summary>Options of a snapshot reader; the stand-in reads all tokens at once and keeps them only as settings.</summary>
	public class TextSnapshotReaderOptions {
		public TextScanDirection PrimaryScanDirection { get; set; }
		public int InitialTokenLoadBufferLength { get; set; }
		public int DefaultTokenLoadBufferLength { get; set; }
	}
}
