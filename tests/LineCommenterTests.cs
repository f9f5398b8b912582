/*
 * Comments and uncomments lines of an XML document through the language's line commenter and
 * compares the resulting text, checking on each call that a change arrives as one snapshot. Cases
 * cover carets, ranges over lines, a range within a line, and comments spanning several lines or
 * left unclosed.
 */
using System.Linq;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using Xunit;

namespace QuaneniaSoftware.Text.Languages.Xml.Tests {

	public class LineCommenterTests {
		private const string Sample = "<a>\n    <b/>\n    <c>x</c>\n\n</a>\n";
		private const string Commented = "<a>\n    <!--<b/>-->\n    <!--<c>x</c>-->\n\n</a>\n";
		private const string MultiLine = "<a>\n    <!--<b/>\n    <c>x</c>\n    -->\n</a>\n";

		/// <summary>
		/// Loads the text into a document of the XML language, comments or uncomments the ranges (each four
		/// numbers: start line, character, end line, character) with the language's line commenter, checks that
		/// a change is made as one text change, and returns the text after it.
		/// </summary>
		private static string Run(string text, bool uncomment, params int[] ranges) {
			var document = new CodeDocument { Language = new XmlSyntaxLanguage() };
			document.SetText(text);
			var commenter = document.Language.GetService<ILineCommenter>();
			// Every four numbers make one range; numbers left over after the last full group are
			// dropped by the integer division.
			var collection = new TextPositionRangeCollection(Enumerable.Range(0, ranges.Length / 4)
				.Select(i => new TextPositionRange(ranges[4 * i], ranges[4 * i + 1], ranges[4 * i + 2], ranges[4 * i + 3])));
			if (uncomment)
				commenter.Uncomment(document.CurrentSnapshot, collection, new TextChangeOptions());
			else
				commenter.Comment(document.CurrentSnapshot, collection, new TextChangeOptions());
			string result = document.CurrentSnapshot.Text;
			// The check expects SetText to leave version 1; a call that changes the text must add
			// exactly one snapshot, and one that changes nothing must add none.
			Assert.Equal((result == text ? 1 : 2), document.CurrentSnapshot.Version);
			return result;
		}

		[Fact]
		public void CommentsAndUncommentsTheCaretLineThroughTheLanguage() {
			string commented = Run(Sample, false, 1, 0, 1, 0);
			// The line is commented after its indentation, leaving the four leading spaces outside
			// the comment.
			Assert.Equal("<a>\n    <!--<b/>-->\n    <c>x</c>\n\n</a>\n", commented);
			Assert.Equal(Sample, Run(commented, true, 1, 0, 1, 0));
		}

		/// <summary>
		/// A range ending at character 0 of a line leaves that line out, a caret on the empty line
		/// changes nothing, and a range of characters 4 to 7 wraps just the tag &lt;c&gt;.
		/// </summary>
		[Theory]
		[InlineData(new[] { 1, 2, 3, 0 }, Commented)]
		[InlineData(new[] { 1, 0, 1, 0, 2, 0, 2, 0 }, Commented)]
		[InlineData(new[] { 3, 0, 3, 0 }, Sample)]
		[InlineData(new[] { 2, 4, 2, 7 }, "<a>\n    <b/>\n    <!--<c>-->x</c>\n\n</a>\n")]
		public void CommentsEachLineOrTheRangeWithinALine(int[] ranges, string expected) {
			Assert.Equal(expected, Run(Sample, false, ranges));
		}

		/// <summary>
		/// A comment over several lines is removed from whichever of its lines a range touches,
		/// leaving the spaces before --&gt; as a blank line, and an unclosed &lt;!-- is removed
		/// alone.
		/// </summary>
		[Theory]
		[InlineData(Commented, new[] { 1, 2, 2, 3 }, Sample)]
		[InlineData(Commented, new[] { 2, 9, 2, 9 }, "<a>\n    <!--<b/>-->\n    <c>x</c>\n\n</a>\n")]
		[InlineData(MultiLine, new[] { 1, 4, 1, 4 }, "<a>\n    <b/>\n    <c>x</c>\n    \n</a>\n")]
		[InlineData(MultiLine, new[] { 1, 6, 1, 8 }, "<a>\n    <b/>\n    <c>x</c>\n    \n</a>\n")]
		[InlineData(MultiLine, new[] { 2, 6, 2, 6 }, "<a>\n    <b/>\n    <c>x</c>\n    \n</a>\n")]
		[InlineData(MultiLine, new[] { 3, 5, 3, 5 }, "<a>\n    <b/>\n    <c>x</c>\n    \n</a>\n")]
		[InlineData(MultiLine, new[] { 0, 0, 4, 0 }, "<a>\n    <b/>\n    <c>x</c>\n    \n</a>\n")]
		[InlineData("<a>\n<!--<b/>\n", new[] { 1, 0, 1, 0 }, "<a>\n<b/>\n")]
		[InlineData(Sample, new[] { 1, 0, 2, 5 }, Sample)]
		[InlineData(Commented, new[] { 3, 0, 3, 0 }, Commented)]
		public void UncommentsTheCommentFoundForEachLine(string text, int[] ranges, string expected) {
			Assert.Equal(expected, Run(text, true, ranges));
		}
	}
}
