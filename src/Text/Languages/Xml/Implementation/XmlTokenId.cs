using System.CodeDom.Compiler;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.ComponentModel;
using System.Linq;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Lexing.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {
	[GeneratedCode("LanguageDesigner", "14.2.611.0")]
	public class XmlTokenId : TokenIdProviderBase {
		public const int Default = 12000;
		public const int Entity = 12001;
		public const int Identifier = 12002;
		public const int Whitespace = 12003;
		public const int InvalidEndTagStartDelimiter = 12004;
		public const int InvalidStartTagStartDelimiter = 12005;
		public const int StartTagText = 12006;
		public const int StartTagStartDelimiter = 12007;
		public const int StartTagEndDelimiter = 12008;
		public const int StartTagName = 12009;
		public const int StartTagAttributeName = 12010;
		public const int StartTagNextTagStartDelimiter = 12011;
		public const int StartTagAttributeValueText = 12012;
		public const int StartTagAttributeValueStartDelimiter = 12013;
		public const int StartTagAttributeValueEndDelimiter = 12014;
		public const int EndTagText = 12015;
		public const int EndTagStartDelimiter = 12016;
		public const int EndTagEndDelimiter = 12017;
		public const int CommentText = 12018;
		public const int CommentStartDelimiter = 12019;
		public const int CommentEndDelimiter = 12020;
		public const int ProcessingInstructionText = 12021;
		public const int ProcessingInstructionStartDelimiter = 12022;
		public const int ProcessingInstructionEndDelimiter = 12023;
		public const int DeclarationText = 12024;
		public const int DeclarationStartDelimiter = 12025;
		public const int DeclarationEndDelimiter = 12026;
		public const int CDataSectionText = 12027;
		public const int CDataSectionStartDelimiter = 12028;
		public const int CDataSectionEndDelimiter = 12029;
		public const int DocTypeDeclarationStartDelimiter = 12030;
		public const int DocTypeDeclarationEndDelimiter = 12031;
		public const int DocTypeDeclarationInternalSubsetText = 12032;
		public const int DocTypeDeclarationInternalSubsetStartDelimiter = 12033;
		public const int DocTypeDeclarationInternalSubsetEndDelimiter = 12034;
		
		/// <summary>
		/// Gets the minimum ID.
		/// </summary>
		/// <value>The minimum ID.</value>
		public override int MinId {
			get {
				return Default;
			}
		}
		
		/// <summary>
		/// Gets the maximum ID.
		/// </summary>
		/// <value>The maximum ID.</value>
		public override int MaxId {
			get {
				return DocTypeDeclarationInternalSubsetEndDelimiter;
			}
		}
		
		/// <summary>
		/// Determines whether the ID provider supports the specified ID.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>
		///   <c>true</c> if the specified ID is supported; otherwise, <c>false</c>.
		/// </returns>
		public override bool ContainsId(int id) {
			return (id >= MinId) && (id <= MaxId);
		}
		
		/// <summary>
		/// Gets the public static fields of this type.
		/// </summary>
		/// <returns>The public static fields of this type.</returns>
		private static FieldInfo[] GetPublicStaticFields() {
			return typeof(XmlTokenId).GetFields(BindingFlags.Static | BindingFlags.Public);
		}
		
		/// <summary>
		/// Gets the description of the specified ID if it is known by the provider; otherwise, returns <c>null</c>.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>The description of the specified ID if it is known by the provider; otherwise, <c>null</c>.</returns>
		public override string GetDescription(int id) {
			// Get the fields
			var fields = GetPublicStaticFields();
			
			// Check each field
			for (int i = 0; i < fields.Length; i++) {
				var field = fields[i];
				if (id.Equals(field.GetValue(null))) {
					// Check if there is a description
					var attribute = field.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault();
					return attribute != null ? ((DescriptionAttribute)attribute).Description : field.Name;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Gets the key of the specified ID if it is known by the provider; otherwise, returns <c>null</c>.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>The key of the specified ID if it is known by the provider; otherwise, <c>null</c>.</returns>
		public override string GetKey(int id) {
			// Get the fields
			var fields = GetPublicStaticFields();

			// Check each field
			for (int i = 0; i < fields.Length; i++) {
				var field = fields[i];
				if (id.Equals(field.GetValue(null))) {
					return field.Name;
				}
			}

			return null;
		}
		
		/// <summary>
		/// Returns whether the specified classification type ID is an XML attribute classification type.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>
		/// <c>true</c> if the specified classification type ID is an XML attribute classification type; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsXmlAttributeClassificationType(int id) {
			return (id == StartTagAttributeName);
		}
		
		/// <summary>
		/// Returns whether the specified classification type ID is an XML attribute value classification type.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>
		/// <c>true</c> if the specified classification type ID is an XML attribute value classification type; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsXmlAttributeValueClassificationType(int id) {
			return (id == StartTagAttributeValueText);
		}
		
		/// <summary>
		/// Returns whether the specified classification type ID is an XML CData section classification type.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>
		/// <c>true</c> if the specified classification type ID is an XML CData section classification type; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsXmlCDataSectionClassificationType(int id) {
			return (id == CDataSectionText);
		}
		
		/// <summary>
		/// Returns whether the specified classification type ID is an XML comment classification type.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>
		/// <c>true</c> if the specified classification type ID is an XML comment classification type; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsXmlCommentClassificationType(int id) {
			return (id == CommentText);
		}
		
		/// <summary>
		/// Returns whether the specified classification type ID is an XML declaration classification type.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>
		/// <c>true</c> if the specified classification type ID is an XML declaration classification type; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsXmlDeclarationClassificationType(int id) {
			return (id == DeclarationText);
		}
		
		/// <summary>
		/// Returns whether the specified classification type ID is an XML delimiter classification type.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>
		/// <c>true</c> if the specified classification type ID is an XML delimiter classification type; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsXmlDelimiterClassificationType(int id) {
			return (
				((id >= InvalidEndTagStartDelimiter) && (id <= InvalidStartTagStartDelimiter)) ||
				((id >= StartTagStartDelimiter) && (id <= StartTagEndDelimiter)) ||
				(id == StartTagNextTagStartDelimiter) ||
				((id >= StartTagAttributeValueStartDelimiter) && (id <= StartTagAttributeValueEndDelimiter)) ||
				((id >= EndTagStartDelimiter) && (id <= EndTagEndDelimiter)) ||
				((id >= CommentStartDelimiter) && (id <= CommentEndDelimiter)) ||
				((id >= ProcessingInstructionStartDelimiter) && (id <= ProcessingInstructionEndDelimiter)) ||
				((id >= DeclarationStartDelimiter) && (id <= DeclarationEndDelimiter)) ||
				((id >= CDataSectionStartDelimiter) && (id <= DocTypeDeclarationEndDelimiter)) ||
				((id >= DocTypeDeclarationInternalSubsetStartDelimiter) && (id <= DocTypeDeclarationInternalSubsetEndDelimiter))
			);
		}
		
		/// <summary>
		/// Returns whether the specified classification type ID is an XML entity classification type.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>
		/// <c>true</c> if the specified classification type ID is an XML entity classification type; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsXmlEntityClassificationType(int id) {
			return (id == Entity);
		}
		
		/// <summary>
		/// Returns whether the specified classification type ID is an XML name classification type.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>
		/// <c>true</c> if the specified classification type ID is an XML name classification type; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsXmlNameClassificationType(int id) {
			return ((id == EndTagText) || (id == StartTagName));
		}
		
		/// <summary>
		/// Returns whether the specified classification type ID is an XML processing instruction classification type.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>
		/// <c>true</c> if the specified classification type ID is an XML processing instruction classification type; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsXmlProcessingInstructionClassificationType(int id) {
			return (id == ProcessingInstructionText);
		}
	}
}
