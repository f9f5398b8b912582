using System;
using System.Collections.Generic;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Languages.Xml;

namespace QuaneniaSoftware.Internal
{
	/// <summary>
	/// Represents a context in an XML snapshot at a specific offset.
	/// </summary>
	internal class XmlContextState : IXmlContext
	{
		private IList<IXmlElementContext> elementHierarchy;
		/// <summary>
		/// Gets the hierarchy of elements that contain the context.
		/// </summary>
		public IList<IXmlElementContext> ElementHierarchy
		{
			get
			{
				return elementHierarchy;
			}

			// The hierarchy list is stored as passed in, so whoever supplies it decides its order
			// and whether it is empty.
			internal set
			{
				elementHierarchy = value;
			}
		}

		///<summary>Determines whether the specified <see cref="T:System.Object" /> is equal to the current <see cref="T:System.Object" />.</summary>
		///
		///<returns>true if the specified object is equal to the current object; otherwise, false.</returns>
		///<param name="obj">The object to compare with the current object. </param>
		#pragma warning disable 1591
		public override bool Equals(object obj)
		#pragma warning restore 1591
		{
			// Two states count as equal when their initialization range, schema resolver and type
			// match. The resolver is compared by reference, and the offset is not part of the
			// comparison.
			XmlContextState context = obj as XmlContextState;
			if (context != null)
				return 
					(context.InitializationSnapshotRange == this.InitializationSnapshotRange) && 
					(context.SchemaResolver == this.SchemaResolver) && 
					(context.Type == this.Type);
			return false;
		}

		/// <summary>
		/// Gets the current initialization snapshot range.
		/// </summary>
		#pragma warning disable 1591
		public TextSnapshotRange? InitializationSnapshotRange { get; internal set; }
		#pragma warning restore 1591

		/// <summary>
		/// Returns a hash code based on the initialization snapshot range of the context.
		/// </summary>
		/// <returns>
		/// A 32-bit signed integer hash code.
		/// </returns>
		#pragma warning disable 1591
		public override int GetHashCode()
		#pragma warning restore 1591
		{
			return this.InitializationSnapshotRange.GetHashCode();
		}

		/// <summary>
		/// Gets the dictionary of namespace declarations.
		/// </summary>
		/// <value>A dictionary of namespace declarations or <b>null</b> if no namespaces are defined.</value>
		public IDictionary<string, string> NamespaceDeclarations { get; internal set; }

		/// <summary>
		/// Gets the context's schema resolver.
		/// </summary>
		/// <value>An <see cref="IXmlSchemaResolver" /> instance or <b>null</b> if none is applicable.</value>
		#pragma warning disable 1591
		public IXmlSchemaResolver SchemaResolver { get; private set; }
		#pragma warning restore 1591

		/// <summary>
		/// Gets the snapshot offset of the context.
		/// </summary>
		/// <value>A <see cref="TextSnapshotOffset" /> instance.</value>
		#pragma warning disable 1591
		public TextSnapshotOffset SnapshotOffset { get; private set; }
		#pragma warning restore 1591

		/// <summary>
		/// Gets the attribute in which the caret is targeting.
		/// </summary>
		/// <value>An <see cref="IXmlAttributeContext" /> instance or <b>null</b> if none is applicable.</value>
		#pragma warning disable 1591
		public IXmlAttributeContext TargetAttribute { get; internal set; }
		#pragma warning restore 1591

		/// <summary>
		/// Gets the element in which the caret is targeting.
		/// </summary>
		/// <value>An <see cref="IXmlElementContext" /> instance or <b>null</b> if none is applicable.</value>
		#pragma warning disable 1591
		public IXmlElementContext TargetElement { get; internal set; }
		#pragma warning restore 1591

		/// <summary>
		/// Returns a <see cref="String" /> that represents the current <see cref="XmlContextState" />.
		/// </summary>
		/// <returns>A <see cref="String" /> that represents the current <see cref="XmlContextState" />.</returns>
		#pragma warning disable 1591
		public override string ToString()
		#pragma warning restore 1591
		{
			return StringTable.uQr(298) + Type.ToString() + StringTable.uQr(176);
		}

		/// <summary>
		/// Gets the type of context.
		/// </summary>
		/// <value>An <see cref="XmlContextType" /> instance.</value>
		#pragma warning disable 1591
		public XmlContextType Type { get; internal set; }
		#pragma warning restore 1591

		#region Operations
		
		#region
		#pragma warning disable 1591
		public XmlContextState(TextSnapshotOffset offset, IXmlSchemaResolver schemaResolver)
		{
			// A deleted offset is rejected up front because every later use of the context depends
			// on a live offset. The exception type used here is ArgumentNullException.
			if (offset.IsDeleted)
				throw new ArgumentNullException(StringTable.uQr(266));
			
			this.SnapshotOffset = offset;
			// The schema resolver may be null, which is how "no resolver applies" is represented.
			this.SchemaResolver = schemaResolver;
			// Every state starts as None. Internal code narrows the type, and sets the target
			// element and target attribute, after the state is constructed.
			this.Type = XmlContextType.None;
		}
		#pragma warning restore 1591
		#endregion
		#endregion
	}
}
