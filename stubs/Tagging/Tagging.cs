// Stand-in for the editor framework (QuaneniaSoftware.Text.Tagging): tags, taggers and classification types.
using System.Collections.Generic;
using QuaneniaSoftware.Text.Lexing;

namespace QuaneniaSoftware.Text.Tagging {

	/// <summary>A kind of text, such as a comment or a name.</summary>
	public interface IClassificationType {
		string Key { get; }
		string Description { get; }
	}

	/// <summary>A tag on a range of text.</summary>
	public interface ITag {}

	/// <summary>A tag for a token, with its classification.</summary>
	public interface ITokenTag : ITag {
		IToken Token { get; }
		IClassificationType ClassificationType { get; }
	}

	/// <summary>A tag and the range it covers.</summary>
	public class TagSnapshotRange<T> where T : ITag {
		public TagSnapshotRange(TextSnapshotRange snapshotRange, T tag) { SnapshotRange = snapshotRange; Tag = tag; }
		public TextSnapshotRange SnapshotRange { get; }
		public T Tag { get; }
	}

	/// <summary>Gives the tags of ranges of a document.</summary>
	public interface ITagger<T> where T : ITag {
		IEnumerable<TagSnapshotRange<T>> GetTags(IEnumerable<TextSnapshotRange> snapshotRanges);
	}

	/// <summary>Gives a document's tagger.</summary>
	public interface ICodeDocumentTaggerProvider {
		ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag;
	}
}

namespace QuaneniaSoftware.Text.Tagging.Implementation {

	/// <summary>A classification type.</summary>
	public class ClassificationType : IClassificationType {
		public ClassificationType(string key, string description) { Key = key; Description = description; }
		public string Key { get; }
		public string Description { get; }
		public override string ToString() => Key;
	}

	/// <summary>A base for tagger providers.</summary>
	public abstract class TaggerProviderBase<T> {
	}

	/// <summary>A tag for a token.</summary>
	public class TokenTag : ITokenTag {
		public TokenTag(IToken token, IClassificationType classificationType) { Token = token; ClassificationType = classificationType; }
		public IToken Token { get; }
		public IClassificationType ClassificationType { get; }
	}

	/// <summary>Tags the tokens of a document's current snapshot that meet the ranges asked for.</summary>
	public class TokenTagger : ITagger<ITokenTag> {
		public TokenTagger(ICodeDocument document) { Document = document ?? throw new System.ArgumentNullException(nameof(document)); }

		public ICodeDocument Document { get; }

		/// <summary>Returns the classification of a token; by default none.</summary>
		protected virtual IClassificationType ClassifyToken(IToken token) => null;

		public IEnumerable<TagSnapshotRange<ITokenTag>> GetTags(IEnumerable<TextSnapshotRange> snapshotRanges) {
			foreach (var range in snapshotRanges) {
				var snapshot = range.Snapshot as TextSnapshot;
				if (snapshot == null) continue;
				foreach (var token in snapshot.Tokens) {
					bool meets = (token.StartOffset < range.EndOffset) && (token.EndOffset > range.StartOffset);
					if (meets || (range.IsZeroLength && (token.StartOffset == range.StartOffset)))
						yield return new TagSnapshotRange<ITokenTag>(new TextSnapshotRange(snapshot, token.TextRange), new TokenTag(token, ClassifyToken(token)));
				}
			}
		}
	}
}
