// Stand-in for the editor framework (QuaneniaSoftware.Text.Parsing.LLParser): the LL parser's grammar, state and token reader.
using System;
using System.Collections.Generic;
using System.Linq;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Lexing.Implementation;
using QuaneniaSoftware.Text.Parsing.Implementation;
using QuaneniaSoftware.Text.Parsing.LLParser.Implementation;
using LLParserSR = QuaneniaSoftware.Products.Text.LLParser.SR;
using LLParserSRName = QuaneniaSoftware.Products.Text.LLParser.SRName;

namespace QuaneniaSoftware.Text.Parsing.LLParser {

	/// <summary>What an error handler tells the parser to do next.</summary>
	public interface IParserErrorResult {}

	/// <summary>The error handler results.</summary>
	public static class ParserErrorResults {
		private class Result : IParserErrorResult {
			private readonly string name;
			public Result(string name) { this.name = name; }
			public override string ToString() => name;
		}

		/// <summary>Report the error and go on with the rule.</summary>
		public static readonly IParserErrorResult Continue = new Result("Continue");

		/// <summary>Go on with the rule without reporting an error of the parser's own.</summary>
		public static readonly IParserErrorResult NoReport = new Result("NoReport");
	}

	/// <summary>A node that a rule matched, with its label.</summary>
	public interface IAstNodeMatch {
		string Label { get; }
		IAstNode Node { get; }
	}

	/// <summary>Builds the AST while rules match.</summary>
	public interface IAstNodeBuilder {
		IAstNode RootNode { get; }

		/// <summary>The matches of the rule being parsed.</summary>
		IList<IAstNodeMatch> Matches { get; }
	}

	/// <summary>Reads tokens for the parser, with look-ahead.</summary>
	public interface ITokenReader {
		int Offset { get; }
		IToken Token { get; }
		IToken LookAheadToken { get; }
		bool IsAtEnd { get; }
		IToken GetLookAheadToken(int count);
		IToken Advance();
		bool AdvanceTo(params int[] ids);
		string GetTokenText(IToken token);
		TextPosition OffsetToPosition(int offset);
	}

	/// <summary>The state of one parse.</summary>
	public interface IParserState {
		ITextSnapshot Snapshot { get; }
		ITokenReader TokenReader { get; }
		IAstNodeBuilder AstNodeBuilder { get; }
		object CustomData { get; set; }
		IEnumerable<IParseError> ParseErrors { get; }
		int[] UntargetableParseErrorTokenIds { get; set; }
		void ReportError(IParseError error);
	}

	/// <summary>
	/// A grammar: the rules of an LL parser, with <see cref="Root"/> the rule that a parse runs. Rules are
	/// <see cref="NonTerminal"/>s whose productions combine terms: terminals (by token id), non-terminals,
	/// sequences (<c>a + b</c>), alternations (<c>a | b</c>, the first that can start wins), <see cref="Term.Optional"/>
	/// and <see cref="Term.ZeroOrMore"/>, actions (<see cref="Do"/>) and AST node creation (<see cref="Ast{T}"/>).
	/// </summary>
	public class Grammar {
		/// <summary>The rule that a parse runs.</summary>
		public NonTerminal Root { get; protected set; }

		/// <summary>Returns a term that runs the action at its place in a sequence.</summary>
		protected static Term Do(Action<IParserState> action) => new ActionTerm(action);

		/// <summary>
		/// Returns a term that creates the rule's AST node at its place: the node becomes a match of the rule and its
		/// result, starts at the rule's first token and ends at its last. When the rule completes, each other match
		/// whose label names a string property of the node (such as Value) sets that property to the match's value,
		/// and the nodes of the rule's non-terminal matches become the node's children, in order.
		/// </summary>
		protected static Term Ast<T>() where T : IAstNode, new() => new NodeTerm(() => new T());
	}

	/// <summary>
	/// A part of a grammar. A label (<c>term["label"]</c>) makes a terminal or non-terminal a match of the rule
	/// (a terminal's match is a node whose value is its text without surrounding white space; a non-terminal
	/// match is labelled with its name when no label is given). A predicate (<see cref="When"/>) guards an
	/// alternative or a repeated term: it is asked once, when the look-ahead can start the term. An error handler
	/// (<see cref="OnError"/>) runs when the term is missing, or, on <see cref="ZeroOrMore"/>, when the
	/// look-ahead neither starts the item nor stops the loop.
	/// </summary>
	public abstract class Term {
		internal virtual string Name => null;
		internal virtual bool IsNullable => false;

		/// <summary>Returns whether a token of the id can start the term, predicates aside.</summary>
		internal abstract bool CanStart(int id);

		/// <summary>Returns the term to parse when the look-ahead starts this one and its predicates hold; otherwise null.</summary>
		internal virtual Term Choose(ParserState state) => (CanStart(state.LookAheadToken.Id) ? this : null);

		internal abstract void Parse(ParserState state, TermUse use);

		public Term this[string label] => With(u => u.Label = label);
		public Term When(Func<IParserState, bool> predicate) => With(u => u.Predicate = predicate);
		public Term OnError(Func<IParserState, IParserErrorResult> handler) => With(u => u.ErrorHandler = handler);
		public Term Optional() => new Repetition(this, false, null);

		/// <summary>Repeats the term; the loop also stops, without error, at the end or at a token of one of the ids.</summary>
		public Term ZeroOrMore(params int[] stopTokenIds) => new Repetition(this, true, stopTokenIds);

		public static Term operator +(Term left, Term right) => new Sequence(left, right);
		public static Term operator |(Term left, Term right) => new Alternation(left, right);

		private Term With(Action<TermUse> set) {
			TermUse use = (this is TermUse u ? (TermUse)u.MemberwiseClone() : new TermUse(this));
			set(use);
			return use;
		}
	}

	/// <summary>A terminal: a token of an id.</summary>
	public class Terminal : Term {
		private readonly string name;
		public Terminal(int id, string name) { Id = id; this.name = name; }
		public int Id { get; }
		internal override string Name => name;
		internal override bool CanStart(int id) => (id == Id);

		internal override void Parse(ParserState state, TermUse use) {
			if (state.LookAheadToken.Id != Id) {
				state.OnMissing(this, use, false);
				return;
			}
			IToken token = state.Consume();
			if (use?.Label != null) state.Builder.AddMatch(use.Label, new TokenNode(token, state.TokenReader.GetTokenText(token)));
		}
	}

	/// <summary>A non-terminal: a rule with a production, and actions run when it starts and completes.</summary>
	public class NonTerminal : Term {
		private readonly string name;
		public NonTerminal(string name) { this.name = name; }
		public Term Production { get; set; }
		public Action<IParserState> Initialize { get; set; }
		public Action<IParserState> Complete { get; set; }
		internal override string Name => name;
		internal override bool IsNullable => Production.IsNullable;
		internal override bool CanStart(int id) => Production.CanStart(id);

		internal override void Parse(ParserState state, TermUse use) {
			if (!IsNullable && !CanStart(state.LookAheadToken.Id)) {
				state.OnMissing(this, use, false);
				return;
			}
			state.Builder.Open();
			Initialize?.Invoke(state);
			Production.Parse(state, null);
			IAstNode node = state.Builder.Assemble();
			Complete?.Invoke(state);
			state.Builder.Close();
			if (node != null) state.Builder.AddMatch(use?.Label ?? name, node);
		}
	}

	/// <summary>A term at one place, with its label, predicate and error handler.</summary>
	internal class TermUse : Term {
		public TermUse(Term inner) { Inner = inner; }
		public Term Inner;
		public string Label;
		public Func<IParserState, bool> Predicate;
		public Func<IParserState, IParserErrorResult> ErrorHandler;
		internal override string Name => Inner.Name;
		internal override bool IsNullable => Inner.IsNullable;
		internal override bool CanStart(int id) => Inner.CanStart(id);

		internal override Term Choose(ParserState state) {
			if (Predicate == null) return (Inner.Choose(state) != null ? this : null);
			return ((CanStart(state.LookAheadToken.Id) || IsNullable) && Predicate(state) ? this : null);
		}

		internal override void Parse(ParserState state, TermUse use) => Inner.Parse(state, this);
	}

	/// <summary>Terms one after another. With an error handler, a sequence that cannot start is one missing term.</summary>
	internal class Sequence : Term {
		private readonly Term[] items;
		public Sequence(Term left, Term right) { items = Items(left).Concat(Items(right)).ToArray(); }
		private static IEnumerable<Term> Items(Term term) => (term is Sequence s ? s.items : new[] { term });
		internal override string Name => items.Select(i => i.Name).FirstOrDefault(n => n != null);
		internal override bool IsNullable => items.All(i => i.IsNullable);

		internal override bool CanStart(int id) {
			foreach (Term item in items) {
				if (item.CanStart(id)) return true;
				if (!item.IsNullable) return false;
			}
			return false;
		}

		internal override void Parse(ParserState state, TermUse use) {
			if ((use?.ErrorHandler != null) && !IsNullable && !CanStart(state.LookAheadToken.Id)) {
				state.OnMissing(this, use, false);
				return;
			}
			foreach (Term item in items) item.Parse(state, null);
		}
	}

	/// <summary>Alternatives: the first whose start and predicate fit; else the first nullable one; else the last, whose missing terms report.</summary>
	internal class Alternation : Term {
		private readonly Term[] items;
		public Alternation(Term left, Term right) { items = Items(left).Concat(Items(right)).ToArray(); }
		private static IEnumerable<Term> Items(Term term) => (term is Alternation a ? a.items : new[] { term });
		internal override string Name => items[0].Name;
		internal override bool IsNullable => items.Any(i => i.IsNullable);
		internal override bool CanStart(int id) => items.Any(i => i.CanStart(id));

		internal override Term Choose(ParserState state) {
			foreach (Term item in items) {
				Term chosen = item.Choose(state);
				if (chosen != null) return chosen;
			}
			return null;
		}

		internal override void Parse(ParserState state, TermUse use) {
			(Choose(state) ?? items.FirstOrDefault(i => i.IsNullable) ?? items[items.Length - 1]).Parse(state, null);
		}
	}

	/// <summary>An optional or repeated term.</summary>
	internal class Repetition : Term {
		private readonly Term item;
		private readonly bool isRepeated;
		private readonly int[] stopTokenIds;
		public Repetition(Term item, bool isRepeated, int[] stopTokenIds) { this.item = item; this.isRepeated = isRepeated; this.stopTokenIds = stopTokenIds ?? new int[0]; }
		internal override string Name => item.Name;
		internal override bool IsNullable => true;
		internal override bool CanStart(int id) => item.CanStart(id);

		internal override void Parse(ParserState state, TermUse use) {
			while (true) {
				IToken lookAhead = state.LookAheadToken;
				Term chosen = item.Choose(state);
				if (chosen != null) {
					chosen.Parse(state, null);
					if (!isRepeated || (state.LookAheadToken == lookAhead)) return;
					continue;
				}
				if (!isRepeated || (use?.ErrorHandler == null) || (lookAhead.Id == MergableTokenReader.EndTokenId) || stopTokenIds.Contains(lookAhead.Id)) return;
				state.OnMissing(this, use, true);
				// The loop always moves on: a token the handler did not skip is skipped here.
				if (state.LookAheadToken == lookAhead) state.TokenReader.Advance();
			}
		}
	}

	/// <summary>Runs an action.</summary>
	internal class ActionTerm : Term {
		private readonly Action<IParserState> action;
		public ActionTerm(Action<IParserState> action) { this.action = action; }
		internal override bool IsNullable => true;
		internal override bool CanStart(int id) => false;
		internal override void Parse(ParserState state, TermUse use) => action(state);
	}

	/// <summary>Creates the rule's AST node.</summary>
	internal class NodeTerm : Term {
		private readonly Func<IAstNode> create;
		public NodeTerm(Func<IAstNode> create) { this.create = create; }
		internal override bool IsNullable => true;
		internal override bool CanStart(int id) => false;
		internal override void Parse(ParserState state, TermUse use) => state.Builder.CreateNode(create(), state.LookAheadToken);
	}
}

namespace QuaneniaSoftware.Text.Parsing.LLParser.Implementation {

	/// <summary>Parse data of an LL parser.</summary>
	public interface ILLParseData : IParseData {
		IAstNode Ast { get; }
		IEnumerable<IParseError> Errors { get; }
		ITextSnapshot Snapshot { get; }
	}

	/// <summary>Parse data of an LL parser.</summary>
	public class LLParseData : ILLParseData {
		public IAstNode Ast { get; set; }
		public IEnumerable<IParseError> Errors { get; set; } = new List<IParseError>();
		public ITextSnapshot Snapshot { get; set; }
	}

	/// <summary>A token reader over the tokens that a lexer reads from a text buffer.</summary>
	public class MergableTokenReader : ITokenReader {
		/// <summary>The id of the token that the reader gives at the end.</summary>
		public const int EndTokenId = -1;

		private readonly ITextBufferReader reader;
		private readonly IEnumerator<IToken> tokens;
		private readonly List<IToken> lookAheadTokens = new List<IToken>();
		private IToken endToken;
		private bool isAtEnd;

		public MergableTokenReader(ITextBufferReader reader, IMergableLexer rootLexer) {
			this.reader = reader;
			tokens = rootLexer.GetTokens(reader).GetEnumerator();
		}

		public int Offset => Token?.EndOffset ?? 0;

		/// <summary>The last token read.</summary>
		public IToken Token { get; private set; }
		public IToken LookAheadToken => GetLookAheadToken(1);
		public bool IsAtEnd => isAtEnd;

		/// <summary>Reads the next token from the lexer; at the end, an end token.</summary>
		protected virtual IToken GetNextToken() {
			if (tokens.MoveNext()) return tokens.Current;
			isAtEnd = true;
			return null;
		}

		/// <summary>Returns the token <paramref name="count"/> tokens ahead (1 is the next one); past the end, the end token.</summary>
		public IToken GetLookAheadToken(int count) {
			while (lookAheadTokens.Count < count) {
				IToken token = (endToken == null ? GetNextToken() : null);
				if (token == null) {
					token = endToken ?? (endToken = new Token(EndTokenId, "End", 0, new TextRange(reader.Length), new TextPositionRange(reader.OffsetToPosition(reader.Length))));
				}
				lookAheadTokens.Add(token);
			}
			return lookAheadTokens[count - 1];
		}

		/// <summary>Reads the next token and returns it; at the end, returns the end token and stays.</summary>
		public IToken Advance() {
			IToken token = GetLookAheadToken(1);
			if (token != endToken) {
				lookAheadTokens.RemoveAt(0);
				Token = token;
			}
			return token;
		}

		/// <summary>Reads tokens up to, not including, the next one with one of the ids; returns whether one was found before the end.</summary>
		public bool AdvanceTo(params int[] ids) {
			for (IToken token = LookAheadToken; token != endToken; token = LookAheadToken) {
				if (ids.Contains(token.Id)) return true;
				Advance();
			}
			return false;
		}

		public string GetTokenText(IToken token) => reader.GetSubstring(token.StartOffset, token.Length);
		public TextPosition OffsetToPosition(int offset) => reader.OffsetToPosition(offset);
	}

	/// <summary>A base for LL parsers.</summary>
	public abstract class LLParserBase : IParser {
		protected LLParserBase(Grammar grammar) { Grammar = grammar; }

		public Grammar Grammar { get; }

		/// <summary>Runs the grammar's root rule over the request's tokens and returns the parse data.</summary>
		public virtual IParseData Parse(IParseRequest request) {
			var state = new ParserState(request.Snapshot, CreateTokenReader(request));
			InitializeParserState(state, request);
			Grammar.Root.Parse(state, null);
			return CreateParseData(request, state);
		}

		/// <summary>Creates the token reader: by default a <see cref="MergableTokenReader"/> over the language's lexer.</summary>
		protected virtual ITokenReader CreateTokenReader(IParseRequest request) {
			return new MergableTokenReader(request.TextBufferReader, (IMergableLexer)request.Language.GetService<ILexer>());
		}

		protected virtual IParseData CreateParseData(IParseRequest request, IParserState state) {
			var parseData = new LLParseData();
			InitializeParseData(parseData, state);
			return parseData;
		}

		protected virtual void InitializeParserState(IParserState state, IParseRequest request) {}

		protected void InitializeParseData(LLParseData parseData, IParserState state) {
			parseData.Ast = state.AstNodeBuilder.RootNode;
			parseData.Errors = state.ParseErrors.ToList();
			parseData.Snapshot = state.Snapshot;
		}
	}

	/// <summary>A match of a rule.</summary>
	public class AstNodeMatch : IAstNodeMatch {
		public AstNodeMatch(string label, IAstNode node) { Label = label; Node = node; }
		public string Label { get; }
		public IAstNode Node { get; }
	}

	/// <summary>The node of a terminal match: the token's id and range, and its text without surrounding white space.</summary>
	public class TokenNode : AstNodeBase {
		private readonly int id;

		public TokenNode(IToken token, string text) {
			id = token.Id;
			Value = text.Trim();
			StartOffset = token.StartOffset;
			EndOffset = token.EndOffset;
		}

		public override int Id => id;
	}

	/// <summary>
	/// Builds the AST: one frame for each rule being parsed, holding the rule's matches and node. A token read
	/// starts each open rule's node where it has none yet, and ends it.
	/// </summary>
	public class AstNodeBuilder : IAstNodeBuilder {
		private class Frame {
			public readonly List<IAstNodeMatch> Matches = new List<IAstNodeMatch>();
			public IAstNode Node;
			public IToken FirstToken;
			public IToken LastToken;
		}

		private readonly List<Frame> frames = new List<Frame>();

		public IAstNode RootNode { get; private set; }

		/// <summary>The matches of the rule being parsed.</summary>
		public IList<IAstNodeMatch> Matches => frames[frames.Count - 1].Matches;

		internal void Open() => frames.Add(new Frame());
		internal void Close() => frames.RemoveAt(frames.Count - 1);
		internal void AddMatch(string label, IAstNode node) {
			if (frames.Count > 0) Matches.Add(new AstNodeMatch(label, node));
		}

		internal void CreateNode(IAstNode node, IToken lookAhead) {
			Frame frame = frames[frames.Count - 1];
			frame.Node = node;
			node.StartOffset = (frame.FirstToken ?? lookAhead).StartOffset;
			node.EndOffset = (frame.LastToken != null ? frame.LastToken.EndOffset : node.StartOffset);
			if (RootNode == null) RootNode = node;
			Bind(frame, false);
			AddMatch(node.GetType().Name, node);
		}

		internal void OnTokenRead(IToken token) {
			foreach (Frame frame in frames) {
				if (frame.FirstToken == null) {
					frame.FirstToken = token;
					if (frame.Node != null) frame.Node.StartOffset = token.StartOffset;
				}
				frame.LastToken = token;
				if (frame.Node != null) frame.Node.EndOffset = token.EndOffset;
			}
		}

		/// <summary>Completes the node of the rule being parsed from its matches, and returns it.</summary>
		internal IAstNode Assemble() {
			Frame frame = frames[frames.Count - 1];
			if (frame.Node != null) Bind(frame, true);
			return frame.Node;
		}

		/// <summary>Sets the node's properties that match labels name, and adds the nodes of non-terminal matches as children.</summary>
		private static void Bind(Frame frame, bool addChildren) {
			foreach (IAstNodeMatch match in frame.Matches) {
				if ((match.Node == null) || (match.Node == frame.Node)) continue;
				var property = (match.Label != null ? frame.Node.GetType().GetProperty(match.Label) : null);
				if ((property != null) && property.CanWrite && (property.PropertyType == typeof(string))) property.SetValue(frame.Node, match.Node.Value);
				if (!addChildren || (match.Node is TokenNode)) continue;
				if (frame.Node is AstNodeBase node) node.AddChild(match.Node);
				else frame.Node.Children.Add(match.Node);
			}
		}
	}

	/// <summary>The state of one parse.</summary>
	internal class ParserState : IParserState {
		private readonly List<IParseError> parseErrors = new List<IParseError>();

		public ParserState(ITextSnapshot snapshot, ITokenReader tokenReader) {
			Snapshot = snapshot;
			TokenReader = tokenReader;
		}

		public ITextSnapshot Snapshot { get; }
		public ITokenReader TokenReader { get; }
		public AstNodeBuilder Builder { get; } = new AstNodeBuilder();
		public IAstNodeBuilder AstNodeBuilder => Builder;
		public object CustomData { get; set; }
		public IEnumerable<IParseError> ParseErrors => parseErrors;
		public int[] UntargetableParseErrorTokenIds { get; set; }
		public IToken LookAheadToken => TokenReader.LookAheadToken;

		public void ReportError(IParseError error) => parseErrors.Add(error);

		public IToken Consume() {
			IToken token = TokenReader.Advance();
			Builder.OnTokenRead(token);
			return token;
		}

		/// <summary>
		/// Handles a missing term, or an unexpected token in a loop: runs the error handler, then, unless it
		/// returns NoReport, reports at the look-ahead token (at the last token read when the look-ahead's id is
		/// untargetable).
		/// </summary>
		public void OnMissing(Term term, TermUse use, bool isUnexpected) {
			IToken lookAhead = LookAheadToken;
			IParserErrorResult result = (use?.ErrorHandler != null ? use.ErrorHandler(this) : ParserErrorResults.Continue);
			if (result == ParserErrorResults.NoReport) return;
			string description = (isUnexpected ? LLParserSR.GetString(LLParserSRName.ParseErrorUnexpectedToken, TokenReader.GetTokenText(lookAhead))
				: LLParserSR.GetString((term is NonTerminal ? LLParserSRName.ParseErrorExpectedNonTerminal : LLParserSRName.ParseErrorExpectedTerminal), term.Name));
			IToken target = (((UntargetableParseErrorTokenIds?.Contains(lookAhead.Id) ?? false) && (TokenReader.Token != null)) ? TokenReader.Token : lookAhead);
			ReportError(new ParseError(ParseErrorLevel.Error, description, target.PositionRange));
		}
	}
}
