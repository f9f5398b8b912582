using System;
using System.Collections.Generic;

using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Parsing;

namespace QuaneniaSoftware.Internal
{
	/// <summary>
	/// Represents a XML element between a start and an end tag.
	/// </summary>
	internal class RawTag
	{
		private IAstNode astNode;
		private IList<XmlNameParts> attributes;
		private TextSnapshotRange? endTagSnapshotRange;
		private IDictionary<string, string> namespaces;
		private string startTagName;
		private TextSnapshotRange startTagNameSnapshotRange;

		/// <summary>
		/// Initializes a new instance of the <see cref="RawTag"/> class.
		/// </summary>
		public RawTag()
		{
			// The constructor always creates both collections, so callers only see null here if
			// other code clears them.
			this.SetAttributes(new List<XmlNameParts>());
			this.SetNamespaces(new Dictionary<string, string>());
		}

		/// <summary>
		/// Gets the <see cref="IAstNode"/> that represents the element.
		/// </summary>
		/// <returns>The <see cref="IAstNode"/> that represents the element.</returns>
		public IAstNode GetAstNode()
		{
			return this.astNode;
		}

		/// <summary>
		/// Sets the <see cref="IAstNode"/> that represents the element.
		/// </summary>
		/// <param name="value">The <see cref="IAstNode"/> that represents the element.</param>
		public void SetAstNode(IAstNode value)
		{
			this.astNode = value;
		}

		/// <summary>
		/// Gets a collection of <see cref="XmlNameParts"/> objects that represent the element's attributes.
		/// </summary>
		/// <returns>A collection of <see cref="XmlNameParts"/> objects that represent the element's attributes.</returns>
		public IList<XmlNameParts> GetAttributes()
		{
			return this.attributes;
		}

		/// <summary>
		/// Sets a collection of <see cref="XmlNameParts"/> objects that represent the element's attributes.
		/// </summary>
		/// <param name="value">A collection of <see cref="XmlNameParts"/> objects that represent the element's attributes.</param>
		private void SetAttributes(IList<XmlNameParts> value)
		{
			this.attributes = value;
		}

		/// <summary>
		/// Gets the <see cref="TextSnapshotRange"/> for the end tag.
		/// </summary>
		/// <returns>The <see cref="TextSnapshotRange"/> for the end tag.</returns>
		public TextSnapshotRange? GetEndTagRange()
		{
			return this.endTagSnapshotRange;
		}

		/// <summary>
		/// Sets the <see cref="TextSnapshotRange"/> for the end tag.
		/// </summary>
		/// <param name="value">The <see cref="TextSnapshotRange"/> for the end tag.</param>
		public void SetEndTagRange(TextSnapshotRange? value)
		{
			this.endTagSnapshotRange = value;
		}

		/// <summary>
		/// Gets the element's name, without any namespace prefix.
		/// </summary>
		/// <value>The element's name, without any namespace prefix.</value>
		public string Name
		{
			get
			{
				// The stored raw name takes precedence; the start tag range text is used only when
				// no raw name was set. For "x:item" the result is "item"; for "item" it is "item".
				string text = this.GetRawName() ?? this.GetStartTagRange().Text;
				if (String.IsNullOrEmpty(text))
					return null;
				// The split is at the first colon only, so "a:b:c" gives the name "b:c".
				int prefixIndex = text.IndexOf(':');
				if (prefixIndex != -1)
					return text.Substring(prefixIndex + 1).Trim();
				return text.Trim();
			}
		}

		/// <summary>
		/// Gets a dictionary mapping namespace prefixes to namespaces.
		/// </summary>
		/// <returns>A dictionary mapping namespace prefixes to namespaces.</returns>
		public IDictionary<string, string> GetNamespaces()
		{
			return this.namespaces;
		}

		/// <summary>
		/// Sets a dictionary mapping namespace prefixes to namespaces.
		/// </summary>
		/// <param name="value">A dictionary mapping namespace prefixes to namespaces.</param>
		private void SetNamespaces(IDictionary<string, string> value)
		{
			this.namespaces = value;
		}

		/// <summary>
		/// Gets the namespace prefix.
		/// </summary>
		/// <returns>The namespace prefix.</returns>
		public string GetPrefix()
		{
			// Uses the same source text as Name, so the prefix and the name always come from one
			// string. For "x:item" the prefix is "x".
			string text = this.GetRawName() ?? this.GetStartTagRange().Text;
			if (String.IsNullOrEmpty(text))
				return null;
			int prefixIndex = text.IndexOf(':');
			if (prefixIndex != -1)
				return text.Substring(0, prefixIndex).Trim();
			else
				return null;
		}

		/// <summary>
		/// Gets the text of the start tag name.
		/// </summary>
		/// <returns>The text of the start tag name.</returns>
		public string GetRawName()
		{
			return this.startTagName;
		}

		/// <summary>
		/// Sets the text of the start tag name.
		/// </summary>
		/// <param name="value">The text of the start tag name.</param>
		public void SetRawName(string value)
		{
			this.startTagName = value;
		}

		/// <summary>
		/// Gets the <see cref="TextSnapshotRange"/> for the tag name of the start tag.
		/// </summary>
		/// <returns>The <see cref="TextSnapshotRange"/> for the tag name of the start tag.</returns>
		public TextSnapshotRange GetStartTagRange()
		{
			return this.startTagNameSnapshotRange;
		}

		/// <summary>
		/// Sets the <see cref="TextSnapshotRange"/> for the tag name of the start tag.
		/// </summary>
		/// <param name="value">The <see cref="TextSnapshotRange"/> for the tag name of the start tag.</param>
		public void SetStartTagRange(TextSnapshotRange value)
		{
			this.startTagNameSnapshotRange = value;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return "AnalyzerElement: " + this.Name + StringTable.uQr(176);
		}
	}
}
