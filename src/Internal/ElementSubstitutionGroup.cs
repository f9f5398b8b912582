#define CODE_ANALYSIS

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Schema;

namespace QuaneniaSoftware.Internal {
	/// <summary>
	/// Represents the set of <see cref="XmlSchemaElement" /> instances that may substitute for a head element.
	/// </summary>
	internal class ElementSubstitutionGroup : HashSet<XmlSchemaElement> {

		/// <summary>
		/// Set once in the constructor; members are added later as Init finds elements whose
		/// substitution group names this head.
		/// </summary>
		private XmlQualifiedName substitutionHead;

		/// <summary>
		/// Initializes a new instance of the <see cref="ElementSubstitutionGroup"/> class.
		/// </summary>
		/// <param name="substitutionHead">The <see cref="XmlQualifiedName"/> of the head element.</param>
		public ElementSubstitutionGroup(XmlQualifiedName substitutionHead) {
			// The head is stored by name only, matching the key under which the group is cached,
			// so lookups need no resolved head element.
			this.SubstitutionHead = substitutionHead;
		}

		/// <summary>
		/// Gets the <see cref="XmlQualifiedName" /> of the head element.
		/// </summary>
		/// <value>The <see cref="XmlQualifiedName" /> of the head element.</value>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public XmlQualifiedName SubstitutionHead {
			get { return substitutionHead; }
			private set { substitutionHead = value; }
		}
	}
}
