namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	using QuaneniaSoftware.Text;
    using QuaneniaSoftware.Text.Lexing.Implementation;
    using System;
    using System.Runtime.CompilerServices;
    using System.Reflection;
    using System.ComponentModel;

	/// <summary>
	/// Represents a set of lexical state ids for <c>XmlLexicalStateId</c>.
	/// </summary>
	public class XmlLexicalStateId : LexicalStateIdProviderBase
	{
        
        /// <summary>
        /// Gets the default lexical state id that represents unrecognized text.
        /// </summary>
        public const Int32 Default = 1;

		/// <summary>
		/// Gets the lexical state id that represents a start tag.
		/// </summary>
		public const Int32 StartTag = 2;
		
		/// <summary>
		/// Gets the lexical state id that represents an start tag attribute, within a double quoted value.
		/// </summary>
		public const Int32 StartTagAttributeDoubleQuoteValue = 3;
		
		/// <summary>
		/// Gets the lexical state id that represents an start tag attribute, within a single quoted value.
		/// </summary>
		public const Int32 StartTagAttributeSingleQuoteValue = 4;
		
		/// <summary>
		/// Gets the lexical state id that represents an end tag.
		/// </summary>
		public const Int32 EndTag = 5;
		
		/// <summary>
		/// Gets the lexical state id that represents a comment.
		/// </summary>
		public const Int32 Comment = 6;

		/// <summary>
		/// Gets the lexical state id that represents a processing instruction.
		/// </summary>
		public const Int32 ProcessingInstruction = 7;
		
        
        /// <summary>
        /// Gets the lexical state id that represents a document type declaration.
        /// </summary>
        public const Int32 DocTypeDeclaration = 8;
        
        /// <summary>
        /// Gets the lexical state id that represents an internal subset of a document type declaration.
        /// </summary>
        public const Int32 DocTypeDeclarationInternalSubset = 9;
     

        /// <summary>
        /// Gets the lexical state id that represents a declaration.
        /// </summary>
        public const Int32 Declaration = 10;
     

        /// <summary>
        /// Gets the lexical state id that represents a CData section.
        /// </summary>
        public const Int32 CDataSection = 11;
     

		/// <summary>
		/// Gets the minimum id.
		/// </summary>
		public override Int32 MinId => Default;
		
		/// <summary>
		/// Gets the maximum id.
		/// </summary>
		public override Int32 MaxId => CDataSection;
		
		/// <summary>
		/// When overridden in a derived class, returns a value indicating if the specified id is valid for the <see cref="ILexicalStateIdProvider"/>.
		/// </summary>
		/// <param name="id">The id to validate.</param>
		/// <returns><c>True</c> if the id is valid; otherwise, <c>false</c>.</returns>
		public override Boolean ContainsId(Int32 id)
		{
			// Ids 1 through 11 are all valid; any gap left by removing a constant would still pass
			// this range check.
			return ((id >= this.MinId) && (id <= this.MaxId));
		}
		
		/// <summary>
		/// When overridden in a derived class, gets the description associated with an id.
		/// </summary>
		/// <param name="id">The id for which to retrieve a description.</param>
		/// <returns>A description.</returns>
		public override String GetDescription(Int32 id)
		{
			// Reflection walks every public static field, so any new public static field must be
			// an Int32 or the cast throws.
			foreach (FieldInfo fieldInfo in typeof(XmlLexicalStateId).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				// The first field with a matching value wins; two constants sharing a value would
				// make the later one unreachable here.
				if ((Int32)fieldInfo.GetValue(null) == id)
				{
					Object[] attributes = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
					if ((attributes != null) && (attributes.Length != 0))
					{
						// A DescriptionAttribute overrides the field name; none of the constants
						// above carries one, so the name is returned.
						return ((DescriptionAttribute)attributes[0]).Description;
					}
					return fieldInfo.Name;
				}
			}
			// Null signals an id with no constant, for example 0 or 12.
			return null;
		}

		/// <summary>
		/// When overridden in a derived class, gets the key associated with an id.
		/// </summary>
		/// <param name="id">The id for which to retrieve a key.</param>
		/// <returns>A key.</returns>
		public override String GetKey(Int32 id)
		{
			// Same field scan as GetDescription but always returns the raw field name, ignoring
			// any description.
			var fields = typeof(XmlLexicalStateId).GetFields(BindingFlags.Public | BindingFlags.Static);
			for (var index = 0; index < fields.Length; index++)
			{
				var fieldInfo = fields[index];
				if ((Int32)fieldInfo.GetValue(null) == id)
				{
					return fieldInfo.Name;
				}
			}
			return null;
		}
		
	}
}
