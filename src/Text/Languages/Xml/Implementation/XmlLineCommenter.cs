namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	using System;
	using System.Linq;
	using QuaneniaSoftware.Text.Implementation;

	/// <summary>
	/// Represents a commenter that can comment entire lines but not specific ranges of text.
	/// </summary>
	public class XmlLineCommenter : RangeLineCommenter
	{
		/// <summary>
		/// These token ids must match the ids the XML lexer assigns to comment text, start and end
		/// tokens.
		/// </summary>
		private const Int32 CommentTextTokenId = XmlTokenId.CommentText;
		private const Int32 CommentStartTokenId = XmlTokenId.CommentStartDelimiter;
		private const Int32 CommentEndTokenId = XmlTokenId.CommentEndDelimiter;

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlLineCommenter"/> class.
		/// </summary>
		public XmlLineCommenter()
		{
			// Comment and uncomment operate on these exact delimiters around the selected range.
			this.StartDelimiter = "<!--";
			this.EndDelimiter = "-->";
		}

		/// <summary>
		/// Comments the text in the specified range.
		/// </summary>
		/// <param name="snapshot">The <see cref="ITextSnapshot"/> to update.</param>
		/// <param name="positionRanges">The position ranges to comment.</param>
		/// <param name="options">The options to comment.</param>
		public override void Comment(ITextSnapshot snapshot, ITextPositionRangeCollection positionRanges, ITextChangeOptions options)
		{
			// Only a single range is expanded; multiple ranges go to the base commenter unchanged.
			if ((snapshot != null) && (positionRanges != null) && (positionRanges.Count == 1))
			{
				// If a zero-length position range was specified, expand it to include the current line's contents
				if (positionRanges[0].IsZeroLength)
				{
					var startPosition = positionRanges[0].StartPosition;
					if (startPosition.Line < snapshot.Lines.Count)
					{
						var snapshotLine = snapshot.Lines[startPosition.Line];
						// The range runs from the first non-whitespace column to the line end, so
						// indentation stays outside the comment.
						var lineRange = new TextPositionRange(startPosition.Line, snapshotLine.FirstNonWhitespaceCharacterOffset - snapshotLine.StartOffset, startPosition.Line, snapshotLine.Length);
						// A blank or whitespace-only line gives a zero-length range and keeps the
						// caret range as is.
						if (!lineRange.IsZeroLength)
							positionRanges = TextPositionRange.CreateCollection(lineRange, false);
					}
				}
			}

			base.Comment(snapshot, positionRanges, options);
		}

		/// <summary>
		/// Finds the text range of the comment which intersects with the specified range.
		/// </summary>
		/// <param name="snapshotRange">The <see cref="TextSnapshotRange"/> to search within.</param>
		/// <returns>The text range of the comment, if one is found.</returns>
		protected override TextRange? FindCommentTextRange(TextSnapshotRange snapshotRange)
		{
			if (snapshotRange.IsDeleted)
				return null;

			// Check for a comment intersecting the provided range
			var result = base.FindCommentTextRange(snapshotRange);
			if (result == null)
			{
				// If not, look for an XML comment at the start of the range
				var reader = snapshotRange.Snapshot.GetReader(snapshotRange.StartOffset);
				var token = reader.Token;

				if (token != null)
				{
					switch (token.Id)
					{
						case CommentStartTokenId:
							if (!reader.IsAtTokenStart)
								reader.Offset = token.StartOffset;
							break;
						case CommentTextTokenId:
						case CommentEndTokenId:
							// From inside or at the end of a comment, step back to its start
							// delimiter.
							reader.GoToPreviousTokenWithId(CommentStartTokenId);
							break;
					}

					token = reader.Token;
					if ((token != null) && (token.Id == CommentStartTokenId))
					{
						// Read through the comment's tokens
						var startOffset = token.StartOffset;
						reader.ReadToken();
						// Stops at the end delimiter, at the first non-comment token, or at the
						// snapshot end, so an unterminated comment ends at its last comment token.
						while (!reader.IsAtSnapshotEnd)
						{
							var next = reader.ReadToken();
							if ((next == null) || ((next.Id != CommentTextTokenId) && (next.Id != CommentEndTokenId)))
								break;
							token = next;
							if (next.Id == CommentEndTokenId)
								break;
						}

						// The range spans from the start delimiter to the last comment token read,
						// including the end delimiter when present.
						result = new TextRange(startOffset, token.EndOffset);
					}
				}
			}

			return result;
		}
    }
}
