/*
 * Builds an LL grammar for XML that turns elements, start tags, attributes, end tags, comments and
 * CDATA sections into AST nodes, while processing instructions, the declaration and DOCTYPE are
 * only consumed. The XmlParserContext created by InitializeContext holds a stack of open element
 * nodes that the callbacks share. PushElement adds an element when its start tag ends with a
 * one-character ">". CanCloseCurrentElement and IsUnmatchedEndTag look two tokens ahead to decide
 * whether an end tag closes the current element, belongs to an outer one, or matches none.
 * CloseElement pops and adjusts tag ranges after each element, and ValidateDocument reports
 * leftovers and the root element count when parsing completes.
 */
using System;
using System.Linq;
using QuaneniaSoftware.Internal;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Languages.Xml.Ast;
using QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Parsing.Implementation;
using QuaneniaSoftware.Text.Parsing.LLParser;
using QuaneniaSoftware.Text.Parsing.LLParser.Implementation;
using QuaneniaSoftware.Products.Text.Addons.Xml;
using LLParserSR = QuaneniaSoftware.Products.Text.LLParser.SR;
using LLParserSRName = QuaneniaSoftware.Products.Text.LLParser.SRName;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {

	/// <summary>
	/// Represents the parser grammar.
	/// </summary>
	public class XmlGrammar : Grammar {

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlGrammar"/> class: declares the rules of XML and wires
		/// in the callbacks.
		/// </summary>
		public XmlGrammar() {
			NonTerminal document = new NonTerminal("CompilationUnit");
			NonTerminal element = new NonTerminal("Element");
			NonTerminal startTag = new NonTerminal("StartTag");
			NonTerminal elementAttribute = new NonTerminal("ElementAttribute");
			NonTerminal elementList = new NonTerminal("ElementList");
			NonTerminal endTag = new NonTerminal("EndTag");
			NonTerminal unmatchedEndTag = new NonTerminal("UnmatchedEndTag");
			NonTerminal comment = new NonTerminal("Comment");
			NonTerminal cDataSection = new NonTerminal("CDataSection");
			// startTagText is used in three places: where a start tag name belongs (an error), in
			// the attribute loop as a separator, and optionally after an attribute name.
			Terminal startTagText = new Terminal(XmlTokenId.StartTagText, "white space");
			Terminal startTagEndDelimiter = new Terminal(XmlTokenId.StartTagEndDelimiter, "> or />");
			Terminal endTagStartDelimiter = new Terminal(XmlTokenId.EndTagStartDelimiter, "</");
			Terminal endTagText = new Terminal(XmlTokenId.EndTagText, "end tag name");
			// The ">" is optional, so CheckEndTagEndDelimiter always runs and inspects the current
			// token, which is the ">" if it was read or otherwise the last token consumed.
			Term endTagEnd = new Terminal(XmlTokenId.EndTagEndDelimiter, ">").Optional() + Do(CheckEndTagEndDelimiter);

			// Comments and CDATA sections make nodes; processing instructions, the XML declaration and DOCTYPE do not.
			// A DOCTYPE internal subset left open recovers at the next markup declaration or its end
			comment.Production = Ast<Comment>() + new Terminal(XmlTokenId.CommentStartDelimiter, "<!--")
				+ new Terminal(XmlTokenId.CommentText, "comment")["Value"].Optional() + new Terminal(XmlTokenId.CommentEndDelimiter, "-->");
			// The CDATA text is optional, so an empty section yields a CDataSection node with no
			// Value.
			cDataSection.Production = Ast<CDataSection>() + new Terminal(XmlTokenId.CDataSectionStartDelimiter, "<![CDATA[")
				+ new Terminal(XmlTokenId.CDataSectionText, "CDATA")["Value"].Optional() + new Terminal(XmlTokenId.CDataSectionEndDelimiter, "]]>");
			// misc is shared by element content and the top level, so markup that makes no node is
			// accepted in both places.
			Term misc = comment | cDataSection
				| new Terminal(XmlTokenId.ProcessingInstructionStartDelimiter, "<?") + new Terminal(XmlTokenId.ProcessingInstructionText, "processing instruction").Optional()
					+ new Terminal(XmlTokenId.ProcessingInstructionEndDelimiter, "?>")
				| new Terminal(XmlTokenId.DeclarationStartDelimiter, "<?xml") + new Terminal(XmlTokenId.DeclarationText, "declaration").Optional()
					+ new Terminal(XmlTokenId.DeclarationEndDelimiter, "?>")
				| new Terminal(XmlTokenId.DocTypeDeclarationStartDelimiter, "<!DOCTYPE")
					+ (new Terminal(XmlTokenId.DocTypeDeclarationInternalSubsetStartDelimiter, "[") + new Terminal(XmlTokenId.DocTypeDeclarationInternalSubsetText, "internal subset").ZeroOrMore()
						+ new Terminal(XmlTokenId.DocTypeDeclarationInternalSubsetEndDelimiter, "]").OnError(OnElementError)).Optional()
					+ new Terminal(XmlTokenId.DocTypeDeclarationEndDelimiter, ">");

			// A start tag: its name (white space in its place is an invalid name) and attributes; a stray character
			// where an attribute name belongs is reported
			startTag.Production = Ast<StartTag>()
				+ (new Terminal(XmlTokenId.StartTagStartDelimiter, "<") | new Terminal(XmlTokenId.StartTagNextTagStartDelimiter, "<"))
				+ (new Terminal(XmlTokenId.StartTagName, "start tag name")["Value"] | startTagText + Do(OnStartTagNameError) | Do(ReportStartTagNameError))
				+ (startTagText + Do(OnAttributeNameError) | elementAttribute + Do(ExtendAttributeEndOffset)).ZeroOrMore();
			// The "=\"…\"" group is not optional, so an attribute name with no value raises an
			// error; OnAttributeError then skips to the tag's end or to the next "<". An empty
			// value such as a="" is accepted because the value text is optional.
			elementAttribute.Production = Ast<ElementAttribute>() + new Terminal(XmlTokenId.StartTagAttributeName, "attribute name")["Value"] + startTagText.Optional()
				+ (new Terminal(XmlTokenId.StartTagAttributeValueStartDelimiter, "=\"") + new Terminal(XmlTokenId.StartTagAttributeValueText, "attribute value")["TextValue"].Optional()
					+ new Terminal(XmlTokenId.StartTagAttributeValueEndDelimiter, "\"").OnError(OnAttributeError)).OnError(OnAttributeError);

			// An element: its start tag, then either ">" with the content and the end tag that closes it, or "/>";
			// the matches before PushElement are the start tag, its end delimiter and the element node, and an
			// element left open drops its last match, the content
			element.Production = startTag["Value"]
				+ ((startTagEndDelimiter["StartTagEndDelimiter"] + Ast<Element>() + Do(PushElement) + elementList
						+ (endTag.When(CanCloseCurrentElement) | Do(TrimLastMatch))).When(IsSingleCharacterLookAhead)
					| startTagEndDelimiter["StartTagEndDelimiter"].OnError(OnStartTagEndDelimiterError) + Ast<Element>());
			// A missing name is reported but the end tag still proceeds to its ">" so the node
			// keeps its range.
			endTag.Production = Ast<EndTag>() + endTagStartDelimiter + (endTagText["Value"] | Do(ReportEndTagTextError)) + endTagEnd;
			// Builds no node; ReportEndTagError relies on the end tag name being the second match
			// when no element is open.
			unmatchedEndTag.Production = endTagStartDelimiter["EndTagStartDelimiter"] + (endTagText["EndTagText"] + Do(ReportEndTagError) | Do(ReportEndTagTextError)) + endTagEnd;

			// Content: inside an element it stops at an end tag that some open element expects; at the top every
			// end tag is unmatched
			Term elementItem = element[StringTable.uQr(1700)] + Do(CloseElement);
			// An end tag is taken as content only when IsUnmatchedEndTag finds no open element
			// with its name; otherwise the list ends so an enclosing element can try to close.
			// OnContentError resynchronizes on the next markup start.
			elementList.Production = Ast<ElementList>()
				+ (elementItem | misc | unmatchedEndTag.When(IsUnmatchedEndTag)).ZeroOrMore(XmlTokenId.EndTagStartDelimiter).OnError(OnContentError);
			// At the top level end tags need no predicate, and any number of elements is accepted;
			// ValidateDocument reports a count other than one.
			document.Production = Ast<CompilationUnit>() + (elementItem | misc | unmatchedEndTag).ZeroOrMore().OnError(OnContentError);
			// Must run before any callback that reads CustomData; those callbacks do nothing when
			// the context is absent.
			document.Initialize = InitializeContext;
			document.Complete = ValidateDocument;
			this.Root = document;
		}

		/// <summary>Skips ahead to a token where content parsing can resume.</summary>
		private IParserErrorResult OnContentError(IParserState state) {
			// EndTagStartDelimiter is among the stop tokens so that after recovery an end tag can
			// still close an open element.
			state.TokenReader.AdvanceTo(
				XmlTokenId.StartTagStartDelimiter,
				XmlTokenId.EndTagStartDelimiter,
				XmlTokenId.CDataSectionStartDelimiter,
				XmlTokenId.CommentStartDelimiter,
				XmlTokenId.DocTypeDeclarationStartDelimiter,
				XmlTokenId.DeclarationStartDelimiter,
				XmlTokenId.ProcessingInstructionStartDelimiter);
			// Continue resumes parsing at the token reached by the skip.
			return ParserErrorResults.Continue;
		}

		/// <summary>Skips ahead to a token where element parsing can resume.</summary>
		private IParserErrorResult OnElementError(IParserState state) {
			// Used on the DOCTYPE internal subset's "]"; stopping at "]" itself lets the subset
			// still close, and stopping at comments, declarations and processing instructions
			// resumes at the next misc item.
			state.TokenReader.AdvanceTo(
				XmlTokenId.CommentStartDelimiter,
				XmlTokenId.DeclarationStartDelimiter,
				XmlTokenId.ProcessingInstructionStartDelimiter,
				XmlTokenId.DocTypeDeclarationInternalSubsetEndDelimiter);
			return ParserErrorResults.Continue;
		}

		/// <summary>Skips ahead to a token where attribute parsing can resume.</summary>
		private IParserErrorResult OnAttributeError(IParserState state) {
			// Both stop tokens end the current start tag, so the element rule can pick up at its
			// end delimiter or at the next tag.
			state.TokenReader.AdvanceTo(
				XmlTokenId.StartTagEndDelimiter,
				XmlTokenId.StartTagNextTagStartDelimiter);
			return ParserErrorResults.Continue;
		}

		/// <summary>Removes the last match unless the first match is a processing instruction.</summary>
		private void TrimLastMatch(IParserState state) {
			// Runs when an element's end tag could not close it; with fewer than two matches there
			// is nothing to drop.
			if (state.AstNodeBuilder.Matches.Count < 2) return;
			String value = state.AstNodeBuilder.Matches[0].Node.Value;
			// A first match whose value begins with "?" keeps all its matches.
			if ((value != null) && value.StartsWith("?", StringComparison.Ordinal)) return;
			state.AstNodeBuilder.Matches.RemoveAt(state.AstNodeBuilder.Matches.Count - 1);
		}

		/// <summary>Returns whether the look-ahead token is a single character.</summary>
		private Boolean IsSingleCharacterLookAhead(IParserState state) {
			// Chooses between the element's two branches: "<a>" gives a ">" of length 1 and takes
			// the content branch, while "<a/>" gives "/>" of length 2 and takes the self-closing
			// one.
			IToken token = state.TokenReader.LookAheadToken;
			if (token.Id == XmlTokenId.StartTagEndDelimiter) {
				return (token.Length == 1);
			}
			return false;
		}

		/// <summary>Returns whether the upcoming end tag closes the current element, otherwise closes it with an error.</summary>
		private Boolean CanCloseCurrentElement(IParserState state) {
			// Looks at the token after "</", which must be a name or ">" (as in "</>") for any
			// decision to be made.
			XmlParserContext context = state.CustomData as XmlParserContext;
			if (context != null) {
				if (state.TokenReader.LookAheadToken.Id == XmlTokenId.EndTagStartDelimiter) {
					IToken token = state.TokenReader.GetLookAheadToken(2);
					if ((token.Id == XmlTokenId.EndTagText) || (token.Id == XmlTokenId.EndTagEndDelimiter)) {
						if (token.Id == XmlTokenId.EndTagText) {
							String elementName = context.ElementStack.Peek().Value;
							String endTagName = state.TokenReader.GetTokenText(token).Trim();
							// Names are compared after trimming, with ordinal equality.
							if (elementName == endTagName) return true;
						}

						// On a mismatch the current element is popped and reported as not closed
						// over its whole range, and false is returned so the element ends without
						// an end tag. For "<a><b></a>", b is popped here and a's list then reaches
						// "</a>", which matches a.
						IAstNode element = context.ElementStack.Pop();
						state.ReportError(new ParseError(ParseErrorLevel.Error, SR.GetString(SRName.ParseErrorTagNotClosed), new TextPositionRange(state.TokenReader.OffsetToPosition(element.StartOffset.Value), state.TokenReader.OffsetToPosition(element.EndOffset.Value))));
					}
				}
			}

			return false;
		}

		/// <summary>Returns whether the upcoming end tag matches no open element.</summary>
		private Boolean IsUnmatchedEndTag(IParserState state) {
			// Decides, inside element content, whether an end tag is consumed there as unmatched
			// or ends the content.
			XmlParserContext context = state.CustomData as XmlParserContext;
			if (context != null) {
				if (state.TokenReader.LookAheadToken.Id == XmlTokenId.EndTagStartDelimiter) {
					IToken token = state.TokenReader.GetLookAheadToken(2);
					if ((token.Id == XmlTokenId.EndTagText) || (token.Id == XmlTokenId.EndTagEndDelimiter)) {
						// A nameless "</>" gives a null name, which matches only an element whose
						// Value is null.
						String endTagName = (token.Id == XmlTokenId.EndTagText ? state.TokenReader.GetTokenText(token).Trim() : null);
						IAstNode matchingElement = null;
						foreach (IAstNode element in context.ElementStack) {
							if (element.Value == endTagName) {
								matchingElement = element;
								break;
							}
						}

						// No open element has this name, so the end tag is consumed as unmatched
						// content.
						if (matchingElement == null) return true;

						String elementName = context.ElementStack.Peek().Value;
						if (endTagName != elementName) {
							// An outer element matches but the current one does not, as "</a>" in
							// "<a><b></a>": the top element's expected name is reported at the
							// name token, and false ends the content so CanCloseCurrentElement can
							// pop it.
							state.ReportError(new ParseError(ParseErrorLevel.Error, SR.GetString(SRName.ParseErrorExpectingEndTag, elementName), token.PositionRange));
						}
					}
				}
			}

			return false;
		}

		/// <summary>Reports unclosed elements and root element problems once the document is parsed.</summary>
		private void ValidateDocument(IParserState state) {
			// Runs once parsing completes.
			XmlParserContext context = state.CustomData as XmlParserContext;
			if (context != null) {
				if (context.ElementStack.Count > 0) {
					// Each element still open is reported over its own range; the root check is
					// skipped in this case.
					while (context.ElementStack.Count > 0) {
						IAstNode element = context.ElementStack.Pop();
						state.ReportError(new ParseError(ParseErrorLevel.Error, SR.GetString(SRName.ParseErrorTagNotClosed), new TextPositionRange(state.TokenReader.OffsetToPosition(element.StartOffset.Value), state.TokenReader.OffsetToPosition(element.EndOffset.Value))));
					}
				}
				else {
					IAstNode rootNode = state.AstNodeBuilder.RootNode;
					if (rootNode != null) {
						Int32 rootElementCount = 0;
						Element rootElement = null;
						if (rootNode.HasChildren) {
							foreach (IAstNode childNode in rootNode.Children) {
								if (childNode.Id == XmlAstNodeId.Element) {
									rootElement = (childNode as Element);
									if (rootElement != null) {
										// Counting stops at two, so case 2 covers two or more
										// roots, and rootElement is then the second one.
										if (++rootElementCount > 1) break;
									}
								}
							}
						}

						switch (rootElementCount) {
							case 0: {
									// An empty range at the reader's current offset.
									state.ReportError(new ParseError(ParseErrorLevel.Error, SR.GetString(SRName.ParseErrorNoRootElement), new TextPositionRange(state.TokenReader.OffsetToPosition(state.TokenReader.Offset))));
									break;
								}

							case 2: {
									// The range skips the "<" and spans the name: a second root
									// "<b>" at offset 10 gives 11 to 12.
									state.ReportError(new ParseError(ParseErrorLevel.Error, SR.GetString(SRName.ParseErrorMultipleRootElements), new TextPositionRange(state.TokenReader.OffsetToPosition(rootElement.StartOffset.Value + 1), state.TokenReader.OffsetToPosition(rootElement.StartOffset.Value + 1 + (rootElement.Name ?? String.Empty).Length))));
									break;
								}
						}
					}
				}

				// Any error reported during the parse, not only those from this method, marks the
				// document as not well formed.
				if (state.ParseErrors.Any()) {
					context.IsWellFormed = false;
				}
			}
		}

		/// <summary>Creates the parser context.</summary>
		private void InitializeContext(IParserState state) {
			// A new context per parse, so the element stack starts empty.
			state.CustomData = new XmlParserContext();
		}

		/// <summary>Adjusts the ranges of a parsed element's tags and closes the element when its end tag matches.</summary>
		private void CloseElement(IParserState state) {
			XmlParserContext context = state.CustomData as XmlParserContext;
			if ((context == null) || (context.ElementStack.Count <= 0)) return;

			// The last match is the element just parsed by elementItem.
			IAstNodeMatch match = state.AstNodeBuilder.Matches[state.AstNodeBuilder.Matches.Count - 1];
			if (match.Label != StringTable.uQr(1700)) {
				// A last match without the element label leaves nothing to adjust, but the current
				// element is still popped.
				context.ElementStack.Pop();
				return;
			}

			if (!match.Node.HasChildren) return;

			// Only a first child that is a StartTag is adjusted.
			IAstNode startTag = match.Node.Children[0];
			if ((startTag != null) && (startTag.Id != XmlAstNodeId.StartTag)) {
				startTag = null;
			}

			if ((startTag != null) && startTag.StartOffset.HasValue && startTag.EndOffset.HasValue && (startTag.StartOffset.Value < startTag.EndOffset.Value)) {
				// Moves the start past "<" when the range is non-empty: 5 to 9 becomes 6 to 9.
				startTag.StartOffset = startTag.StartOffset.Value + 1;
			}

			IAstNode endTag = match.Node.Children[match.Node.Children.Count - 1];
			// A self-closing element has only its start tag, so there is no end tag to handle.
			if ((endTag == null) || (endTag == startTag)) return;

			if (endTag.Id != XmlAstNodeId.EndTag) {
				// The last child is not an end tag, so its slot is set to null and the stack is
				// left alone.
				match.Node.Children[match.Node.Children.Count - 1] = null;
				return;
			}

			if ((startTag != null) && startTag.EndOffset.HasValue && endTag.StartOffset.HasValue) {
				// Stretches the start tag's end to at least the end tag's start, so the start tag
				// range covers the content.
				startTag.EndOffset = Math.Max(startTag.EndOffset.Value, endTag.StartOffset.Value);
			}

			if (!endTag.StartOffset.HasValue || !endTag.EndOffset.HasValue) return;

			String elementName = context.ElementStack.Peek().Value;
			Int32 startOffset = endTag.StartOffset.Value;
			Int32 endOffset = endTag.EndOffset.Value;
			String endTagText;
			// Offsets within the snapshot are read from it; otherwise the merged buffer reader is
			// used with a length never below zero.
			if ((startOffset >= 0) && (endOffset <= state.Snapshot.Length)) {
				endTagText = state.Snapshot.GetSubstring(new TextRange(startOffset, endOffset));
			}
			else {
				ITextBufferReader reader = state.Snapshot.GetMergedBufferReader();
				endTagText = reader.GetSubstring(startOffset, Math.Max(0, endOffset - startOffset));
			}

			if (endTagText.StartsWith("</", StringComparison.Ordinal)) {
				endTagText = endTagText.Substring(2);
			}

			if (endTagText.EndsWith(">", StringComparison.Ordinal)) {
				endTagText = endTagText.Substring(0, endTagText.Length - 1);
			}

			// Strips "</" and ">" and trims, so "</ foo >" becomes "foo".
			endTagText = endTagText.Trim();
			if (String.Compare(elementName, endTagText, StringComparison.Ordinal) == 0) {
				// Only an exact ordinal match pops; otherwise the element stays open for later
				// callbacks and ValidateDocument.
				context.ElementStack.Pop();
			}
		}

		/// <summary>Extends the last attribute node up to the look-ahead token.</summary>
		private void ExtendAttributeEndOffset(IParserState state) {
			// Runs after each attribute in the start tag loop.
			if (state.TokenReader.LookAheadToken == null) return;

			IAstNodeMatch match = state.AstNodeBuilder.Matches.LastOrDefault(delegate(IAstNodeMatch m) { return m.Label == "ElementAttribute"; });
			if ((match == null) || (match.Node == null)) return;

			if (!match.Node.EndOffset.HasValue || (match.Node.EndOffset.Value < state.TokenReader.LookAheadToken.StartOffset)) {
				// Extends the latest attribute to where the next token starts, taking in trailing
				// white space or recovery-skipped tokens; a larger end offset is never shrunk.
				match.Node.EndOffset = state.TokenReader.LookAheadToken.StartOffset;
			}
		}

		/// <summary>Reports an error when the current token does not start with the end tag delimiter.</summary>
		private void CheckEndTagEndDelimiter(IParserState state) {
			Int32 offset = state.TokenReader.Token.StartOffset;
			if ((offset >= 0) && (offset < state.Snapshot.Length)) {
				// Checks only the first character, after checking that the offset lies within the
				// snapshot.
				if (state.Snapshot[offset] != '>') {
					state.ReportError(new ParseError(ParseErrorLevel.Error, LLParserSR.GetString(LLParserSRName.ParseErrorExpectedTerminal, SR.GetString(SRName.TerminalEndTagEndDelimiterErrorAlias)), state.TokenReader.Token.PositionRange));
				}
			}
		}

		/// <summary>Reports a missing end tag name.</summary>
		private void ReportEndTagTextError(IParserState state) {
			// A one-character range starting at the end of the current token, clamped to the
			// snapshot: "</" ending at 7 gives 7 to 8.
			state.ReportError(new ParseError(ParseErrorLevel.Error, LLParserSR.GetString(LLParserSRName.ParseErrorExpectedTerminal, SR.GetString(SRName.TerminalEndTagTextErrorAlias)), new TextPositionRange(state.TokenReader.OffsetToPosition(state.TokenReader.Token.EndOffset), state.TokenReader.OffsetToPosition(Math.Min(state.Snapshot.Length, state.TokenReader.Token.EndOffset + 1)))));
		}

		/// <summary>Reports a missing start tag name.</summary>
		private void ReportStartTagNameError(IParserState state) {
			// Same range rule as for a missing end tag name.
			state.ReportError(new ParseError(ParseErrorLevel.Error, LLParserSR.GetString(LLParserSRName.ParseErrorExpectedTerminal, SR.GetString(SRName.TerminalStartTagNameErrorAlias)), new TextPositionRange(state.TokenReader.OffsetToPosition(state.TokenReader.Token.EndOffset), state.TokenReader.OffsetToPosition(Math.Min(state.Snapshot.Length, state.TokenReader.Token.EndOffset + 1)))));
		}

		/// <summary>Pushes the started element onto the open element stack.</summary>
		private void PushElement(IParserState state) {
			XmlParserContext context = state.CustomData as XmlParserContext;
			if (context != null) {
				// Matches[2] is the element node that Ast<Element>() made after the start tag and
				// its delimiter.
				context.ElementStack.Push(state.AstNodeBuilder.Matches[2].Node);
			}
		}

		/// <summary>Reports a missing start tag end delimiter.</summary>
		private IParserErrorResult OnStartTagEndDelimiterError(IParserState state) {
			// Reports at the look-ahead token and returns NoReport instead of Continue, doing no
			// token skip here.
			state.ReportError(new ParseError(ParseErrorLevel.Error, LLParserSR.GetString(LLParserSRName.ParseErrorExpectedTerminal, SR.GetString(SRName.TerminalStartTagEndDelimiterErrorAlias)), state.TokenReader.LookAheadToken.PositionRange));
			return ParserErrorResults.NoReport;
		}

		/// <summary>Reports an invalid start tag name and recovers.</summary>
		private void OnStartTagNameError(IParserState state) {
			// White space sits where the name belongs; after reporting, tokens are skipped as for
			// a bad attribute, and that handler's result is ignored.
			state.ReportError(new ParseError(ParseErrorLevel.Error, LLParserSR.GetString(LLParserSRName.ParseErrorExpectedTerminal, StringTable.uQr(1756)), state.TokenReader.Token.PositionRange));
			OnAttributeError(state);
		}

		/// <summary>Reports an invalid attribute name and recovers.</summary>
		private void OnAttributeNameError(IParserState state) {
			Int32 offset = state.TokenReader.Token.StartOffset;
			if ((offset >= 0) && (offset < state.Snapshot.Length)) {
				// White space between attributes is normal; only a token whose first character is
				// not white space is a stray character to report and skip past.
				if (Char.IsWhiteSpace(state.Snapshot[offset]) == false) {
					state.ReportError(new ParseError(ParseErrorLevel.Error, LLParserSR.GetString(LLParserSRName.ParseErrorExpectedTerminal, SR.GetString(SRName.TerminalStartTagAttributeNameErrorAlias)), state.TokenReader.Token.PositionRange));
					OnAttributeError(state);
				}
			}
		}

		/// <summary>Reports an end tag that does not close the current element.</summary>
		private void ReportEndTagError(IParserState state) {
			XmlParserContext context = state.CustomData as XmlParserContext;
			if (context != null) {
				// With elements open, the message names the element the parser expects to close.
				if (context.ElementStack.Count > 0) {
					String elementName = context.ElementStack.Peek().Value;
					state.ReportError(new ParseError(ParseErrorLevel.Error, SR.GetString(SRName.ParseErrorExpectingEndTag, elementName), state.TokenReader.Token.PositionRange));
				}
				else {
					// With none open, the name comes from the end tag's own name match.
					String endTagName = state.AstNodeBuilder.Matches[1].Node.Value;
					state.ReportError(new ParseError(ParseErrorLevel.Error, SR.GetString(SRName.ParseErrorNotExpectingEndTag, endTagName), state.TokenReader.Token.PositionRange));
				}
			}
		}
	}

}
