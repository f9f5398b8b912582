// Stand-in for the editor framework (QuaneniaSoftware.Text.Parsing): parse requests, data, errors and AST nodes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QuaneniaSoftware.Text.Parsing {

	/// <summary>The severity of a parse error.</summary>
	public enum ParseErrorLevel { Information, Warning, Error }

	/// <summary>An error found while parsing.</summary>
	public interface IParseError {
		ParseErrorLevel Level { get; }
		string Description { get; }
		TextPositionRange PositionRange { get; }
	}

	/// <summary>What a parser is asked to parse.</summary>
	public interface IParseRequest {
		ISyntaxLanguage Language { get; }
		ITextSnapshot Snapshot { get; }
		ITextBufferReader TextBufferReader { get; }
	}

	/// <summary>What a parse gives.</summary>
	public interface IParseData {}

	/// <summary>Parses a request.</summary>
	public interface IParser {
		IParseData Parse(IParseRequest request);
	}

	/// <summary>A node of an AST.</summary>
	public interface IAstNode {
		int Id { get; }
		string Value { get; set; }
		int? StartOffset { get; set; }
		int? EndOffset { get; set; }
		IAstNode Parent { get; set; }
		bool HasChildren { get; }
		IList<IAstNode> Children { get; }
		IAstNode FindChildNode(int offset);
		IAstNode FindDescendantNode(int offset);
	}
}

namespace QuaneniaSoftware.Text.Parsing.Implementation {
	using QuaneniaSoftware.Text.Implementation;

	/// <summary>An error found while parsing.</summary>
	public class ParseError : IParseError {
		public ParseError(ParseErrorLevel level, string description, TextPositionRange positionRange) {
			Level = level;
			Description = description;
			PositionRange = positionRange;
		}

		public ParseErrorLevel Level { get; }
		public string Description { get; }
		public TextPositionRange PositionRange { get; }
		public override string ToString() => PositionRange + " " + Description;
	}

	/// <summary>A request to parse a snapshot.</summary>
	public class ParseRequest : IParseRequest {
		public ParseRequest(ISyntaxLanguage language, ITextSnapshot snapshot) {
			Language = language;
			Snapshot = snapshot;
			TextBufferReader = new TextBufferReader(snapshot);
		}

		public ISyntaxLanguage Language { get; }
		public ITextSnapshot Snapshot { get; }
		public ITextBufferReader TextBufferReader { get; }
	}

	/// <summary>
	/// A base for AST nodes. Its children are a list of its own, unless a node lists them through
	/// <see cref="GetChildrenEnumerator"/>, whose result is then read anew each time.
	/// </summary>
	public abstract class AstNodeBase : IAstNode {
		private readonly List<IAstNode> childList = new List<IAstNode>();

		public abstract int Id { get; }
		public virtual string Value { get; set; }
		public int? StartOffset { get; set; }
		public int? EndOffset { get; set; }
		public IAstNode Parent { get; set; }

		/// <summary>The node's own child list.</summary>
		protected IList<IAstNode> ChildList => childList;

		/// <summary>Adds a child to the node's own child list.</summary>
		public void AddChild(IAstNode child) {
			if (child != null) child.Parent = this;
			childList.Add(child);
		}

		/// <summary>Lists the children; by default the node's own child list.</summary>
		protected virtual IEnumerator<IAstNode> GetChildrenEnumerator() => childList.GetEnumerator();

		public IList<IAstNode> Children {
			get {
				var method = GetType().GetMethod(nameof(GetChildrenEnumerator), BindingFlags.Instance | BindingFlags.NonPublic);
				if (method.DeclaringType == typeof(AstNodeBase)) return childList;
				var result = new List<IAstNode>();
				using (var enumerator = GetChildrenEnumerator()) {
					while (enumerator.MoveNext()) result.Add(enumerator.Current);
				}
				return result;
			}
		}

		public bool HasChildren => Children.Any(c => c != null);

		/// <summary>Returns the child whose range holds the offset; where several do, the one that starts last.</summary>
		public IAstNode FindChildNode(int offset) {
			return Children.LastOrDefault(c => (c != null) && c.StartOffset.HasValue && c.EndOffset.HasValue && (c.StartOffset.Value <= offset) && (offset < c.EndOffset.Value));
		}

		/// <summary>Returns the deepest descendant whose range holds the offset.</summary>
		public IAstNode FindDescendantNode(int offset) {
			IAstNode result = null;
			for (IAstNode node = FindChildNode(offset); node != null; node = node.FindChildNode(offset)) result = node;
			return result;
		}

		public override string ToString() => GetType().Name + (Value != null ? " " + Value : string.Empty);
	}
}
