// Stand-in for the editor framework (QuaneniaSoftware.Text.Implementation): a commenter that wraps ranges in delimiters.
using System;

namespace QuaneniaSoftware.Text.Implementation {

	/// <summary>Comments ranges by wrapping them in a start and an end delimiter.</summary>
	public class RangeLineCommenter : ILineCommenter {
		public string StartDelimiter { get; set; }
		public string EndDelimiter { get; set; }

		public virtual void Comment(ITextSnapshot snapshot, ITextPositionRangeCollection positionRanges, ITextChangeOptions options) => throw new NotImplementedException();

		public virtual void Uncomment(ITextSnapshot snapshot, ITextPositionRangeCollection positionRanges, ITextChangeOptions options) => throw new NotImplementedException();

		protected virtual TextRange? FindCommentTextRange(TextSnapshotRange snapshotRange) => throw new NotImplementedException();
	}
}
