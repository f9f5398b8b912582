/*
 * Works out, for an offset in an XML document, what kind of position it is (plain content, a start
 * or end tag name, an attribute name or value, or other start-tag content) and which elements
 * enclose it. CreateContext first lets InitializeContext classify the token at the reader. It then
 * rebuilds the tag under the offset by scanning tokens backward, gathers enclosing tags from the
 * parse tree and from a short backward token scan, and links the target tag to its parse-tree
 * element. BuildContext then turns these RawTag lists into element and attribute contexts with
 * optional schema matches. The one reader is shared by all these steps, so each later step starts
 * where the earlier ones left it. Namespace mappings start from the schema resolver's defaults and
 * end up on the context reversed, keyed by namespace.
 */
namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Schema;
    using QuaneniaSoftware;
    using QuaneniaSoftware.Internal;
    using QuaneniaSoftware.Text;
    using QuaneniaSoftware.Text.Languages;
    using QuaneniaSoftware.Text.Lexing;
    using QuaneniaSoftware.Text.Parsing;
    using QuaneniaSoftware.Text.Parsing.LLParser;
    using QuaneniaSoftware.Text.Utility;
    using QuaneniaSoftware.Text.Languages.Xml.Ast;
    using QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation;
    using QuaneniaSoftware.Text.Languages.Xml.Implementation;
    using QuaneniaSoftware.Text.Languages.Xml.Lexing;

    /// <summary>Represents a factory that creates <see cref="IXmlContext"/> instances.</summary>
    public class XmlContextFactory {
        
        /// <summary>Adds the namespace to the namespace map of a tag.</summary>
        /// <param name="tag">The <see cref="RawTag"/> that receives the namespace.</param>
        /// <param name="qualifiedName">A qualified node name.</param>
        /// <param name="value">The namespace value.</param>
        private static void AddNamespace(RawTag tag, string qualifiedName, string value) {
            // Check for xmlns:
            if (qualifiedName.StartsWith("xmlns:", StringComparison.Ordinal))
                tag.GetNamespaces()[qualifiedName.Substring(6)] = value;
            else
                // Must be the default namespace xmlns=
                tag.GetNamespaces()[string.Empty] = value;
        }

        /// <summary>Appends the enclosing XML elements.</summary>
        /// <param name="list">The target list.</param>
        /// <param name="astNode">The <see cref="IAstNode"/> to examine.</param>
        /// <param name="targetSnapshotOffset">The target <see cref="TextSnapshotOffset"/>.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private static void AppendEnclosingXmlElements(List<RawTag> list, IAstNode astNode, TextSnapshotOffset targetSnapshotOffset) {
            // Validate parameters
            if ((astNode == null) || (list.Count > 100))
                return;

            // Check for a container node
            int astNodeID = astNode.Id;
            // Walks down the parse tree toward the target offset, adding one RawTag per enclosing
            // element, outermost first, so the list ends with the innermost element. Only Element,
            // EndTag and ElementList nodes are followed; any other node kind ends the descent. The
            // guard above stops recursion once more than 100 tags are collected.
            if ((astNodeID == XmlAstNodeId.Element) || (astNodeID == XmlAstNodeId.EndTag) || (astNodeID == XmlAstNodeId.ElementList)) {
                // Check if it's an element that it must begin at a previous offset (use this offset to include this element in the list)
                bool isElement = (astNode.Id == XmlAstNodeId.Element);
                // An element is recorded only if it has children and starts strictly before the
                // target offset, so an element beginning exactly at the offset is left out.
                // Elements failing this test are still descended into below.
                if ((isElement && astNode.HasChildren) && (astNode.StartOffset.HasValue && astNode.StartOffset < targetSnapshotOffset.Offset)) {
                    // A node whose Id says Element but is not an Element instance, or has no name,
                    // adds nothing; only the descent below runs for it.
                    var elementNode = astNode as Element;
                    if ((elementNode != null) && (elementNode.Name != null)) {
                        // Get the current element offset
                        int? startOffset = elementNode.StartOffset;
                        if (startOffset.HasValue) {
                            var tag = new RawTag();
                            tag.SetAstNode(astNode);
                            // The start tag range covers only the name: StartOffset is the opening
                            // delimiter, so adding 1 skips it. An element at offset 40 named item
                            // gets the range 41 to 45.
                            tag.SetStartTagRange(new TextSnapshotRange(targetSnapshotOffset.Snapshot, startOffset.Value + 1, startOffset.Value + 1 + elementNode.Name.Length));
                            tag.SetRawName(elementNode.Name.Trim());

                            // Store the attributes
                            if (elementNode.HasAttributes) {
                                // Attributes are stored by name range only; an attribute with no
                                // start offset, no end offset or no name is skipped.
                                foreach (ElementAttribute attribute in elementNode.Attributes) {
                                    if (attribute != null) {
                                        startOffset = attribute.StartOffset;
                                        if (startOffset.HasValue) {
                                            int? endOffset = attribute.EndOffset;
                                            if (endOffset.HasValue && attribute.Name != null) {
                                                string name = attribute.Name.Trim();
                                                var attributeNameParts = new XmlNameParts();
                                                // The range starts at the attribute's own start
                                                // offset and has the trimmed name's length, so a
                                                // name id at offset 47 gives 47 to 49.
                                                attributeNameParts.SetSnapshotRange(new TextSnapshotRange(targetSnapshotOffset.Snapshot, attribute.StartOffset.Value, attribute.StartOffset.Value + name.Length));
                                                tag.GetAttributes().Add(attributeNameParts);

                                                // Check for a namespace
                                                if (name.StartsWith("xmlns", StringComparison.Ordinal)) {
                                                    // Declarations such as xmlns or xmlns:p feed the
                                                    // tag's namespace map; a missing value is stored as
                                                    // an empty string.
                                                    string value = (attribute.TextValue ?? string.Empty).Trim();
                                                    AddNamespace(tag, name, value);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Record an ending tag if one exists
                            if (elementNode.EndTag != null) {
                                // The end tag range is set only when both of its offsets are
                                // known, so an element without a closing tag keeps no end tag
                                // range.
                                startOffset = elementNode.EndTag.StartOffset;
                                if (startOffset.HasValue) {
                                    int? offset = elementNode.EndTag.EndOffset;
                                    if (offset.HasValue)
                                        tag.SetEndTagRange(new TextSnapshotRange(targetSnapshotOffset.Snapshot, elementNode.EndTag.StartOffset.Value, elementNode.EndTag.EndOffset.Value));
                                }
                            }

                            // A tag is added only when the element's start offset is known.
                            list.Add(tag);
                        }
                    }
                }

                // Find children
                IAstNode childNode = astNode.FindChildNode(targetSnapshotOffset.Offset);
                // FindChildNode picks the child that covers the offset. From an Element the
                // descent continues only into its ElementList child, so attributes and other
                // non-list children are not visited; from an ElementList or EndTag any covering
                // child is followed.
                if (childNode != null) {
                    if (!isElement || (childNode.Id == XmlAstNodeId.ElementList)) {
                        AppendEnclosingXmlElements(list, childNode, targetSnapshotOffset);
                    }
                }
            }
        }
        
        /// <summary>Appends enclosing XML nodes.</summary>
        /// <param name="reader">The <see cref="ITextSnapshotReader"/> used to parse.</param>
        /// <param name="parseData">The <see cref="IXmlParseData"/> of the document, if any.</param>
        /// <returns>An <see cref="IList{RawTag}"/> instance.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private static IList<RawTag> AppendEnclosingXmlNodes(ITextSnapshotReader reader, IXmlParseData parseData) {
            // Collects the tags enclosing the reader position in document order, combining
            // parse-tree results with a backward token scan. When a parse tree exists the scan
            // stops after two matching tokens; without one it examines up to 100.
            List<RawTag> retVal = new List<RawTag>();

            // Limit the number of tokens to examine
            int tokenCount = (parseData?.Ast != null ? 2 : 100);
            // Parse-tree offsets belong to the parsed snapshot, which can differ from the
            // reader's. The reader offset is translated to that snapshot before the tree walk, and
            // scanned tags are translated the same way before the merge.
            ITextSnapshot astSnapshot = parseData?.Snapshot ?? reader.Snapshot;

            // When parseData is present but has no tree, AppendEnclosingXmlElements receives null
            // and returns at once, leaving only the token scan.
            if (parseData != null)
                AppendEnclosingXmlElements(retVal, parseData.Ast, new TextSnapshotOffset(reader.Snapshot, reader.Offset).TranslateTo(astSnapshot, TextOffsetTrackingMode.Negative));

            // Iterate while tracking skipped elements
            IToken token;
            // Start tags found by the scan that no later end tag closes. Each is inserted at the
            // front, so the list ends up in document order even though the scan runs backward.
            List<RawTag> skippedParts = new List<RawTag>();
            // Names of end tags met so far in the backward scan; a start tag whose trimmed name
            // equals the top entry is its match and pops it.
            Stack<string> currentQualifiedNameStack = new Stack<string>();
            // With the post-decrement, tokenCount is the greatest number of matching tokens
            // visited. The loop also ends when no earlier EndTagText or StartTagEndDelimiter token
            // exists.
            while ((tokenCount-- > 0) && reader.GoToPreviousTokenWithId(XmlTokenId.EndTagText, XmlTokenId.StartTagEndDelimiter)) {
                token = reader.Token;
                // A null token is skipped; it still used up one of the allowed steps.
                if (token == null)
                    continue;

                switch (reader.Token.Id) {
                    // _> This is the end of a start tag
                    case XmlTokenId.StartTagEndDelimiter:
                        // Need to make sure that we skip over a begin tag that was an empty
                        // tag like <test/>, since it really isn't a mis-matched begin tag.
                        if (token.Length == 2) {
                            // Moving back to the start delimiter makes the next search begin
                            // before the whole self-closing tag, so none of its tokens are
                            // processed.
                            reader.GoToPreviousTokenWithId(XmlTokenId.StartTagStartDelimiter);
                            continue;
                        }

                        // Reads the tag's name and attributes backward. When a name is found the
                        // reader is left on the tag's start delimiter, so the next search starts
                        // before this tag.
                        RawTag parts = FindPreviousTokensToBuildNameParts(reader);
                        if (currentQualifiedNameStack.Count > 0) {
                            // Names are compared as whole trimmed strings, prefixes included, so
                            // a:x is not closed by b:x.
                            if (currentQualifiedNameStack.Peek() == parts.GetStartTagRange().Text.Trim()) {
                                currentQualifiedNameStack.Pop();
                                continue;
                            }
                        }

                        // While any end tag is pending, a start tag that does not match the
                        // innermost one is dropped. Scanning back over <a><b></c> pushes c, then
                        // drops both b and a. Only tags read with an empty stack are treated as
                        // unclosed.
                        if (currentQualifiedNameStack.Count != 0)
                            continue;

                        // The tag is not closed by anything seen after it, so it encloses the
                        // reader position.
                        skippedParts.Insert(0, parts);
                        continue;
                    // _</yyy This is the name of an end tag
                    case XmlTokenId.EndTagText:
                        // Pushed in reverse document order, so the top is the end tag nearest to
                        // the next start tag found.
                        currentQualifiedNameStack.Push(reader.TokenText.Trim());
                        continue;
                }
            }

            // An end tag still on the stack had no matching start tag in the scan window. Tags are
            // only skipped while no end tag is unmatched, so it comes before every skipped tag and
            // closes none of them.

            // Integrate with main list
            if (skippedParts.Count > 0) {
                // The merge point is the earliest scanned tag, translated to the parse-tree
                // snapshot so its offset is comparable with the tree-derived tags.
                TextSnapshotRange skippedNodesRange = skippedParts[0].GetStartTagRange().TranslateTo(astSnapshot, TextRangeTrackingModes.Default);
                int insertPos;
                // Finds the first tree-derived tag that starts at or after that point; tree tags
                // before it enclose everything the scan found and are kept.
                for (insertPos = 0; insertPos < retVal.Count; insertPos++) {
                    if (retVal[insertPos].GetStartTagRange().StartOffset >= skippedNodesRange.StartOffset)
                        break;
                }

                if (insertPos < retVal.Count) {
                    // Pairs tree tags with scanned tags position by position from insertPos,
                    // copying each tree tag's node and end tag range onto its scanned tag. With
                    // tree tags at 10, 50 and 90 and the first scanned tag at 50, insertPos is 1.
                    // skipped[0] takes the data of the tag at 50, and skipped[1], if present, that
                    // of the tag at 90. Pairing stops when either list runs out.
                    for (int j = insertPos; j < retVal.Count; j++) {
                        if (j - insertPos >= skippedParts.Count)
                            break;
                        skippedParts[j - insertPos].SetAstNode(retVal[j].GetAstNode());
                        skippedParts[j - insertPos].SetEndTagRange(retVal[j].GetEndTagRange());
                    }

                    // The tree tags from insertPos on are replaced by the scanned tags. When
                    // insertPos equals Count nothing is removed, and the scanned tags are simply
                    // appended after every tree tag.
                    retVal.RemoveRange(insertPos, retVal.Count - insertPos);
                }

                retVal.AddRange(skippedParts);
            }

            // The result is outermost first, the same order BuildContext expects for its schema
            // walk.
            return retVal;
        }

        /// <summary>Assigns the schema attribute to the attribute context.</summary>
        /// <param name="schemaResolver">The <see cref="IXmlSchemaResolver"/> instance to use to locate schema information.</param>
        /// <param name="context">A <see cref="XmlAttributeContext"/> instance.</param>
        private static void AssignSchemaAttributeToAttributeContext(IXmlSchemaResolver schemaResolver, XmlAttributeContext context) {
            // The do/while(false) block lets each missing prerequisite break out, leaving
            // SchemaAttribute unset. Only the attribute uses of the element's complex schema type
            // are searched, and the first one whose resolved qualified name matches is assigned.
            do {
                if (schemaResolver == null)
                    break;
                if (context.Element == null)
                    break;
                if (context.Element.SchemaElement == null)
                    break;

                XmlSchemaComplexType schemaType = context.Element.SchemaElement.ElementSchemaType as XmlSchemaComplexType;
                // Elements with a simple schema type have no attribute uses, so nothing is
                // assigned for them.
                if (schemaType == null)
                    break;
                if (schemaType.AttributeUses == null)
                    break;
                foreach (XmlSchemaObject schemaObject in schemaType.AttributeUses.Values) {
                    XmlSchemaAttribute schemaAttribute = schemaObject as XmlSchemaAttribute;
                    if (schemaAttribute == null)
                        continue;
                    XmlSchemaAttribute resolvedAttribute = schemaResolver.ResolveSchemaAttribute(schemaAttribute);
                    // The qualified name is compared when the attribute's namespace differs from
                    // its element's, or when the resolved attribute is global (its parent is the
                    // schema itself). Otherwise the plain name is compared.
                    string name = ((context.Element.Namespace != context.Namespace) || (resolvedAttribute.Parent is XmlSchema) ? context.QualifiedName.ToString() : context.Name);
                    if (resolvedAttribute.QualifiedName.ToString() == name) {
                        context.SchemaAttribute = resolvedAttribute;
                        return;
                    }
                }
            }
            while (false);
        }
        
        /// <summary>Builds the element and attribute information of an <see cref="XmlContextState"/>.</summary>
        /// <param name="context">The <see cref="XmlContextState"/> to fill.</param>
        /// <param name="parserInformation">The enclosing <see cref="RawTag"/> list.</param>
        /// <param name="incompleteTagParts">The target <see cref="RawTag"/>, if any.</param>
        /// <param name="attribute">The target attribute <see cref="XmlNameParts"/>, if any.</param>
        /// <param name="namespaceMappings">An <see cref="IDictionary{String,String}"/> of namespace mappings.</param>
        private static void BuildContext(XmlContextState context, IList<RawTag> parserInformation, RawTag incompleteTagParts, XmlNameParts attribute, IDictionary<string, string> namespaceMappings) {
            // Fills the context's element hierarchy, target element and attribute, schema links
            // and namespace declarations from the RawTag data. A null context leaves nothing to
            // fill.
            if (context == null)
                return;

            // This is a private copy of the resolver's default mappings, so the resolver's own
            // dictionary is not handed to the contexts. This one dictionary goes to every element
            // and attribute context built below, and SetNamespaceDeclarations reverses whatever it
            // holds at the end.
            Dictionary<string, string> namespaceDeclarations = new Dictionary<string, string>();
            if (namespaceMappings != null) {
                foreach (KeyValuePair<string, string> kvp in namespaceMappings)
                    namespaceDeclarations[kvp.Key] = kvp.Value;
            }

            // With neither enclosing tags nor a target tag, only namespace declarations are set.
            // Otherwise elementList gets at least one entry, which the schema walk relies on when
            // it reads index 0.
            if ((parserInformation != null && parserInformation.Count > 0) || (incompleteTagParts != null)) {
                List<XmlElementContext> elementList = new List<XmlElementContext>();
                List<XmlAttributeContext> attributesList = null;
                
                // Prepare the element list
                if (parserInformation != null) {
                    // The read-only hierarchy and elementList hold the same context objects, so
                    // schema elements assigned later through elementList are visible through
                    // ElementHierarchy.
                    List<IXmlElementContext> internalElementList = new List<IXmlElementContext>();
                    foreach (RawTag tag in parserInformation) {
                        XmlElementContext elementContext = new XmlElementContext(tag, namespaceDeclarations);
                        internalElementList.Add(elementContext);
                        elementList.Add(elementContext);
                    }
                    
                    context.ElementHierarchy = new ReadOnlyCollection<IXmlElementContext>(internalElementList);
                }
                    
                // Add the target element if available
                if (incompleteTagParts != null) {
                    // The target tag is appended after the enclosing tags, so it is the innermost
                    // entry for the schema walk, but it is not part of ElementHierarchy.
                    XmlElementContext elementContext = new XmlElementContext(incompleteTagParts, namespaceDeclarations);
                    context.TargetElement = elementContext;
                    elementList.Add(elementContext);
                }
                
                // Build the list of attributes
                attributesList = new List<XmlAttributeContext>();
                // Every attribute of every element, the target element included, gets a schema
                // lookup below, not just the target attribute.
                foreach (XmlElementContext elementContext in elementList) {
                    if (elementContext.Attributes.Count > 0) {
                        foreach (XmlAttributeContext attributeContext in elementContext.Attributes.Values)
                            attributesList.Add(attributeContext);
                    }
                }
                
                // Add the target attribute if available
                if (attribute != null) {
                    // With no target tag, this method has not assigned TargetElement before
                    // passing it here.
                    XmlAttributeContext attributeContext = new XmlAttributeContext(attribute, context.TargetElement, namespaceDeclarations);
                    context.TargetAttribute = attributeContext;
                    attributesList.Add(attributeContext);
                }
                
                // Assign schema information if available
                if (context.SchemaResolver != null) {
                    int index = 0;
                    // The walk resolves the outermost element as a global schema element and each
                    // following one as a child of the last element that did resolve. If the
                    // outermost is not found, no element gets one. A failed child does not stop
                    // the walk: for a/b/c where b is unknown, c is looked up as a child of a.
                    elementList[index].SchemaElement = context.SchemaResolver.GetGlobalSchemaElement(elementList[index].QualifiedName);
                    XmlSchemaElement currentSchemaElement = elementList[index].SchemaElement;
                    while ((currentSchemaElement != null) && (++index < elementList.Count)) {
                        elementList[index].SchemaElement = context.SchemaResolver.GetChildSchemaElement(currentSchemaElement, elementList[index].QualifiedName);
                        if (elementList[index].SchemaElement != null)
                            currentSchemaElement = elementList[index].SchemaElement;
                    }

                    // Attributes are matched only after the walk, because the lookup reads each
                    // owning element's SchemaElement.
                    foreach (XmlAttributeContext attributeContext in attributesList)
                        AssignSchemaAttributeToAttributeContext(context.SchemaResolver, attributeContext);
                }
            }

            // Runs on both paths, so the context always gets a namespace dictionary, even when it
            // is empty.
            SetNamespaceDeclarations(context, namespaceDeclarations);
        }
        
        /// <summary>Builds a <see cref="RawTag"/> from the tokens that precede the reader position.</summary>
        /// <param name="reader">The <see cref="ITextSnapshotReader"/> used to parse.</param>
        /// <returns>The <see cref="RawTag"/> that was built.</returns>
        private static RawTag FindPreviousTokensToBuildNameParts(ITextSnapshotReader reader) {
            // These token kinds end each backward step: attribute names are collected, and the
            // element name or the start delimiter ends the loop. Both callers place the reader at
            // or after the end of the tag being read.
            int[] tokenIds = new int[] { XmlTokenId.StartTagAttributeName, XmlTokenId.StartTagName, XmlTokenId.StartTagStartDelimiter };
            var parts = new RawTag();

            // Read attribute tokens until we find the element name or the start of the tag
            while (reader.GoToPreviousTokenWithId(tokenIds)) {
                // Attributes are met last to first, so the attribute list is in reverse document
                // order.
                if (reader.Token.Id != XmlTokenId.StartTagAttributeName)
                    break;

                string name = reader.TokenText.Trim();
                var attributeParts = new XmlNameParts();
                attributeParts.SetSnapshotRange(new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange));
                parts.GetAttributes().Add(attributeParts);

                // Check for a namespace
                if (name.StartsWith("xmlns", StringComparison.Ordinal)) {
                    // The value follows the name, so the reader moves forward to read it. It is
                    // then stepped back token by token until it is no later than the bookmark. The
                    // finally block restores the position even if reading throws, keeping the
                    // backward scan intact.
                    int bookmarkOffset = reader.Offset;
                    string value = null;
                    try {
                        // The forward search also stops at the next attribute name or the tag end,
                        // so a later attribute's value is never read as this one's.
                        reader.GoToNextTokenWithId(XmlTokenId.StartTagAttributeName, XmlTokenId.StartTagAttributeValueText, XmlTokenId.StartTagEndDelimiter);
                        if (reader.Token?.Id == XmlTokenId.StartTagAttributeValueText)
                            value = reader.TokenText.Trim();
                    }
                    finally {
                        // Reset the reader
                        while (reader.Offset > bookmarkOffset)
                            reader.ReadTokenReverse();
                    }

                    // AddNamespace stores xmlns:p under key p, the text after the six-character
                    // xmlns: prefix, and any other name under the empty-string key of the default
                    // namespace. A declaration whose value token was not found is not recorded.
                    if (value != null)
                        AddNamespace(parts, name, value);
                }
            }

            // With a name, the start tag range is the name token and the reader moves on to the
            // start delimiter. Without one, for example right after an opening delimiter, the
            // range is empty at the end of the current token.
            if (reader.Token.Id == XmlTokenId.StartTagName) {
                // yyy This is the name of an element
                parts.SetStartTagRange(new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange));
                reader.GoToPreviousTokenWithId(XmlTokenId.StartTagStartDelimiter);
            }
            else
                parts.SetStartTagRange(new TextSnapshotRange(reader.Snapshot, reader.Token.EndOffset));

            // The reader is left where the scan stopped, and AppendEnclosingXmlNodes continues
            // from that position.
            return parts;
        }

        /// <summary>Assigns the reversed namespace mappings to the context.</summary>
        /// <param name="context">The <see cref="XmlContextState"/> to update.</param>
        /// <param name="namespaceMappings">The namespace mappings keyed by prefix.</param>
        private static void SetNamespaceDeclarations(XmlContextState context, IDictionary<string, string> namespaceMappings) {
            // Reverses the prefix-to-namespace map into a namespace-to-prefix map. When several
            // prefixes map to one namespace, the one enumerated last overwrites the others.
            Dictionary<string, string> namespaceDeclarations = new Dictionary<string, string>();
            foreach (string prefix in namespaceMappings.Keys) {
                string value = namespaceMappings[prefix];
                namespaceDeclarations[value] = prefix;
            }
            context.NamespaceDeclarations = namespaceDeclarations;
        }

        /// <summary>Links the target tag to its element in the parse tree.</summary>
        /// <param name="reader">The <see cref="ITextSnapshotReader"/> used to parse.</param>
        /// <param name="parseData">The <see cref="IXmlParseData"/> of the document, if any.</param>
        /// <param name="parserInformation">The enclosing <see cref="RawTag"/> list.</param>
        /// <param name="targetTag">The target <see cref="RawTag"/>, if any.</param>
        private static void ResolveTargetTagAstNode(ITextSnapshotReader reader, IXmlParseData parseData, IList<RawTag> parserInformation, RawTag targetTag) {
            // Fills in the parse-tree element for a target tag built from tokens, searching only
            // below the innermost enclosing tag's node. Nothing happens if there are no enclosing
            // tags, the innermost has no node, the target already has one, or its start tag range
            // reports IsDeleted.
            if ((parserInformation != null) && (parserInformation.Count > 0)) {
                IAstNode lastAstNode = parserInformation[parserInformation.Count - 1].GetAstNode();
                if ((lastAstNode != null) && (targetTag != null) && (targetTag.GetAstNode() == null)) {
                    if (!targetTag.GetStartTagRange().IsDeleted) {
                        ITextSnapshot snapshot = parseData?.Snapshot ?? reader.Snapshot;
                        TextSnapshotRange startTagRange = targetTag.GetStartTagRange().TranslateTo(snapshot, TextRangeTrackingModes.Default);
                        // The descendant at the name offset is accepted only if it is an Element
                        // starting one character earlier, at the opening delimiter: a name at 41
                        // needs an element at 40. A null or non-Element result makes startOffset
                        // null and fails the test.
                        var elementNode = lastAstNode.FindDescendantNode(startTagRange.StartOffset) as Element;
                        int? startOffset = elementNode?.StartOffset;
                        if (startOffset == startTagRange.StartOffset - 1) {
                            targetTag.SetAstNode(elementNode);

                            // Record an ending tag if one exists
                            if (!targetTag.GetEndTagRange().HasValue && (elementNode.EndTag != null)) {
                                startOffset = elementNode.EndTag.StartOffset;
                                if (startOffset.HasValue) {
                                    int? endOffset = elementNode.EndTag.EndOffset;
                                    if (endOffset.HasValue)
                                        targetTag.SetEndTagRange(new TextSnapshotRange(snapshot, elementNode.EndTag.StartOffset.Value, elementNode.EndTag.EndOffset.Value));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>Initializes the <see cref="XmlContextState"/> based on the reader position.</summary>
        /// <param name="reader">The <see cref="ITextSnapshotReader"/> positioned at the target offset.</param>
        /// <param name="context">The <see cref="XmlContextState"/> to initialize.</param>
        /// <returns>The target attribute <see cref="XmlNameParts"/>, if any.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private static XmlNameParts InitializeContext(ITextSnapshotReader reader, XmlContextState context) {
            // Classifies the position from the token at the reader, setting Type and
            // InitializationSnapshotRange and returning the attribute name parts when the position
            // belongs to an attribute. Several branches move the reader, and CreateContext builds
            // the target tag from wherever it is left. With a null token or an unmatched case,
            // neither property is set here.
            XmlNameParts attribute = null;
            if (reader.Token != null) {
                switch (reader.Token.Id) {
                    case -1:
                    case XmlTokenId.Default:
                    case XmlTokenId.Whitespace:
                    case XmlTokenId.Entity:
                    case XmlTokenId.EndTagStartDelimiter:
                    case XmlTokenId.ProcessingInstructionStartDelimiter:
                    case XmlTokenId.StartTagStartDelimiter:
                    case XmlTokenId.CommentStartDelimiter:
                    case XmlTokenId.CDataSectionStartDelimiter:
                    case XmlTokenId.DocTypeDeclarationStartDelimiter:
                    case XmlTokenId.DeclarationStartDelimiter: {
                        // Delimiters, whitespace, entities and plain text start as Default; at the
                        // start of such a token, the token before it can still turn this into a
                        // tag name context.
                        context.Type = XmlContextType.Default;

                        // Inside an entity reference
                        if (reader.Token.Id == XmlTokenId.Entity && !reader.IsAtTokenStart) {
                            // Inside an entity reference the whole entity token is the range.
                            context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
                        }
                        else {
                            // At a token start the caret sits right after the previous token, so
                            // that token decides whether a name follows it. The range then runs
                            // from that token's end to the caret, and the reader moves back onto
                            // it.
                            if (reader.IsAtTokenStart) {
                                IToken prevToken = reader.PeekTokenReverse();
                                if (prevToken != null) {
                                    // abc<name or abc<qname
                                    if (prevToken.Id == XmlTokenId.ProcessingInstructionStartDelimiter) {
                                        context.Type = XmlContextType.StartTagName;
                                        context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, new TextRange(prevToken.EndOffset, (int)context.SnapshotOffset));
                                        reader.ReadTokenReverse();
                                        // This break leaves the switch, skipping the empty default
                                        // range set below.
                                        break;
                                    }
                                    // abc</name or abc</qname
                                    else if (prevToken.Id == XmlTokenId.EndTagStartDelimiter) {
                                        context.Type = XmlContextType.EndTagName;
                                        context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, new TextRange(prevToken.EndOffset, (int)context.SnapshotOffset));
                                        reader.ReadTokenReverse();
                                        break;
                                    }
                                }
                            }

                            // General default
                            context.InitializationSnapshotRange = new TextSnapshotRange(context.SnapshotOffset);
                        }
                        break;
                    }

                    // </name or </qname
                    case XmlTokenId.EndTagText: {
                        // Inside an end tag name the whole name token is the range.
                        context.Type = XmlContextType.EndTagName;
                        context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
                        break;
                    }

                    // </name>
                    case XmlTokenId.EndTagEndDelimiter: {
                        // The name is used only when the caret is at the start of the closing
                        // delimiter, directly after the name; otherwise this case sets nothing.
                        if (reader.IsAtTokenStart) {
                            reader.ReadTokenReverse();
                            if (reader.Token != null && reader.Token.Id == XmlTokenId.EndTagText) {
                                context.Type = XmlContextType.EndTagName;
                                context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
                            }
                        }
                        break;
                    }

                    // <name or <qname
                    case XmlTokenId.StartTagName: {
                        context.Type = XmlContextType.StartTagName;
                        context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
                        break;
                    }

                    // Attribute name
                    case XmlTokenId.StartTagAttributeName: {
                        context.Type = XmlContextType.StartTagAttributeName;
                        context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
                        attribute = new XmlNameParts();
                        attribute.SetSnapshotRange(new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange));
                        break;
                    }

                    // Attribute name followed by an equal sign
                    case XmlTokenId.StartTagAttributeValueStartDelimiter: {
                        // Only a caret at the start of this delimiter, right after the attribute
                        // name, keeps the attribute context, and the reader then steps back onto
                        // the name.
                        if (!reader.IsAtTokenStart)
                            break;
                        reader.ReadTokenReverse();
                        if (reader.Token != null && reader.Token.Id == XmlTokenId.StartTagAttributeName) {
                            context.Type = XmlContextType.StartTagAttributeName;
                            context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
                            attribute = new XmlNameParts();
                            attribute.SetSnapshotRange(new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange));
                        }
                        break;
                    }

                    // Attribute value
                    case XmlTokenId.StartTagAttributeValueText:
                    case XmlTokenId.StartTagAttributeValueEndDelimiter: {
                        // Set up the initialization to use a subset if a quote
                        if (reader.Token.Id == XmlTokenId.StartTagAttributeValueEndDelimiter) {
                            context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.StartOffset);

                            // Check for a preceding value
                            if (reader.PeekTokenReverse().Id == XmlTokenId.StartTagAttributeValueText)
                                reader.GoToPreviousToken();
                        }
                        if (reader.Token.Id == XmlTokenId.StartTagAttributeValueText) {
                            reader.GoToCurrentTokenStart();
                            // The range is clipped to the end of the line where the value text
                            // starts.
                            context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.StartOffset, Math.Min(reader.Token.EndOffset, reader.SnapshotLine.EndOffset));
                        }

                        // Walks back two tokens, plus one StartTagText token if present, expecting
                        // to reach the attribute name. Reaching it makes this an attribute value
                        // context with that attribute; otherwise the context is StartTagOther.
                        if (reader.GoToPreviousToken()) {
                            if (reader.GoToPreviousToken()) {
                                if (reader.Token.Id == XmlTokenId.StartTagText)
                                    reader.GoToPreviousToken();
                                if (reader.Token.Id == XmlTokenId.StartTagAttributeName) {
                                    attribute = new XmlNameParts();
                                    attribute.SetSnapshotRange(new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange));
                                }
                            }
                        }

                        context.Type = (attribute != null ? XmlContextType.StartTagAttributeValue : XmlContextType.StartTagOther);
                        break;
                    }

                    // Whitespace or the end of a start tag
                    case XmlTokenId.StartTagText:
                    case XmlTokenId.StartTagEndDelimiter: {
                        // Decides whether the caret is where an attribute name goes. At the start
                        // of a StartTagText token this holds only when an attribute name directly
                        // precedes it; inside such a token it always holds. At an end delimiter it
                        // holds when StartTagText or an attribute name precedes.
                        bool hasAttribute = true;

                        // Check whether an attribute name precedes
                        if (reader.Token.Id == XmlTokenId.StartTagText && reader.IsAtTokenStart && reader.PeekTokenReverse().Id != XmlTokenId.StartTagAttributeName)
                            hasAttribute = false;
                        else if (reader.Token.Id == XmlTokenId.StartTagEndDelimiter) {
                            switch (reader.PeekTokenReverse().Id) {
                                case XmlTokenId.StartTagText:
                                case XmlTokenId.StartTagAttributeName:
                                    break;
                                default:
                                    hasAttribute = false;
                                    break;
                            }
                        }
                        
                        // One step back shows what precedes. Right after the opening delimiter,
                        // the range runs from the delimiter's end to the caret. A caret exactly at
                        // the end of the name token, as directly after <root before a space, also
                        // counts as the tag name.
                        reader.GoToPreviousToken();
                        if (reader.Token.Id == XmlTokenId.StartTagStartDelimiter) {
                            context.Type = XmlContextType.StartTagName;
                            context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.EndOffset, context.SnapshotOffset.Offset);
                            break;
                        }
                        if (reader.Token.Id == XmlTokenId.StartTagName) {
                            if (context.SnapshotOffset.Offset == reader.Token.EndOffset) {
                                context.Type = XmlContextType.StartTagName;
                                context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
                                break;
                            }
                        }
                        // Otherwise, an attribute-name position either reuses the preceding
                        // attribute name token as the target attribute or gets an empty range at
                        // the caret.
                        if (hasAttribute) {
                            context.Type = XmlContextType.StartTagAttributeName;
                            if (reader.Token.Id == XmlTokenId.StartTagAttributeName) {
                                context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
                                attribute = new XmlNameParts();
                                attribute.SetSnapshotRange(new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange));
                            }
                            else
                                context.InitializationSnapshotRange = new TextSnapshotRange(context.SnapshotOffset);
                        }
                        else {
                            context.Type = XmlContextType.StartTagOther;
                            context.InitializationSnapshotRange = new TextSnapshotRange(context.SnapshotOffset);
                        }

                        break;
                    }

                    default: {
                        // Other tokens are classified by lexical state. Inside a start tag or a
                        // quoted value, one step back tells a tag name (directly after the opening
                        // delimiter) from an attribute position. A comment token is handled only
                        // at the end of the snapshot.
                        switch (reader.Token.LexicalStateId) {
                            // Comment at the end of the snapshot
                            case XmlLexicalStateId.Comment:
                                if (reader.IsAtSnapshotEnd) {
                                    context.Type = XmlContextType.Default;
                                    context.InitializationSnapshotRange = new TextSnapshotRange(context.SnapshotOffset);
                                }
                                break;

                            // Inside a start tag
                            case XmlLexicalStateId.StartTag:
                            case XmlLexicalStateId.StartTagAttributeDoubleQuoteValue:
                            case XmlLexicalStateId.StartTagAttributeSingleQuoteValue:
                                // Go backwards to attempt to find the tag start
                                reader.GoToPreviousToken();

                                if (reader.Token.Id == XmlTokenId.StartTagStartDelimiter)
                                    context.Type = XmlContextType.StartTagName;
                                else
                                    context.Type = XmlContextType.StartTagAttributeName;

                                context.InitializationSnapshotRange = new TextSnapshotRange(context.SnapshotOffset);
                                break;
                        }
                        break;
                    }
                }
            }

            return attribute;
        }

        /// <summary>Creates an instance of <see cref="IXmlContext"/> based on the specified snapshot offset.</summary>
        /// <param name="snapshotOffset">A <see cref="TextSnapshotOffset"/> with the snapshot offset to retrieve context information for.</param>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public IXmlContext CreateContext(TextSnapshotOffset snapshotOffset) {
            // Returns null when the snapshot has no code document or no reader; otherwise a
            // context is always returned, possibly with no element information.
            ICodeDocument document = snapshotOffset.Snapshot.Document as ICodeDocument;
            if (document == null)
                return null;

            // No tokens
            ITextSnapshotReader reader = snapshotOffset.Snapshot.GetReader(snapshotOffset.Offset);
            if (reader == null)
                return null;

            // The schema resolver is optional; without it no schema elements or attributes are
            // assigned and the namespace mappings start empty.
            IXmlSchemaResolver schemaResolver = null;
            ISyntaxLanguage language = reader.Language;
            if (language != null)
                schemaResolver = language.GetService<IXmlSchemaResolver>();

            // Get the context
            XmlContextState context = new XmlContextState(snapshotOffset, schemaResolver);
            // Must run before the target tag is built, because it both classifies the position and
            // moves the reader that the tag scan starts from.
            XmlNameParts attribute = InitializeContext(reader, context);

            // Build the target tag
            RawTag targetTag = null;
            // Every XmlContextType value from StartTagName through StartTagOther is treated as a
            // start-tag context that needs a target tag.
            if ((context.Type >= XmlContextType.StartTagName) && (context.Type <= XmlContextType.StartTagOther)) {
                if (reader.Token != null) {
                    // No target tag is built when the reader was left on a processing instruction
                    // start delimiter. Otherwise, unless already on an end delimiter, the reader
                    // moves forward to the tag's end delimiter or next value start delimiter, so
                    // the backward scan covers the name and the attributes before that point.
                    if (reader.Token.Id != XmlTokenId.ProcessingInstructionStartDelimiter) {
                        if (reader.Token.Id != XmlTokenId.StartTagEndDelimiter)
                            reader.GoToNextTokenWithId(XmlTokenId.StartTagEndDelimiter, XmlTokenId.StartTagAttributeValueStartDelimiter);
                        targetTag = FindPreviousTokensToBuildNameParts(reader);
                    }
                }
                else
                    targetTag = FindPreviousTokensToBuildNameParts(reader);
            }

            // When the parse data is absent or of another type, the cast yields null and enclosing
            // tags come from the token scan alone.
            IXmlParseData parseData = document.ParseData as IXmlParseData;
            // The scan starts from where the target tag step left the reader, so in a start-tag
            // context the tag under the caret is already behind it and is not counted as
            // enclosing.
            IList<RawTag> parserInformation = AppendEnclosingXmlNodes(reader, parseData);
            // Must follow the enclosing scan, since it searches below the innermost enclosing
            // tag's node.
            ResolveTargetTagAstNode(reader, parseData, parserInformation, targetTag);

            // Build the hierarchy
            BuildContext(context, parserInformation, targetTag, attribute, schemaResolver != null ? schemaResolver.DefaultNamespacePrefixMappings : null);

            // The context is returned even when no tags were found, with only its type, range and
            // namespace declarations filled.
            return context;
        }
    }
}
