using System;
using System.Collections.Generic;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Lexing.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Lexing {

	/// <summary>
	/// Represents the lexer of the language: it reads a text into tokens with <see cref="XmlTokenId"/> ids
	/// that cover it with no gap or overlap. Each token carries the <see cref="XmlLexicalStateId"/> state it
	/// was read in; the delimiters that open and close a state are read in that state.
	/// </summary>
	public class XmlLexer : IMergableLexer {

		private static readonly XmlTokenId tokenIds = new XmlTokenId();

		/// <summary>
		/// Returns the tokens of the text from the reader's offset to its end.
		/// </summary>
		/// <param name="reader">The <see cref="ITextBufferReader"/> to read.</param>
		/// <returns>The tokens.</returns>
		public IEnumerable<IToken> GetTokens(ITextBufferReader reader) {
			if (reader == null) throw new ArgumentNullException("reader");
			string text = reader.GetSubstring(reader.Offset, reader.Length - reader.Offset);
			return new Scanner(reader, text, reader.Offset).Scan();
		}

		/// <summary>
		/// Returns whether the character can start a name.
		/// </summary>
		private static bool IsNameStartCharacter(char c) {
			return Char.IsLetter(c) || (c == '_') || (c == ':') || (c > 0x7F);
		}

		/// <summary>
		/// Returns whether the character can stand in a name.
		/// </summary>
		private static bool IsNameCharacter(char c) {
			return IsNameStartCharacter(c) || Char.IsDigit(c) || (c == '-') || (c == '.');
		}

		/// <summary>
		/// Reads one text.
		/// </summary>
		private class Scanner {
			private readonly ITextBufferReader reader;
			private readonly string text;
			private readonly int baseOffset;
			private readonly List<IToken> tokens = new List<IToken>();
			private int position;
			private int state = XmlLexicalStateId.Default;

			public Scanner(ITextBufferReader reader, string text, int baseOffset) {
				this.reader = reader;
				this.text = text;
				this.baseOffset = baseOffset;
			}

			private char this[int index] {
				get { return (index < text.Length ? text[index] : '\0'); }
			}

			private bool At(string value) {
				return String.CompareOrdinal(text, position, value, 0, value.Length) == 0;
			}

			/// <summary>Adds a token of the given length in the current state and moves past it.</summary>
			private void Add(int id, int length) {
				if (length <= 0) return;
				int start = baseOffset + position;
				int end = start + length;
				tokens.Add(new Token(id, tokenIds.GetKey(id), state, new TextRange(start, end), new TextPositionRange(reader.OffsetToPosition(start), reader.OffsetToPosition(end))));
				position += length;
			}

			/// <summary>Returns the length of the run from the position that ends before the terminator, or at the end.</summary>
			private int LengthUntil(string terminator) {
				int index = text.IndexOf(terminator, position, StringComparison.Ordinal);
				return (index == -1 ? text.Length : index) - position;
			}

			private int LengthWhile(Func<char, bool> predicate) {
				int end = position;
				while ((end < text.Length) && predicate(text[end])) end++;
				return end - position;
			}

			public List<IToken> Scan() {
				while (position < text.Length) {
					switch (state) {
						case XmlLexicalStateId.StartTag: ScanStartTag(); break;
						case XmlLexicalStateId.StartTagAttributeDoubleQuoteValue: ScanAttributeValue('"'); break;
						case XmlLexicalStateId.StartTagAttributeSingleQuoteValue: ScanAttributeValue('\''); break;
						case XmlLexicalStateId.EndTag: ScanEndTag(); break;
						case XmlLexicalStateId.Comment: ScanDelimited(XmlTokenId.CommentText, "-->", XmlTokenId.CommentEndDelimiter); break;
						case XmlLexicalStateId.ProcessingInstruction: ScanDelimited(XmlTokenId.ProcessingInstructionText, "?>", XmlTokenId.ProcessingInstructionEndDelimiter); break;
						case XmlLexicalStateId.Declaration: ScanDelimited(XmlTokenId.DeclarationText, "?>", XmlTokenId.DeclarationEndDelimiter); break;
						case XmlLexicalStateId.CDataSection: ScanDelimited(XmlTokenId.CDataSectionText, "]]>", XmlTokenId.CDataSectionEndDelimiter); break;
						case XmlLexicalStateId.DocTypeDeclaration: ScanDocTypeDeclaration(); break;
						case XmlLexicalStateId.DocTypeDeclarationInternalSubset: ScanInternalSubset(); break;
						default: ScanContent(); break;
					}
				}
				return tokens;
			}

			/// <summary>Reads element content: text, white space, entities and the start of markup.</summary>
			private void ScanContent() {
				char c = this[position];
				int entityLength = (c == '&' ? ScanEntityLength() : 0);
				if (c == '<') {
					ScanMarkupStart();
				}
				else if (Char.IsWhiteSpace(c)) {
					Add(XmlTokenId.Whitespace, LengthWhile(Char.IsWhiteSpace));
				}
				else if (entityLength > 0) {
					Add(XmlTokenId.Entity, entityLength);
				}
				else {
					// Text runs to the next markup or entity, without its trailing white space.
					int end = position + 1;
					int lastNonWhitespace = position;
					while ((end < text.Length) && (text[end] != '<') && (text[end] != '&')) {
						if (!Char.IsWhiteSpace(text[end])) lastNonWhitespace = end;
						end++;
					}
					Add(XmlTokenId.Default, lastNonWhitespace + 1 - position);
				}
			}

			/// <summary>Returns the length of an entity or character reference at the position, or 0.</summary>
			private int ScanEntityLength() {
				int end = position + 1;
				if (this[end] == '#') end++;
				int nameStart = end;
				while ((end < text.Length) && IsNameCharacter(text[end])) end++;
				return ((end > nameStart) && (this[end] == ';') ? end + 1 - position : 0);
			}

			/// <summary>Reads the delimiter that opens markup and enters its state.</summary>
			private void ScanMarkupStart() {
				if (At("<!--")) {
					Enter(XmlLexicalStateId.Comment, XmlTokenId.CommentStartDelimiter, 4);
				}
				else if (At("<![CDATA[")) {
					Enter(XmlLexicalStateId.CDataSection, XmlTokenId.CDataSectionStartDelimiter, 9);
				}
				else if (At("<!DOCTYPE")) {
					Enter(XmlLexicalStateId.DocTypeDeclaration, XmlTokenId.DocTypeDeclarationStartDelimiter, 9);
				}
				else if (At("<?xml") && (Char.IsWhiteSpace(this[position + 5]) || (this[position + 5] == '?') || (position + 5 == text.Length))) {
					Enter(XmlLexicalStateId.Declaration, XmlTokenId.DeclarationStartDelimiter, 5);
				}
				else if (At("<?")) {
					Enter(XmlLexicalStateId.ProcessingInstruction, XmlTokenId.ProcessingInstructionStartDelimiter, 2);
				}
				else if (At("</")) {
					Enter(XmlLexicalStateId.EndTag, XmlTokenId.EndTagStartDelimiter, 2);
				}
				else if (IsNameStartCharacter(this[position + 1])) {
					Enter(XmlLexicalStateId.StartTag, XmlTokenId.StartTagStartDelimiter, 1);
					Add(XmlTokenId.StartTagName, LengthWhile(IsNameCharacter));
				}
				else {
					Add(XmlTokenId.InvalidStartTagStartDelimiter, 1);
				}
			}

			private void Enter(int newState, int id, int length) {
				state = newState;
				Add(id, length);
			}

			private void Leave(int id, int length) {
				Add(id, length);
				state = XmlLexicalStateId.Default;
			}

			/// <summary>Reads a start tag: attributes, white space and its end.</summary>
			private void ScanStartTag() {
				char c = this[position];
				if (Char.IsWhiteSpace(c)) {
					Add(XmlTokenId.StartTagText, LengthWhile(Char.IsWhiteSpace));
				}
				else if (c == '>') {
					Leave(XmlTokenId.StartTagEndDelimiter, 1);
				}
				else if (At("/>")) {
					Leave(XmlTokenId.StartTagEndDelimiter, 2);
				}
				else if (c == '<') {
					// A start tag left open: a start tag that follows begins in its own state, other
					// markup is read as content.
					if (IsNameStartCharacter(this[position + 1])) {
						Add(XmlTokenId.StartTagNextTagStartDelimiter, 1);
						Add(XmlTokenId.StartTagName, LengthWhile(IsNameCharacter));
					}
					else {
						state = XmlLexicalStateId.Default;
					}
				}
				else if (c == '=') {
					// The equals sign, any white space after it and the opening quote make one token.
					int end = position + 1;
					while ((end < text.Length) && Char.IsWhiteSpace(text[end])) end++;
					char quote = this[end];
					if ((quote == '"') || (quote == '\'')) {
						state = (quote == '"' ? XmlLexicalStateId.StartTagAttributeDoubleQuoteValue : XmlLexicalStateId.StartTagAttributeSingleQuoteValue);
						Add(XmlTokenId.StartTagAttributeValueStartDelimiter, end + 1 - position);
					}
					else {
						Add(XmlTokenId.StartTagText, 1);
					}
				}
				else if (IsNameCharacter(c)) {
					Add(XmlTokenId.StartTagAttributeName, LengthWhile(IsNameCharacter));
				}
				else {
					Add(XmlTokenId.StartTagText, 1);
				}
			}

			/// <summary>Reads a quoted attribute value and its closing quote.</summary>
			private void ScanAttributeValue(char quote) {
				if (this[position] == quote) {
					Add(XmlTokenId.StartTagAttributeValueEndDelimiter, 1);
					state = XmlLexicalStateId.StartTag;
				}
				else {
					Add(XmlTokenId.StartTagAttributeValueText, LengthUntil(quote.ToString()));
				}
			}

			/// <summary>Reads an end tag: its name with the white space around it, and its end.</summary>
			private void ScanEndTag() {
				char c = this[position];
				if (c == '>') {
					Leave(XmlTokenId.EndTagEndDelimiter, 1);
				}
				else if (c == '<') {
					state = XmlLexicalStateId.Default;
				}
				else {
					int length = LengthWhile(ch => (ch != '>') && (ch != '<'));
					Add(XmlTokenId.EndTagText, length);
				}
			}

			/// <summary>Reads the text of a comment, processing instruction, declaration or CDATA section and its end.</summary>
			private void ScanDelimited(int textId, string endDelimiter, int endId) {
				if (At(endDelimiter)) {
					Leave(endId, endDelimiter.Length);
				}
				else {
					Add(textId, LengthUntil(endDelimiter));
				}
			}

			/// <summary>Reads a DOCTYPE declaration: names, white space, other text, its internal subset and its end.</summary>
			private void ScanDocTypeDeclaration() {
				char c = this[position];
				if (c == '>') {
					Leave(XmlTokenId.DocTypeDeclarationEndDelimiter, 1);
				}
				else if (c == '[') {
					state = XmlLexicalStateId.DocTypeDeclarationInternalSubset;
					Add(XmlTokenId.DocTypeDeclarationInternalSubsetStartDelimiter, 1);
				}
				else if (Char.IsWhiteSpace(c)) {
					Add(XmlTokenId.Whitespace, LengthWhile(Char.IsWhiteSpace));
				}
				else if (IsNameCharacter(c)) {
					Add(XmlTokenId.Identifier, LengthWhile(IsNameCharacter));
				}
				else if ((c == '"') || (c == '\'')) {
					int end = text.IndexOf(c, position + 1);
					Add(XmlTokenId.Default, (end == -1 ? text.Length : end + 1) - position);
				}
				else {
					Add(XmlTokenId.Default, 1);
				}
			}

			/// <summary>Reads the internal subset of a DOCTYPE declaration and its end.</summary>
			private void ScanInternalSubset() {
				if (this[position] == ']') {
					Add(XmlTokenId.DocTypeDeclarationInternalSubsetEndDelimiter, 1);
					state = XmlLexicalStateId.DocTypeDeclaration;
				}
				else {
					// Quoted literals may hold a ']', so they are read as a whole.
					int end = position;
					while ((end < text.Length) && (text[end] != ']')) {
						if ((text[end] == '"') || (text[end] == '\'')) {
							int close = text.IndexOf(text[end], end + 1);
							end = (close == -1 ? text.Length : close + 1);
						}
						else {
							end++;
						}
					}
					Add(XmlTokenId.DocTypeDeclarationInternalSubsetText, end - position);
				}
			}
		}
	}
}
