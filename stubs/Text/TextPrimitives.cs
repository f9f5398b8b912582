// Stand-in for the editor framework (QuaneniaSoftware.Text): offsets, positions and ranges.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QuaneniaSoftware.Text {

	/// <summary>A range of offsets, end exclusive.</summary>
	public struct TextRange : IEquatable<TextRange> {
		public TextRange(int offset) : this(offset, offset) {}
		public TextRange(int startOffset, int endOffset) { StartOffset = startOffset; EndOffset = endOffset; }
		public int StartOffset { get; }
		public int EndOffset { get; }
		public int Length => EndOffset - StartOffset;
		public bool IsZeroLength => StartOffset == EndOffset;
		public bool Equals(TextRange other) => StartOffset == other.StartOffset && EndOffset == other.EndOffset;
		public override bool Equals(object obj) => obj is TextRange r && Equals(r);
		public override int GetHashCode() => (StartOffset * 397) ^ EndOffset;
		public override string ToString() => StartOffset + "-" + EndOffset;
	}

	/// <summary>A zero-based line and character.</summary>
	public struct TextPosition : IEquatable<TextPosition>, IComparable<TextPosition> {
		public TextPosition(int line, int character) { Line = line; Character = character; isSet = true; }
		private readonly bool isSet;
		public int Line { get; }
		public int Character { get; }
		public bool IsEmpty => !isSet;
		public static TextPosition Empty => default(TextPosition);
		public static TextPosition Zero => new TextPosition(0, 0);
		public int CompareTo(TextPosition other) => Line != other.Line ? Line.CompareTo(other.Line) : Character.CompareTo(other.Character);
		public bool Equals(TextPosition other) => Line == other.Line && Character == other.Character && isSet == other.isSet;
		public override bool Equals(object obj) => obj is TextPosition p && Equals(p);
		public override int GetHashCode() => (Line * 397) ^ Character;
		public static bool operator ==(TextPosition a, TextPosition b) => a.Equals(b);
		public static bool operator !=(TextPosition a, TextPosition b) => !a.Equals(b);
		public override string ToString() => "(" + Line + "," + Character + ")";
	}

	/// <summary>A range of positions.</summary>
	public struct TextPositionRange {
		public TextPositionRange(TextPosition position) : this(position, position) {}
		public TextPositionRange(TextPosition startPosition, TextPosition endPosition) { StartPosition = startPosition; EndPosition = endPosition; }
		public TextPositionRange(int startLine, int startCharacter, int endLine, int endCharacter)
			: this(new TextPosition(startLine, startCharacter), new TextPosition(endLine, endCharacter)) {}
		public TextPosition StartPosition { get; }
		public TextPosition EndPosition { get; }
		public bool IsZeroLength => StartPosition == EndPosition;
		public TextPosition FirstPosition => StartPosition.CompareTo(EndPosition) <= 0 ? StartPosition : EndPosition;
		public TextPosition LastPosition => StartPosition.CompareTo(EndPosition) <= 0 ? EndPosition : StartPosition;

		/// <summary>Creates a collection that holds one range.</summary>
		public static ITextPositionRangeCollection CreateCollection(TextPositionRange range, bool isReadOnly) {
			return new TextPositionRangeCollection(new[] { range });
		}

		public override string ToString() => StartPosition + "-" + EndPosition;
	}

	/// <summary>A list of position ranges.</summary>
	public interface ITextPositionRangeCollection : IReadOnlyList<TextPositionRange> {}

	/// <summary>A list of position ranges.</summary>
	public class TextPositionRangeCollection : ITextPositionRangeCollection {
		private readonly List<TextPositionRange> ranges;
		public TextPositionRangeCollection(IEnumerable<TextPositionRange> ranges) { this.ranges = ranges.ToList(); }
		public TextPositionRange this[int index] => ranges[index];
		public int Count => ranges.Count;
		public IEnumerator<TextPositionRange> GetEnumerator() => ranges.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>How an offset moves when text is inserted at it.</summary>
	public enum TextOffsetTrackingMode { Negative, Positive }

	/// <summary>How a range moves when text is inserted at its ends.</summary>
	[Flags]
	public enum TextRangeTrackingModes { Default = 0, ExpandFirstEdge = 1, ExpandLastEdge = 2, DeleteWhenZeroLength = 4 }

	/// <summary>An offset in a snapshot.</summary>
	public struct TextSnapshotOffset : IEquatable<TextSnapshotOffset> {
		public TextSnapshotOffset(ITextSnapshot snapshot, int offset) { Snapshot = snapshot; Offset = offset; }
		public ITextSnapshot Snapshot { get; }
		public int Offset { get; }
		public bool IsDeleted => Snapshot == null;
		public TextSnapshotOffset TranslateTo(ITextSnapshot snapshot, TextOffsetTrackingMode mode) {
			return new TextSnapshotOffset(snapshot, TextSnapshot.Translate(Snapshot, snapshot, Offset, mode == TextOffsetTrackingMode.Positive));
		}
		public static explicit operator int(TextSnapshotOffset offset) => offset.Offset;
		public bool Equals(TextSnapshotOffset other) => Snapshot == other.Snapshot && Offset == other.Offset;
		public override bool Equals(object obj) => obj is TextSnapshotOffset o && Equals(o);
		public override int GetHashCode() => Offset;
		public override string ToString() => Offset.ToString();
	}

	/// <summary>A range in a snapshot.</summary>
	public struct TextSnapshotRange : IEquatable<TextSnapshotRange> {
		public TextSnapshotRange(ITextSnapshot snapshot, int offset) : this(snapshot, offset, offset) {}
		public TextSnapshotRange(ITextSnapshot snapshot, int startOffset, int endOffset) { Snapshot = snapshot; StartOffset = startOffset; EndOffset = endOffset; }
		public TextSnapshotRange(ITextSnapshot snapshot, TextRange range) : this(snapshot, range.StartOffset, range.EndOffset) {}
		public TextSnapshotRange(TextSnapshotOffset offset) : this(offset.Snapshot, offset.Offset) {}
		public ITextSnapshot Snapshot { get; }
		public int StartOffset { get; }
		public int EndOffset { get; }
		public int Length => EndOffset - StartOffset;
		public bool IsDeleted => Snapshot == null;
		public bool IsZeroLength => StartOffset == EndOffset;
		public TextRange TextRange => new TextRange(StartOffset, EndOffset);
		public string Text => Snapshot?.GetSubstring(TextRange);
		public TextSnapshotRange TranslateTo(ITextSnapshot snapshot, TextRangeTrackingModes modes) {
			int start = TextSnapshot.Translate(Snapshot, snapshot, StartOffset, (modes & TextRangeTrackingModes.ExpandFirstEdge) == 0);
			int end = TextSnapshot.Translate(Snapshot, snapshot, EndOffset, (modes & TextRangeTrackingModes.ExpandLastEdge) != 0);
			return new TextSnapshotRange(snapshot, start, Math.Max(start, end));
		}
		public bool Equals(TextSnapshotRange other) => Snapshot == other.Snapshot && StartOffset == other.StartOffset && EndOffset == other.EndOffset;
		public override bool Equals(object obj) => obj is TextSnapshotRange r && Equals(r);
		public override int GetHashCode() => (StartOffset * 397) ^ EndOffset;
		public static bool operator ==(TextSnapshotRange a, TextSnapshotRange b) => a.Equals(b);
		public static bool operator !=(TextSnapshotRange a, TextSnapshotRange b) => !a.Equals(b);
		public override string ToString() => StartOffset + "-" + EndOffset;
	}
}
