/*
 * Table-driven check of WordFilter. A null mode allows every word, and ##other allows anything but
 * the trimmed given words. A whitespace-separated list allows its entries, with ##local meaning
 * the empty word and ##targetNamespace meaning the given words.
 */
using QuaneniaSoftware.Internal;
using Xunit;

public class WordFilterTests {

	[Theory]
	[InlineData(null, "urn:t", "urn:t|urn:o|", "")]
	[InlineData("##other", " urn:t ", "urn:o|", "urn:t")]
	[InlineData("urn:a  ##local\t##targetNamespace", "urn:t", "urn:a||urn:t", "urn:o|##local|##targetNamespace")]
	public void ModesAllowAndDenyWords(string mode, string words, string allowed, string denied) {
		var filter = new WordFilter(mode, words);
		foreach (var word in allowed.Split('|'))
			Assert.True(filter.IsAllowed(word), word);
		foreach (var word in denied.Split('|'))
			if (word.Length > 0)
				Assert.False(filter.IsAllowed(word), word);
	}
}
