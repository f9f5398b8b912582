namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	using QuaneniaSoftware.Text.Parsing;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Represents a context maintained by the XmlParser.
	/// </summary>
	public class XmlParserContext
	{

		/// <summary>
		/// Holds the currently open elements, innermost on top.
		/// </summary>
		private readonly Stack<IAstNode> elementStack;
		private Boolean isWellFormed;

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlParserContext"/> class.
		/// </summary>
		public XmlParserContext()
		{
			this.elementStack = new Stack<IAstNode>();
			// A new context starts as well-formed; the parser only clears this flag, and
			// XmlParserBase combines it with the error check.
			this.IsWellFormed = true;
		}

		/// <summary>
		/// Gets the element stack for the parser.
		/// </summary>
		public Stack<IAstNode> ElementStack => this.elementStack;

	    /// <summary>
	    /// Gets or sets a value indicating whether the parsed text is well-formed.
	    /// </summary>
	    public Boolean IsWellFormed
	    {
	        get => this.isWellFormed;
	        set => this.isWellFormed = value;
	    }
	    
	}
}
