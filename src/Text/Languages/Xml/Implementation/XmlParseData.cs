namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
    using QuaneniaSoftware.Text.Implementation;
    using QuaneniaSoftware.Text.Lexing;
    using QuaneniaSoftware.Text.Parsing;
    using QuaneniaSoftware.Text.Parsing.LLParser.Implementation;

    /// <summary>
    /// Represents parse data for the <see cref="XmlParserBase"/> class.
    /// </summary>
    public class XmlParseData : LLParseData, IXmlParseData
    {
        /// <summary>
        /// Defaults to false until the parser sets it.
        /// </summary>
        private bool isWellFormed;

        /// <summary>
        /// Gets or sets whether the text in the buffer is well-formed.
        /// </summary>
        public bool IsWellFormed
        {
            get => this.isWellFormed;
			set => this.isWellFormed = value;
		}

	}
}
