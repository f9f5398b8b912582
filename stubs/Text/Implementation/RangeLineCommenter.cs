// Stand-in for the editor framework (QuaneniaSoftware.Text.Implementation): a commenter that wraps ranges in delimiters.
using System;
using System.Collections.Generic;

namespace QuaneniaSoftware.Text.Implementation {

	/// <summary>Comments ranges by wrapping them in a start and an end delimiter.</summary>
	public class RangeLineCommenter : ILineCommenter {
		public string StartDelimiter { get; set; }
		public string EndDelimiter { get; set; }

		/// <summary>Wraps each range in the delimiters, as one text change.</summary>
		public virtual void Comment(ITextSnapshot snapshot, ITextPositionRangeCollection positionRanges, ITextChangeOptions options) {
			var change = snapshot.Document.CreateTextChange(TextChangeTypes.CommentLines, options);
			foreach (var range in GetRanges(snapshot, positionRanges)) {
				change.InsertText(range.StartOffset, StartDelimiter);
				change.InsertText(range.EndOffset, EndDelimiter);
			}
			change.Apply();
		}

		/// <summary>Removes the delimiters of the comment found for each range, as one text change.</summary>
		public virtual void Uncomment(ITextSnapshot snapshot, ITextPositionRangeCollection positionRanges, ITextChangeOptions options) {
			var change = snapshot.Document.CreateTextChange(TextChangeTypes.UncommentLines, options);
			var comments = new HashSet<TextRange>();
			foreach (var range in GetRanges(snapshot, positionRanges)) {
				var comment = FindCommentTextRange(new TextSnapshotRange(snapshot, range));
				if ((comment == null) || !comments.Add(comment.Value)) continue;
				var found = comment.Value;
				change.DeleteText(new TextRange(found.StartOffset, found.StartOffset + StartDelimiter.Length));
				// A comment that runs to the text's end without its end delimiter loses only its start delimiter.
				var end = new TextRange(found.EndOffset - EndDelimiter.Length, found.EndOffset);
				if (snapshot.GetSubstring(end) == EndDelimiter)
					change.DeleteText(end);
			}
			change.Apply();
		}

		/// <summary>Finds a comment, start delimiter to end delimiter, that intersects the range, within the text of the lines the range spans.</summary>
		protected virtual TextRange? FindCommentTextRange(TextSnapshotRange snapshotRange) {
			if (snapshotRange.IsDeleted) return null;
			var snapshot = snapshotRange.Snapshot;
			string text = snapshot.Text;
			int end = snapshot.Lines[snapshot.OffsetToPosition(snapshotRange.EndOffset).Line].EndOffset;
			int start = text.IndexOf(StartDelimiter, snapshot.Lines[snapshot.OffsetToPosition(snapshotRange.StartOffset).Line].StartOffset, StringComparison.Ordinal);
			while ((start >= 0) && (start + StartDelimiter.Length <= end)) {
				int endDelimiter = text.IndexOf(EndDelimiter, start + StartDelimiter.Length, end - start - StartDelimiter.Length, StringComparison.Ordinal);
				if (endDelimiter < 0) return null;
				var comment = new TextRange(start, endDelimiter + EndDelimiter.Length);
				if ((comment.StartOffset < snapshotRange.EndOffset) && (comment.EndOffset > snapshotRange.StartOffset)) return comment;
				start = text.IndexOf(StartDelimiter, comment.EndOffset, StringComparison.Ordinal);
			}
			return null;
		}

		/// <summary>
		/// Returns the text ranges to work on: a range within one line as it is; for a caret, the content of its
		/// line; for a range over several lines, the content of each line. A line's content runs from its first
		/// non-white space character to its end; a blank line has none and is left out.
		/// </summary>
		private static IEnumerable<TextRange> GetRanges(ITextSnapshot snapshot, ITextPositionRangeCollection positionRanges) {
			foreach (var positionRange in positionRanges) {
				int firstLine = positionRange.FirstPosition.Line;
				int lastLine = positionRange.LastPosition.Line;
				if (!positionRange.IsZeroLength && (firstLine == lastLine)) {
					yield return snapshot.PositionRangeToTextRange(positionRange);
					continue;
				}
				for (int line = firstLine; (line <= lastLine) && (line < snapshot.Lines.Count); line++) {
					var snapshotLine = snapshot.Lines[line];
					if (snapshotLine.FirstNonWhitespaceCharacterOffset < snapshotLine.EndOffset)
						yield return new TextRange(snapshotLine.FirstNonWhitespaceCharacterOffset, snapshotLine.EndOffset);
				}
			}
		}
	}
}
