// Stand-in for the editor framework (QuaneniaSoftware.Text): documents, snapshots and text changes.
using System;
using System.Collections.Generic;
using System.IO;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Utility;

namespace QuaneniaSoftware.Text {

	/// <summary>A line of a snapshot.</summary>
	public interface ITextSnapshotLine {
		int Index { get; }
		int StartOffset { get; }
		int EndOffset { get; }
		int Length { get; }
		int FirstNonWhitespaceCharacterOffset { get; }
		string Text { get; }
	}

	/// <summary>An immutable version of a document's text.</summary>
	public interface ITextSnapshot {
		ITextDocument Document { get; }
		int Version { get; }
		int Length { get; }
		char this[int offset] { get; }
		string Text { get; }
		IReadOnlyList<ITextSnapshotLine> Lines { get; }
		TextSnapshotRange SnapshotRange { get; }
		string GetSubstring(TextRange range);
		int PositionToOffset(TextPosition position);
		TextPosition OffsetToPosition(int offset);
		TextRange PositionRangeToTextRange(TextPositionRange positionRange);
		ITextBufferReader GetMergedBufferReader();
		ITextSnapshotReader GetReader(int offset);
	}

	/// <summary>A document whose text changes through snapshots.</summary>
	public interface ITextDocument {
		ITextSnapshot CurrentSnapshot { get; }
		int TabSize { get; set; }
		bool AutoConvertTabsToSpaces { get; set; }
		PropertyDictionary Properties { get; }
		void SetText(string text);
		ITextChange CreateTextChange(TextChangeTypes type, ITextChangeOptions options);
	}

	/// <summary>A document with a language and parse data.</summary>
	public interface ICodeDocument : ITextDocument {
		ISyntaxLanguage Language { get; set; }
		IParseData ParseData { get; set; }
	}

	/// <summary>The kind of a text change.</summary>
	public enum TextChangeTypes { Custom, Typing, AutoFormat, CommentLines, UncommentLines, Replace }

	/// <summary>What the offsets of a text change's operations refer to.</summary>
	public enum TextChangeOffsetDelta { SequentialOnly, SinceOriginalSnapshot }

	/// <summary>Options of a text change.</summary>
	public interface ITextChangeOptions {
		TextChangeOffsetDelta OffsetDelta { get; set; }
		bool RetainSelection { get; set; }
	}

	/// <summary>A set of text operations applied together.</summary>
	public interface ITextChange {
		ITextSnapshot Snapshot { get; }
		void InsertText(int offset, string text);
		void ReplaceText(TextRange range, string text);
		void DeleteText(TextRange range);
		bool Apply();
	}

	/// <summary>Reads characters of a text.</summary>
	public interface ITextBufferReader {
		int Offset { get; set; }
		int Length { get; }
		bool IsAtEnd { get; }
		TextPosition Position { get; }
		TextPosition PositionDelta { get; }
		char Peek();
		char Read();
		void Push();
		void Pop();
		string GetSubstring(int offset, int length);
		TextPosition OffsetToPosition(int offset);
		TextReader AsTextReader();
	}

	/// <summary>Holds values by key, such as a document's taggers.</summary>
	public class PropertyDictionary : Dictionary<object, object> {
		/// <summary>Returns the value under the key, created by the creator the first time.</summary>
		public T GetOrCreateSingleton<T>(object key, Func<T> creator) {
			if (TryGetValue(key, out object value)) return (T)value;
			T result = creator();
			this[key] = result;
			return result;
		}
	}
}
