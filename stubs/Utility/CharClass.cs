// Stand-in for the editor framework (QuaneniaSoftware.Text.RegularExpressions): a set of characters.
using System;
using System.Collections.Generic;

namespace QuaneniaSoftware.Text.RegularExpressions {

	/// <summary>A set of characters, made of single characters, ranges and other classes.</summary>
	public class CharClass {
		private readonly List<Func<char, bool>> parts = new List<Func<char, bool>>();

		private CharClass(Func<char, bool> predicate) { parts.Add(predicate); }
		public CharClass() {}

		/// <summary>Letters, digits, connector punctuation (such as '_') and marks.</summary>
		public static CharClass Word { get; } = new CharClass(c => char.IsLetterOrDigit(c) || (char.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.ConnectorPunctuation) || (char.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.NonSpacingMark));

		public void Add(char c) => parts.Add(x => x == c);
		public void AddRange(CharClass other) => parts.Add(other.Contains);

		public bool Contains(char c) {
			foreach (var part in parts) {
				if (part(c)) return true;
			}
			return false;
		}
	}
}
