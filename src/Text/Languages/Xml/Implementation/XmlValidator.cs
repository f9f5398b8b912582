using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Parsing.Implementation;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security;
using System.Xml;
using System.Xml.Schema;
using QuaneniaSoftware.Text.RegularExpressions;
using QuaneniaSoftware.Text.Utility;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {

	/// <summary>
	/// Defines a default implementation of an <see cref="IXmlValidator"/>.
	/// </summary>
	public class XmlValidator : IXmlValidator {
		private string dtdPath;
		private XmlValidationMode mode;
		private CharClass identifierCharClass;

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlValidator"/> class.
		/// </summary>
		public XmlValidator() {
			mode = XmlValidationMode.Schema;
		}

		/// <summary>
		/// The error spans the identifier characters found at the start position, so a name is
		/// underlined as a whole; if none are found, the span is one character wide.
		/// </summary>
		private IParseError CreateParseError(IParseRequest request, TextPosition start, string message) {

			// An empty position is treated as the document start, so the error still gets a valid
			// location.
			if (start.IsEmpty) start = new TextPosition(0, 0);

			var positionDelta = (request.TextBufferReader != null ? request.TextBufferReader.PositionDelta : TextPosition.Zero);
			// The reader's position delta is taken off so the error lines up with the start of the
			// snapshot. For example, a delta of 3 lines moves line 5 to line 2, and a result below
			// 0 is clamped to 0.
			if (positionDelta.Line > 0)
				start = new TextPosition(Math.Max(0, start.Line - positionDelta.Line), start.Character);
			// The character offset only applies to the first line, because later lines start at
			// column 0 whatever the delta.
			if ((start.Line == 0) && (positionDelta.Character > 0))
				start = new TextPosition(start.Line, Math.Max(0, start.Character - positionDelta.Character));

			TextPosition end = start;
			if (request.Snapshot != null) {
				// Push and Pop around the scan keep the shared reader's position unchanged for the
				// parser.
				request.TextBufferReader.Push();
				try {
					request.TextBufferReader.Offset = request.Snapshot.PositionToOffset(start);
					while (IdentifierCharClass.Contains(request.TextBufferReader.Peek())) {
						request.TextBufferReader.Read();
						end = request.TextBufferReader.Position;
					}
					if (end == start) end = new TextPosition(start.Line, start.Character + 1);
				}
				finally {
					request.TextBufferReader.Pop();
				}
			}

			return new ParseError(ParseErrorLevel.Error, message, new TextPositionRange(start, end));
		}

		/// <summary>
		/// A null result means no extra namespace prefixes apply, which leaves the reader's default
		/// handling in place.
		/// </summary>
		private static System.Xml.XmlParserContext CreateXmlParserContext(ISyntaxLanguage language) {

			var schemaResolver = (language != null ? language.GetService<IXmlSchemaResolver>() : null);
			if ((schemaResolver != null) && (schemaResolver.DefaultNamespacePrefixMappings != null) && (schemaResolver.DefaultNamespacePrefixMappings.Count > 0)) {
				var nameTable = new NameTable();
				var namespaceManager = new XmlNamespaceManager(nameTable);

				foreach (var preferredNamespaceInfo in schemaResolver.DefaultNamespacePrefixMappings)
					namespaceManager.AddNamespace(preferredNamespaceInfo.Key, preferredNamespaceInfo.Value);

				return new System.Xml.XmlParserContext(nameTable, namespaceManager, null, XmlSpace.Default);
			}

			return null;
		}

		private XmlReaderSettings CreateXmlReaderSettings(ISyntaxLanguage language) {
			var readerSettings = new XmlReaderSettings();
			readerSettings.ValidationType = ValidationType.None;

			// Schema modes only validate when a resolver with a schema set exists; otherwise
			// ValidationType stays None and Validate returns no errors.
			switch (mode) {
				case XmlValidationMode.Schema:
				case XmlValidationMode.SchemaWithDtd:
					{
						var schemaResolver = (language != null ? language.GetService<IXmlSchemaResolver>() : null);
						if ((schemaResolver != null) && (schemaResolver.SchemaSet != null)) {
							readerSettings.ValidationType = ValidationType.Schema;
							readerSettings.Schemas = schemaResolver.SchemaSet;
						}
					}
					break;
				case XmlValidationMode.Dtd:
					readerSettings.ValidationType = ValidationType.DTD;
					break;
			}

			// Schema mode ignores DTDs, while the two DTD modes must parse them so their
			// declarations can be read.
			switch (mode) {
				case XmlValidationMode.Schema:
					readerSettings.DtdProcessing = DtdProcessing.Ignore;
					break;
				case XmlValidationMode.Dtd:
				case XmlValidationMode.SchemaWithDtd:
					readerSettings.DtdProcessing = DtdProcessing.Parse;
					// An external DTD is read only through a resolver.
					readerSettings.XmlResolver = new XmlUrlResolver();
					break;
			}

			return readerSettings;
		}

		/// <summary>
		/// Gets the character class of characters that belong to an identifier.
		/// </summary>
		/// <value>The character class of characters that belong to an identifier.</value>
		private CharClass IdentifierCharClass {
			get {
				if (identifierCharClass == null) {
					identifierCharClass = new CharClass();
					identifierCharClass.AddRange(CharClass.Word);
					identifierCharClass.Add('-');
					identifierCharClass.Add('.');
					identifierCharClass.Add(':');
				}

				return identifierCharClass;
			}
		}

		/// <summary>
		/// Validates the specified text.
		/// </summary>
		/// <param name="request">The <see cref="IParseRequest"/> used to initiate the request.</param>
		/// <param name="ast">The <see cref="IAstNode"/> previously parsed from the text.</param>
		/// <returns>An <see cref="IList{T}"/> containing <see cref="IParseError"/> instances representing validation error, if any.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public IEnumerable<IParseError> Validate(IParseRequest request, IAstNode ast) {
			if (request == null) throw new ArgumentNullException("request");

			// A null result here means validation could not run, which is different from an empty
			// list.
			if (request.TextBufferReader == null) return null;
			using (var documentReader = request.TextBufferReader.AsTextReader()) {
				if (documentReader != null) {
					var parseErrors = new List<IParseError>();

					ValidationEventHandler validationHandler = delegate(object sender, ValidationEventArgs e) {
						var exception = e.Exception;
						if (exception == null) return;
						if (!IsValidationExceptionAllowed(e)) return;
						// XmlSchemaException line and position numbers are 1-based, while
						// TextPosition is 0-based.
						parseErrors.Add(CreateParseError(request, new TextPosition(exception.LineNumber - 1, exception.LinePosition - 1), exception.Message));
					};

					var readerSettings = CreateXmlReaderSettings(request.Language);
					if ((readerSettings != null) && (readerSettings.ValidationType != ValidationType.None)) {

						readerSettings.ValidationEventHandler += validationHandler;

						var parserContext = CreateXmlParserContext(request.Language);

						string originalCurrentDirectory = null;
						// Relative DTD references are resolved against the current directory, so
						// it is changed for the duration of the read and then restored. This
						// affects the whole process.
						if (((mode == XmlValidationMode.Dtd) || (mode == XmlValidationMode.SchemaWithDtd)) && !String.IsNullOrEmpty(dtdPath)) {
							try {
								if (Directory.Exists(dtdPath)) {
									originalCurrentDirectory = Directory.GetCurrentDirectory();
									Directory.SetCurrentDirectory(dtdPath);
								}
							}
							catch (ArgumentException) {} catch (DirectoryNotFoundException) {} catch (FileNotFoundException) {} catch (IOException) {}
							catch (NotSupportedException) {} catch (SecurityException) {} catch (UnauthorizedAccessException) {}
						}

						try {
							var reader = CreateXmlReader(documentReader, readerSettings, parserContext);
							if (reader != null)
								while (reader.Read()) ;
						}
							catch (XmlException exception) {
								var message = exception.Message;
								if (message != null) {
									// Messages containing " in local type " are dropped entirely.
									// For the rest, the trailing " Line ..." part is cut off
									// because the error location is already carried by its range.
									if (message.IndexOf(" in local type ", StringComparison.Ordinal) == -1) {
										message = message.Replace('\r', ' ');
										message = message.Replace('\n', ' ');
										int partialMessageIndex = message.LastIndexOf(" Line ", StringComparison.Ordinal);
										if (partialMessageIndex != -1) message = message.Substring(0, partialMessageIndex + 1);
									}
									else
										message = null;
								}
								if (!String.IsNullOrEmpty(message)) {
									parseErrors.Add(CreateParseError(request, new TextPosition(exception.LineNumber - 1, exception.LinePosition - 1), message));
								}
							}
						catch {} finally {
							// The handler is removed because the settings object may be reused,
							// and the handler holds on to this request's error list.
							readerSettings.ValidationEventHandler -= validationHandler;
						}

						// The original directory is restored only if it was changed above.
						if (!String.IsNullOrEmpty(originalCurrentDirectory)) {
							try {
								Directory.SetCurrentDirectory(originalCurrentDirectory);
							}
							catch (ArgumentException) {} catch (DirectoryNotFoundException) {} catch (FileNotFoundException) {} catch (IOException) {}
							catch (NotSupportedException) {} catch (SecurityException) {}
						}
					}

					return parseErrors;
				}
			}

			return null;
		}

		/// <summary> 
		/// Creates an instance of an XmlReader using the specified TextReader, XmlReaderSettings, and XmlParserContext. 
		/// </summary> 
		/// <param name="reader">The <see cref="TextReader"/> to create the reader.</param>
		/// <param name="settings">The <see cref="XmlReaderSettings"/> to create the reader.</param>
		/// <param name="context">The <see cref="System.Xml.XmlParserContext"/> to create the reader.</param>
		/// <returns>The <see cref="XmlReader"/> object.</returns>
		protected virtual XmlReader CreateXmlReader(TextReader reader, XmlReaderSettings settings, System.Xml.XmlParserContext context) {
			return XmlReader.Create(reader, settings, context);
		}
		
		/// <summary>
		/// Gets or sets a directory containing DTD files.
		/// </summary>
		/// <value>
		/// A directory containing DTD files.
		/// </value>
		public string DtdPath {
			get {
				return dtdPath;
			}
			set {
				dtdPath = value;
			}
		}

		/// <summary>
		/// Occurs when a validation event is found that allows determine if it should be skipped or processed.
		/// </summary>
		/// <param name="e">The <see cref="ValidationEventArgs"/> that provides data for the event.</param>
		/// <returns><c>true</c> if the validation event should be processed or <c>false</c> if it should be ignored.</returns>
		protected virtual bool IsValidationExceptionAllowed(ValidationEventArgs e) {
			return true;
		}
		
		public XmlValidationMode Mode {
			get {
				return mode;
			}
			set {
				mode = value;
			}
		}
	}
}
