// Stand-in for the editor framework (QuaneniaSoftware.Text): languages, services and the reader interface.
using System;
using System.Collections.Generic;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Utility;

namespace QuaneniaSoftware.Text {

	/// <summary>A language: a set of services found by type.</summary>
	public interface ISyntaxLanguage : IServiceLocator {
		string Key { get; }
	}

	/// <summary>Which way a reader mostly scans.</summary>
	public enum TextScanDirection { Forward, Backward }

	/// <summary>Walks the tokens of a snapshot.</summary>
	public interface ITextSnapshotReader {
		ITextSnapshot Snapshot { get; }
		ISyntaxLanguage Language { get; }
		TextSnapshotReaderOptions Options { get; }
		int Offset { get; set; }
		TextPosition Position { get; }
		ITextSnapshotLine SnapshotLine { get; }
		bool IsAtSnapshotStart { get; }
		bool IsAtSnapshotEnd { get; }
		IToken Token { get; }
		string TokenText { get; }
		bool IsAtTokenStart { get; }
		void GoToCurrentTokenStart();
		IToken ReadToken();
		IToken PeekToken();
		IToken ReadTokenReverse();
		IToken PeekTokenReverse();
		bool GoToPreviousToken();
		bool GoToPreviousToken(int count);
		bool GoToNextToken();
		bool GoToPreviousTokenWithId(params int[] ids);
		bool GoToNextTokenWithId(params int[] ids);
	}

	/// <summary>How much of the text a formatter formats.</summary>
	public enum TextFormatMode { All, SelectionOrDocument, Selection }

	/// <summary>Formats text.</summary>
	public interface ITextFormatter {
		void Format(ITextSnapshot snapshot, ITextPositionRangeCollection selectionPositionRanges, TextFormatMode mode = TextFormatMode.SelectionOrDocument);
	}

	/// <summary>Gives the text that shows a language off.</summary>
	public interface IExampleTextProvider {
		string ExampleText { get; }
	}

	/// <summary>Comments and uncomments lines.</summary>
	public interface ILineCommenter {
		void Comment(ITextSnapshot snapshot, ITextPositionRangeCollection positionRanges, ITextChangeOptions options);
		void Uncomment(ITextSnapshot snapshot, ITextPositionRangeCollection positionRanges, ITextChangeOptions options);
	}
}

namespace QuaneniaSoftware.Text.Utility {

	/// <summary>Finds services by type.</summary>
	public interface IServiceLocator {
		T GetService<T>() where T : class;
	}

	/// <summary>Text helpers.</summary>
	public static class StringHelper {
		/// <summary>Returns white space that spans <paramref name="columns"/> columns, in tabs of <paramref name="tabSize"/> unless spaces are asked for.</summary>
		public static string GetIndentText(bool convertTabsToSpaces, int tabSize, int columns) {
			if (columns <= 0) return string.Empty;
			if (convertTabsToSpaces || (tabSize <= 0)) return new string(' ', columns);
			return new string('\t', columns / tabSize) + new string(' ', columns % tabSize);
		}
	}
}

namespace QuaneniaSoftware.Text.Implementation {

	/// <summary>A language whose services are registered by type.</summary>
	public class SyntaxLanguage : ISyntaxLanguage {
		private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		public SyntaxLanguage(string key) { Key = key; }

		public string Key { get; }

		public void RegisterService<T>(T service) where T : class => services[typeof(T)] = service;

		public T GetService<T>() where T : class => (services.TryGetValue(typeof(T), out object service) ? (T)service : null);
	}
}
