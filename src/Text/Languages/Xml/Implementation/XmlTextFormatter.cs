using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {
	/// <summary>
	/// Provides a text formatter for XML text.
	/// </summary>
	public class XmlTextFormatter : ITextFormatter {

		// Private members
		private XmlAttributeSpacingMode attributeSpacingMode;
		private XmlElementSpacingMode elementSpacingMode;
		private int tagWrapLength;

		/// <summary>
		/// The logic for an <see cref="XmlAttributeSpacingMode"/>.
		/// </summary>
		public XmlAttributeSpacingMode AttributeSpacingMode {
			get { return attributeSpacingMode; }
			set { attributeSpacingMode = value; }
		}

		/// <summary>
		/// Gets or sets the spacing mode for element values.
		/// </summary>
		/// <value>The spacing mode for element values.</value>
		public XmlElementSpacingMode ElementSpacingMode {
			get { return elementSpacingMode; }
			set { elementSpacingMode = value; }
		}

		/// <summary>Formats text in a snapshot.</summary>
		/// <param name="snapshot">An <see cref="ITextSnapshot"/> containing the text to format.</param>
		/// <param name="selectionPositionRanges">An <see cref="ITextPositionRangeCollection"/> containing selections that will be used based upon the <see cref="TextFormatMode"/>.</param>
		/// <param name="mode">A <see cref="TextFormatMode"/> enumeration value indicating how to format the text.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <para><paramref name="snapshot"/> is a null reference (Nothing in Visual Basic).</para>
		/// <para>-or-</para>
		/// <para><c>selectionPositionRanges</c> is a null reference (Nothing in Visual Basic) or empty.</para>
		/// </exception>
		public void Format(ITextSnapshot snapshot, ITextPositionRangeCollection selectionPositionRanges, TextFormatMode mode = TextFormatMode.SelectionOrDocument) {
			if (snapshot == null) throw new ArgumentNullException("snapshot");
			// An empty collection is reported with the same exception as null.
			if ((selectionPositionRanges == null) || (selectionPositionRanges.Count == 0)) throw new ArgumentNullException("selectionPositionRanges");

			var options = new TextChangeOptions();
			options.OffsetDelta = TextChangeOffsetDelta.SinceOriginalSnapshot;
			options.RetainSelection = true;
			ITextChange change = snapshot.Document.CreateTextChange(TextChangeTypes.AutoFormat, options);

			TextSnapshotRange[] snapshotRanges;
			// In SelectionOrDocument mode, when every selection is empty, the whole document is
			// formatted.
			if ((mode == TextFormatMode.All) || ((mode == TextFormatMode.SelectionOrDocument) && selectionPositionRanges.All(pr => pr.IsZeroLength)))
				snapshotRanges = new TextSnapshotRange[1] { snapshot.SnapshotRange };
			else {
				snapshotRanges = selectionPositionRanges.Select(pr => new TextSnapshotRange(
					snapshot,
					snapshot.PositionRangeToTextRange(pr)
				)).ToArray();
			}

			ProcessSnapshotRanges(snapshotRanges);
			change.Apply();
		}

		/// <summary>
		/// Gets or sets the wrap length for tags.
		/// </summary>
		/// <value>The wrap length for tags.</value>
		public int TagWrapLength {
			get { return tagWrapLength; }
			set { tagWrapLength = value; }
		}

		/// <summary>
		/// Gets whether there is a tag wrap length.
		/// </summary>
		/// <value><c>true</c> if there is a tag wrap length; otherwise, <c>false</c>.</value>
		private bool HasTagWrapLength {
			get { return tagWrapLength > 0; }
		}

		/// <summary>
		/// Determines whether the token before the last read token is neither text nor whitespace.
		/// </summary>
		/// <param name="reader">An <see cref="ITextSnapshotReader"/> positioned after the last read token.</param>
		/// <returns><c>true</c> if the previous token is missing or is not text or whitespace; otherwise, <c>false</c>.</returns>
		private static bool IsAfterMarkup(ITextSnapshotReader reader) {
			// A missing previous token falls to the default case and counts as markup.
			switch (GetPreviousToken(reader)?.Id) {
				case XmlTokenId.Default:
				case XmlTokenId.Entity:
				case XmlTokenId.Whitespace:
					return false;

				default:
					return true;
			}
		}

		/// <summary>
		/// Gets the token before the last read token.
		/// </summary>
		/// <param name="reader">An <see cref="ITextSnapshotReader"/> used to find the previous token.</param>
		/// <returns>Returns the previous token or null if not found.</returns>
		private static IToken GetPreviousToken(ITextSnapshotReader reader) {
			int savedOffset = reader.Offset;
			// The reader sits after the token just read, so stepping back two tokens lands on the
			// token before it. The offset is restored so the main loop's position is unchanged.
			reader.GoToPreviousToken(2);
			var result = reader.Token;
			reader.Offset = savedOffset;
			return result;
		}

		private void ProcessSnapshotRanges(TextSnapshotRange[] snapshotRanges)
		{
			if (snapshotRanges == null || snapshotRanges.Length == 0)
				return;

			TextSnapshotRange lastSnapshotRange = snapshotRanges[snapshotRanges.Length - 1];
			ITextSnapshot snapshot = lastSnapshotRange.Snapshot;
			if (snapshot == null)
				return;

			ITextSnapshotReader reader = snapshot.GetReader(0);
			reader.Options.PrimaryScanDirection = TextScanDirection.Forward;
			// The token buffer is capped at 100000 characters. For example, a last range of 250000
			// characters uses 100000.
			reader.Options.InitialTokenLoadBufferLength = Math.Min(100000, lastSnapshotRange.Length);
			reader.Options.DefaultTokenLoadBufferLength = reader.Options.InitialTokenLoadBufferLength;

			ITextDocument document = snapshot.Document;
			if (document == null)
				return;

			int tabSize = document.TabSize;
			bool convertTabsToSpaces = document.AutoConvertTabsToSpaces;

			var options = new TextChangeOptions {
				RetainSelection = true,
				OffsetDelta = TextChangeOffsetDelta.SinceOriginalSnapshot
			};

			ITextChange change = document.CreateTextChange(TextChangeTypes.AutoFormat, options);

			int snapshotRangeIndex = 0;
			FormatState reformatState = new FormatState(snapshotRanges[snapshotRangeIndex]);

			// Tokens past the end of the last range are never examined.
			while ((reader.Token != null) && (reader.Offset < lastSnapshotRange.EndOffset) && (!reader.IsAtSnapshotEnd)) {
				int tokenOffset = reader.Offset;
				// Ranges are visited only forward, so they must be in ascending offset order. Once
				// a token starts at or past the end of the current range, the state is reset for
				// the next range.
				if (tokenOffset >= reformatState.GetRange().EndOffset)
					reformatState.Initialize(snapshotRanges[++snapshotRangeIndex]);

				string tokenText = reader.TokenText;
				IToken advanced = reader.ReadToken();

				int? newIndent = reformatState.GetIndentLevel();
				string newValue = null;

				switch (advanced?.Id) {
					case XmlTokenId.Whitespace:
						// Whitespace itself never takes the indent; the next token on the line
						// does.
						newIndent = null;

						// Remove whitespace at the start of the document
						if (advanced.StartOffset <= 0) {
							newValue = string.Empty;
							break;
						}

						// -2 marks a missing token on either side.
						int previousId = (GetPreviousToken(reader)?.Id ?? -2);
						int nextId = (reader.Token?.Id ?? -2);
						bool isLineBreakRequired = IsLineBreakRequired(reformatState, previousId, nextId);
						bool isLineDelimiters = (tokenText.LastIndexOfAny(new char[] { '\r', '\n' }) != -1);

						if (isLineBreakRequired || isLineDelimiters) {
							if (isLineDelimiters) {
								switch (this.ElementSpacingMode) {
									case XmlElementSpacingMode.Preserve:
										// Line breaks are kept, but spaces and tabs are stripped
										// so the indent step can re-add indentation.
										newValue = tokenText.Replace(" ", string.Empty).Replace("\t", string.Empty);
										break;

									case XmlElementSpacingMode.NormalizeEmptyLines:
										// Line feeds are capped at two, so at most one empty line
										// survives. Carriage returns are dropped, so
										// "\r\n\r\n\r\n" becomes "\n\n".
										int linefeedCount = Math.Min(2, tokenText.Count((ch) => (ch == '\n')));
										newValue = new string('\n', linefeedCount);
										break;

									case XmlElementSpacingMode.RemoveEmptyLines:
										newValue = "\n";
										break;
								}
							}
							else
								newValue = "\n";
						}
						else if (!reformatState.IsIndentApplied())
							newValue = "\n";
						break;

					case XmlTokenId.Default:
					case XmlTokenId.Entity:
						// Text is broken onto its own line only inside an element whose content
						// was judged to span lines.
						if (!(reformatState.GetCurrentTag()?.IsContentOnSeparateLines() ?? false))
							break;

						// Nothing is inserted at or before the range start, so text outside the
						// range keeps its layout.
						if (advanced.StartOffset <= reformatState.GetRange().StartOffset)
							break;

						// Keep text adjacent to preceding text and closing delimiters
						int? textPreviousId = GetPreviousToken(reader)?.Id;
						bool isAfterText;
						switch (textPreviousId) {
							case XmlTokenId.Default:
							case XmlTokenId.Entity:
							case XmlTokenId.Whitespace:
							case XmlTokenId.EndTagEndDelimiter:
							case XmlTokenId.CommentEndDelimiter:
							case XmlTokenId.CDataSectionEndDelimiter:
								isAfterText = true;
								break;

							default:
								isAfterText = false;
								break;
						}

						// Text that follows text, whitespace or a closing delimiter stays adjacent
						// to it.
						if (isAfterText || !IsLineBreakRequired(reformatState, textPreviousId ?? -2, advanced.Id))
							break;

						change.InsertText(advanced.StartOffset, "\n");
						reformatState.ResetLine();
						break;

					case XmlTokenId.CDataSectionStartDelimiter:
						if (!(reformatState.GetCurrentTag()?.IsContentOnSeparateLines() ?? false) || !IsAfterMarkup(reader))
							break;

						if (advanced.StartOffset <= reformatState.GetRange().StartOffset)
							break;

						change.InsertText(advanced.StartOffset, "\n");
						reformatState.ResetLine();
						break;

					case XmlTokenId.StartTagStartDelimiter:
					case XmlTokenId.CommentStartDelimiter:
					case XmlTokenId.ProcessingInstructionStartDelimiter:
					case XmlTokenId.DocTypeDeclarationStartDelimiter:
					case XmlTokenId.DeclarationStartDelimiter:
						// Only start tags push onto the tag stack. The stack is popped by "/>" and
						// by end tags.
						if (advanced.Id == XmlTokenId.StartTagStartDelimiter)
							reformatState.PushTag();

						if (!IsAfterMarkup(reader) || advanced.StartOffset <= reformatState.GetRange().StartOffset)
							break;

						change.InsertText(advanced.StartOffset, "\n");
						reformatState.ResetLine();
						break;

					case XmlTokenId.StartTagName:
						// PushTag set the column to 1 for "<". For example, "<item" ends at column
						// 5.
						reformatState.SetOutputColumn(reformatState.GetOutputColumn() + advanced.Length);

						// Update attribute spacing properties
						ElementInfo nameTag = reformatState.GetCurrentTag();
						if (nameTag != null) {
							nameTag.SetName(tokenText.Trim());

							if (this.AttributeSpacingMode == XmlAttributeSpacingMode.SeparateLines)
								nameTag.SetHasMultipleAttributes(HasMultipleAttributes(reader));
						}

						break;

					case XmlTokenId.StartTagAttributeName:
						newIndent = reformatState.GetIndentLevel() + 1;
						int? nameWidth = GetAttributeWidth(reader);

						reformatState.SetOutputColumn(reformatState.GetOutputColumn() + nameWidth.GetValueOrDefault());
						break;

					case XmlTokenId.StartTagAttributeValueText:
						newIndent = reformatState.GetIndentLevel() + 1;

						// Remove attribute value line wrapping
						newValue = tokenText.Replace("\r", string.Empty).Replace("\n", string.Empty);
						// The attribute width was measured on the original text, so the column
						// gives back the removed line break characters. For example, "a\r\nb" (4)
						// becomes "ab" (2), and the column drops by 2.
						reformatState.SetOutputColumn(reformatState.GetOutputColumn() + newValue.Length - tokenText.Length);
						break;

					case XmlTokenId.StartTagText:
						newIndent = null;

						// A stray character in a start tag is kept; only white space is respaced
						if (tokenText.Trim().Length > 0)
							break;

						int attributePreviousId = (GetPreviousToken(reader)?.Id ?? -2);
						int attributeNextId = (reader.Token?.Id ?? -2);
						// Whitespace between an attribute name and its value start delimiter is
						// removed.
						if ((attributePreviousId == XmlTokenId.StartTagAttributeName) && (attributeNextId == XmlTokenId.StartTagAttributeValueStartDelimiter)) {
							newValue = string.Empty;
							break;
						}

						int? attributeWidth = GetAttributeWidth(reader);
						// This counts the one separating space before the attribute.
						reformatState.SetOutputColumn(reformatState.GetOutputColumn() + 1);

						switch (this.AttributeSpacingMode) {
							case XmlAttributeSpacingMode.Preserve:
							case XmlAttributeSpacingMode.NormalizeWhitespace:
								// Wrap the attribute when it would exceed the tag wrap length
								if (this.HasTagWrapLength && attributeWidth.HasValue && (reformatState.GetOutputColumn() + attributeWidth.GetValueOrDefault() > this.TagWrapLength))
									newValue = "\n";
								else if (this.AttributeSpacingMode == XmlAttributeSpacingMode.NormalizeWhitespace)
									newValue = " ";
								break;

							case XmlAttributeSpacingMode.SeparateLines:
								newValue = " ";
								// Without a measurable width (no value end delimiter before the
								// tag end), a single space is used.
								if (attributeWidth == null)
									break;

								// Put each attribute on its own line when the tag has several attributes
								if (reformatState.GetCurrentTag()?.GetHasMultipleAttributes() == true)
									newValue = "\n";
								else if ((attributePreviousId == XmlTokenId.StartTagName) && this.HasTagWrapLength && (reformatState.GetOutputColumn() + attributeWidth.GetValueOrDefault() > this.TagWrapLength))
									newValue = "\n";
								break;
						}
						break;

					case XmlTokenId.StartTagEndDelimiter:
						// A start tag end that lands on its own line lines up with the attributes,
						// one level deeper than the element.
						newIndent = reformatState.GetIndentLevel() + 1;

						// tokenText was captured before ReadToken, so it is the delimiter itself.
						// ">" opens element content and raises the indent, while "/>" closes the
						// element at once.
						if (tokenText == ">") {
							reformatState.IncrementIndent();

							ElementInfo openTag = reformatState.GetCurrentTag();
							if (openTag != null)
								openTag.SetContentOnSeparateLines(IsContentOnSeparateLines(reader, reformatState));

							break;
						}

						if (this.AttributeSpacingMode != XmlAttributeSpacingMode.Preserve) {
							// Separate the tag end from a directly preceding attribute value
							if (GetPreviousToken(reader)?.Id == XmlTokenId.StartTagAttributeValueEndDelimiter) {
								if (advanced.StartOffset >= reformatState.GetRange().StartOffset) {
									change.InsertText(advanced.StartOffset, " ");
									reformatState.SetOutputColumn(reformatState.GetOutputColumn() + 1);
								}
							}
						}

						reformatState.PopTag();
						break;

					case XmlTokenId.EndTagStartDelimiter:
						// After ReadToken the reader is on the following token, so this is the end
						// tag's name.
						string endTagName = reader.TokenText.Trim();
						ElementInfo closedTag = reformatState.GetCurrentTag();
						// The indent is decremented and the tag popped before any decision, so the
						// end tag is indented at the parent's level.
						reformatState.DecrementIndent();
						reformatState.PopTag();

						// Keep the end tag of an element whose content stays on one line in place
						if (!(closedTag?.IsContentOnSeparateLines() ?? true) && (closedTag.GetName() == endTagName))
							break;

						if (advanced.StartOffset < reformatState.GetRange().StartOffset)
							break;

						// A preceding whitespace token has already been turned into a line break
						// by the whitespace case.
						if (GetPreviousToken(reader)?.Id != XmlTokenId.Whitespace) {
							change.InsertText(advanced.StartOffset, "\n");
							reformatState.ResetLine();
						}

						newIndent = reformatState.GetIndentLevel();
						break;

					case XmlTokenId.EndTagText:
						newValue = tokenText.Trim();
						break;
				}

				if (advanced != null) {
					// The indent is inserted once per line, before the first token that carries an
					// indent level.
					if (newIndent != null && !reformatState.IsIndentApplied()) {
						// The indent width is level times tab size, so level 2 with a tab size of
						// 4 gives 8 columns, in tabs or spaces per the document setting.
						string indentText = StringHelper.GetIndentText(convertTabsToSpaces, tabSize, newIndent.Value * tabSize);
						if (!string.IsNullOrEmpty(indentText)) {
							// Only format the range given leaving text changes indented for the next line
							if (advanced.StartOffset >= reformatState.GetRange().StartOffset)
								change.InsertText(advanced.StartOffset, indentText);
						}

						reformatState.SetIndentApplied(true);
					}

					if (newValue != null) {
						if (tokenText != newValue) {
							// Only replace tokens in the range, or whitespace that overlaps the range bounds
							TextSnapshotRange range = reformatState.GetRange();
							// Tokens before the range are skipped, except whitespace straddling
							// either range bound, so the range edges are normalized too.
							if ((advanced.StartOffset >= range.StartOffset) ||
								((advanced.Id == XmlTokenId.Whitespace) && (((advanced.EndOffset >= range.StartOffset) && (advanced.StartOffset < range.StartOffset)) || ((advanced.StartOffset < range.EndOffset) && (advanced.EndOffset >= range.EndOffset)))))
								change.ReplaceText(advanced.TextRange, newValue);
						}

						// Check for the presence of new lines and reset the line state
						if (newValue.Contains("\n"))
							reformatState.ResetLine();
					}
				}
			}

			change.Apply();
		}

		/// <summary>
		/// Calculates the width of an attribute from its name to the end of its value.
		/// </summary>
		/// <param name="reader">An <see cref="ITextSnapshotReader"/> positioned near an attribute.</param>
		/// <returns>The width of the attribute, or null if it could not be determined.</returns>
		private static int? GetAttributeWidth(ITextSnapshotReader reader) {
			int? result = null;
			int savedOffset = reader.Offset;

			IToken current = reader.Token;
			// On a value start delimiter, step back to reach the attribute name.
			if ((current != null) && (current.Id == XmlTokenId.StartTagAttributeValueStartDelimiter))
				current = reader.ReadTokenReverse();

			if (current != null) {
				switch (current.Id) {
					case XmlTokenId.StartTagEndDelimiter:
					case XmlTokenId.StartTagAttributeName:
						break;

					default:
						// Otherwise, move forward to the next attribute name, or stop at the tag
						// end.
						reader.GoToNextTokenWithId(XmlTokenId.StartTagAttributeName, XmlTokenId.StartTagEndDelimiter);
						break;
				}
			}

			current = reader.Token;
			if ((current != null) && (current.Id == XmlTokenId.StartTagAttributeName)) {
				int startOffset = current.StartOffset;
				reader.GoToNextTokenWithId(XmlTokenId.StartTagAttributeValueEndDelimiter, XmlTokenId.StartTagEndDelimiter);
				// Width runs from the attribute name start to the end of its value end delimiter.
				// For example, a name at offset 10 and a closing quote ending at 17 give 7.
				if (reader.Token?.Id == XmlTokenId.StartTagAttributeValueEndDelimiter)
					result = reader.Token.EndOffset - startOffset;
			}

			reader.Offset = savedOffset;
			return result;
		}

		/// <summary>
		/// Determines whether the content of the current element does not end on the line where it starts.
		/// </summary>
		/// <param name="reader">An <see cref="ITextSnapshotReader"/> positioned after the start tag end.</param>
		/// <param name="reformatState">A <see cref="FormatState"/> containing information about the format operation.</param>
		/// <returns><c>true</c> if the content continues on another line or other markup follows on the same line; otherwise, <c>false</c>.</returns>
		private static bool IsContentOnSeparateLines(ITextSnapshotReader reader, FormatState reformatState)
		{
			int savedOffset = reader.Offset;
			TextPosition startPosition = reader.Position;

			// Steps back one token so the forward search starts at the start tag end.
			reader.ReadTokenReverse();

			bool? result = null;
			while (result == null) {
				if (!reader.GoToNextTokenWithId(XmlTokenId.Whitespace, XmlTokenId.CDataSectionEndDelimiter, XmlTokenId.EndTagStartDelimiter, XmlTokenId.CommentStartDelimiter, XmlTokenId.DocTypeDeclarationStartDelimiter, XmlTokenId.DeclarationStartDelimiter, XmlTokenId.InvalidStartTagStartDelimiter, XmlTokenId.ProcessingInstructionStartDelimiter, XmlTokenId.StartTagAttributeValueStartDelimiter, XmlTokenId.StartTagStartDelimiter))
					break;

				// Any markup or whitespace found on a later line means the content spans lines.
				if (reader.Position.Line != startPosition.Line) {
					result = true;
					break;
				}

				switch (reader.Token?.Id) {
					case XmlTokenId.Whitespace:
					// Whitespace and a CDATA end on the same line are skipped and the search
					// continues.
					case XmlTokenId.CDataSectionEndDelimiter:
						break;

					case XmlTokenId.EndTagStartDelimiter:
						reader.ReadToken();

						// Verify this end tag closes the current element
						string tagName = reader.TokenText.Trim();
						// An end tag on the same line that closes the current element keeps the
						// content inline. A different name counts as separate lines.
						result = (reformatState.GetCurrentTag()?.GetName() != tagName);
						break;

					default:
						result = true;
						break;
				}
			}

			reader.Offset = savedOffset;
			// Reaching the end without a decision counts as inline content.
			return result.GetValueOrDefault();
		}

		/// <summary>
		/// Determines whether at least two more attributes follow before the start tag ends.
		/// </summary>
		/// <param name="reader">An <see cref="ITextSnapshotReader"/> positioned after a start tag name.</param>
		/// <returns><c>true</c> if the tag has multiple attributes; otherwise, <c>false</c>.</returns>
		private static bool HasMultipleAttributes(ITextSnapshotReader reader) {
			int savedOffset = reader.Offset;
			bool result = false;

			// Two attribute names must appear before the start tag end; a single attribute gives
			// false.
			if (reader.GoToNextTokenWithId(XmlTokenId.StartTagAttributeName, XmlTokenId.StartTagEndDelimiter)) {
				if ((reader.Token?.Id == XmlTokenId.StartTagAttributeName) && reader.GoToNextTokenWithId(XmlTokenId.StartTagAttributeName, XmlTokenId.StartTagEndDelimiter))
					result = (reader.Token?.Id == XmlTokenId.StartTagAttributeName);
			}

			reader.Offset = savedOffset;
			return result;
		}

		/// <summary>
		/// Determines whether a line break is required between two token IDs.
		/// </summary>
		/// <param name="reformatState">A <see cref="FormatState"/> containing information about the format operation.</param>
		/// <param name="previousId">The ID of the previous token.</param>
		/// <param name="currentId">The ID of the current token.</param>
		/// <returns><c>true</c> if a line break is required; otherwise, <c>false</c>.</returns>
		private bool IsLineBreakRequired(FormatState reformatState, int previousId, int currentId) {
			bool result = false;

			switch (previousId) {
				case XmlTokenId.StartTagEndDelimiter:
				case XmlTokenId.CDataSectionEndDelimiter:
					// The first switch can only set result; the second switch may add to it.
					result |= reformatState.GetCurrentTag()?.IsContentOnSeparateLines() ?? false;
					break;

				case XmlTokenId.EndTagEndDelimiter:
				case XmlTokenId.CommentEndDelimiter:
				case XmlTokenId.ProcessingInstructionEndDelimiter:
				case XmlTokenId.DocTypeDeclarationEndDelimiter:
				case XmlTokenId.DeclarationEndDelimiter:
					result = true;
					break;
			}

			switch (currentId) {
				case XmlTokenId.EndTagStartDelimiter:
				case XmlTokenId.CDataSectionStartDelimiter:
					result |= reformatState.GetCurrentTag()?.IsContentOnSeparateLines() ?? false;
					break;

				case XmlTokenId.StartTagStartDelimiter:
				case XmlTokenId.CommentStartDelimiter:
				case XmlTokenId.ProcessingInstructionStartDelimiter:
				case XmlTokenId.DocTypeDeclarationStartDelimiter:
				case XmlTokenId.DeclarationStartDelimiter:
					result = true;
					break;
			}

			return result;
		}

		#region Private internal classes

		/// <summary>
		/// Holds the per-range formatting state: the open tag stack, indent level, current line
		/// column and the range being formatted.
		/// </summary>
		private class FormatState {
			private Stack<ElementInfo> tags;
			private int indentLevel;
			private bool isIndentApplied;
			private TextSnapshotRange range;
			private int outputColumn;

			/// <summary>
			/// Initializes a new instance of the <see cref="FormatState"/> class.
			/// </summary>
			/// <param name="snapshotRange">Initial <see cref="TextSnapshotRange"/>.</param>
			public FormatState(TextSnapshotRange snapshotRange) {
				tags = new Stack<ElementInfo>();
				Initialize(snapshotRange);
			}

			/// <summary>
			/// Gets the current <see cref="ElementInfo"/>.
			/// </summary>
			/// <returns>The current <see cref="ElementInfo"/> or null.</returns>
			public ElementInfo GetCurrentTag() {
				// An empty stack gives null, which callers treat as content not on separate lines.
				if (!tags.Any())
					return null;
				return tags.Peek();
			}

			/// <summary>
			/// Decreases the indent level, not going below zero.
			/// </summary>
			public void DecrementIndent() {
				// The level is clamped at zero, so unmatched end tags cannot make it negative.
				SetIndentLevel(Math.Max(0, GetIndentLevel() - 1));
			}

			/// <summary>
			/// Increases the indent level.
			/// </summary>
			public void IncrementIndent() {
				int level = GetIndentLevel();
				SetIndentLevel(level + 1);
			}

			/// <summary>
			/// Gets the indent level.
			/// </summary>
			/// <returns>The indent level.</returns>
			public int GetIndentLevel() {
				return indentLevel;
			}

			/// <summary>
			/// Sets the indent level.
			/// </summary>
			/// <param name="value">The indent level.</param>
			private void SetIndentLevel(int value) {
				indentLevel = value;
			}

			/// <summary>
			/// Gets whether the indent has been applied to the current line.
			/// </summary>
			/// <returns><c>true</c> if the indent has been applied to the current line; otherwise, <c>false</c>.</returns>
			public bool IsIndentApplied() {
				return isIndentApplied;
			}

			/// <summary>
			/// Sets whether the indent has been applied to the current line.
			/// </summary>
			/// <param name="value"><c>true</c> if the indent has been applied to the current line; otherwise, <c>false</c>.</param>
			public void SetIndentApplied(bool value) {
				isIndentApplied = value;
			}

			/// <summary>
			/// Removes the current <see cref="ElementInfo"/> if there's one.
			/// </summary>
			public void PopTag() {
				if (tags.Count > 0)
					tags.Pop();
			}

			/// <summary>
			/// Adds a new <see cref="ElementInfo"/>.
			/// </summary>
			public void PushTag() {
				tags.Push(new ElementInfo());
				// A new tag starts at column 1 to count its "<".
				SetOutputColumn(1);
			}

			/// <summary>
			/// Resets the state for a snapshot range.
			/// </summary>
			/// <param name="snapshotRange">The snapshot range being reformatted.</param>
			public void Initialize(TextSnapshotRange snapshotRange) {
				// Indent level and the tag stack restart at zero for every range. Indentation
				// inside a range is therefore relative to the range start, not to the document.
				ResetLine();
				SetIndentLevel(0);
				SetRange(snapshotRange);
				SetOutputColumn(0);
				tags.Clear();
			}

			/// <summary>
			/// Gets the <see cref="TextSnapshotRange"/> being reformatted.
			/// </summary>
			/// <returns>The snapshot range being reformatted.</returns>
			public TextSnapshotRange GetRange() {
				return range;
			}

			/// <summary>
			/// Sets the <see cref="TextSnapshotRange"/> being reformatted.
			/// </summary>
			/// <param name="value">The snapshot range being reformatted.</param>
			private void SetRange(TextSnapshotRange value) {
				range = value;
			}

			/// <summary>
			/// Resets the state for a new line.
			/// </summary>
			public void ResetLine() {
				SetIndentApplied(false);
				SetOutputColumn(0);
			}

			/// <summary>
			/// Gets the output column position.
			/// </summary>
			/// <returns>The output column position.</returns>
			public int GetOutputColumn() {
				return outputColumn;
			}

			/// <summary>
			/// Sets the output column position.
			/// </summary>
			/// <param name="value">The output column position.</param>
			public void SetOutputColumn(int value) {
				outputColumn = value;
			}
		}

		/// <summary>
		/// Per-element facts gathered while scanning its start tag.
		/// </summary>
		private class ElementInfo {
			private bool isContentOnSeparateLines;
			/// <summary>
			/// This stays null unless SeparateLines mode sets it; the "== true" check treats null
			/// as false.
			/// </summary>
			private bool? hasMultipleAttributes;
			private string name;

			/// <summary>
			/// Gets whether the element content spans lines or is followed by other markup.
			/// </summary>
			/// <returns><c>true</c> if the element content is formatted on separate lines; otherwise, <c>false</c>.</returns>
			public bool IsContentOnSeparateLines() {
				return isContentOnSeparateLines;
			}

			/// <summary>
			/// Sets whether the element content spans lines or is followed by other markup.
			/// </summary>
			/// <param name="value">The new value.</param>
			public void SetContentOnSeparateLines(bool value) {
				isContentOnSeparateLines = value;
			}

			/// <summary>
			/// Gets whether the tag has multiple attributes.
			/// </summary>
			/// <returns><c>true</c> if the tag has multiple attributes; otherwise, <c>false</c> or null if unknown.</returns>
			public bool? GetHasMultipleAttributes() {
				return hasMultipleAttributes;
			}

			/// <summary>
			/// Sets whether the tag has multiple attributes.
			/// </summary>
			/// <param name="value">The new value.</param>
			public void SetHasMultipleAttributes(bool? value) {
				hasMultipleAttributes = value;
			}

			/// <summary>
			/// Gets the element name.
			/// </summary>
			/// <returns>The element name.</returns>
			public string GetName() {
				return name;
			}

			/// <summary>
			/// Sets the element name.
			/// </summary>
			/// <param name="value">The element name.</param>
			public void SetName(string value) {
				name = value;
			}
		}

		#endregion
	}
}
