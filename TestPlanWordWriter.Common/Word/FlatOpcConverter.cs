/*
 * Rebuilds a packaged Office document from its flat XML form, in which every part is a direct
 * child of the root element carrying name and content type attributes. FlatToOpc creates a new
 * package over the stream, writes every non-relationship part first and then adds relationships.
 * This order matters because part-level relationships look up their source part with GetPart, so
 * that part must already exist. XML parts are written from the first child of their xmlData
 * element, and other parts are decoded from base64 binaryData text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace TestPlanWordWriter.Common.Word
{
    public class FlatOpcConverter
    {
        /// <summary>
        /// Namespace of the flat package wrapper, used for the name and contentType attributes and
        /// for the xmlData and binaryData child elements.
        /// </summary>
        private static readonly XNamespace packageNs 
            = "http://schemas.microsoft.com/office/2006/xmlPackage";
        /// <summary>
        /// Namespace of the Relationship elements inside relationship parts.
        /// </summary>
        private static readonly XNamespace relationshipsNs 
            = "http://schemas.openxmlformats.org/package/2006/relationships";

        public static void FlatToOpc(XDocument doc, string docxPath, Stream documentStream)
        {
            using (var p = Package.Open(documentStream, FileMode.Create))
            {
                AddContentParts(doc, p);
                AddRelationships(doc, p);

                documentStream.Flush();

            }
        }

        // iterate through Relationship parts
        private static void AddRelationships(XDocument doc, Package package)
        {
            // Relationships in the root .rels part go on the package itself; every other .rels
            // part attaches its relationships to the part it belongs to.
            foreach (var relationship in GetRelationshipParts(doc))
            {
                var name = (string)relationship.Attribute(packageNs + "name");
                // if the relationships are for the package, for some reason you skip the URI portion
                if (name == "/_rels/.rels")
                {
                    foreach (var rel in relationship.Descendants(relationshipsNs + "Relationship"))
                    {
                        // A missing attribute casts to null, so a relationship without TargetMode
                        // is created as internal.
                        var id = (string)rel.Attribute("Id");
                        var type = (string)rel.Attribute("Type");
                        var target = (string)rel.Attribute("Target");
                        var targetMode = (string)rel.Attribute("TargetMode");

                        if (targetMode == "External")
                        {
                            package.CreateRelationship(new Uri(target, UriKind.Absolute), TargetMode.External, type, id);
                        }
                        else
                        {
                            package.CreateRelationship(new Uri(target, UriKind.Relative), TargetMode.Internal, type, id);
                        }
                    }
                }
                else // *.rels inside a WordProcessing Part or other Part
                {
                    // this grabs the 'folder' the relationships *should* be stored
                    var pathOnly = name.Substring(0, name.IndexOf("/_rels"));

                    //this grabs the filename + possible extension of the package the relationships are for
                    var fileNameSection = name.Substring(name.LastIndexOf('/'));
                    // Clean the filename for scenarios like '/word/_rels/document.xml.rels'
                    // this grabs everything including the start of the extension
                    var fileName = fileNameSection.Substring(0, fileNameSection.IndexOf(".rels"));

                    // we should have the actual part we need to append to
                    var part = package.GetPart(new Uri(pathOnly + fileName, UriKind.Relative));


                    // The source part is derived from the .rels name, for example
                    // '/word/_rels/document.xml.rels' gives pathOnly '/word', fileNameSection
                    // '/document.xml.rels' and fileName '/document.xml', so relationships attach
                    // to '/word/document.xml'.
                    foreach (var rel in relationship.Descendants(relationshipsNs + "Relationship"))
                    {
                        var id = (string)rel.Attribute("Id");
                        var type = (string)rel.Attribute("Type");
                        var target = (string)rel.Attribute("Target");
                        var targetMode = (string)rel.Attribute("TargetMode");

                        if (targetMode == "External")
                        {
                            // External targets must parse as absolute URIs and internal ones as
                            // relative URIs, otherwise the Uri constructor throws.
                            part.CreateRelationship(new Uri(target, UriKind.Absolute), TargetMode.External, type, id);
                        }
                        else
                        {
                            part.CreateRelationship(new Uri(target, UriKind.Relative), TargetMode.Internal, type, id);
                        }
                    }
                }
            }
        }

        // iterate through XMLParts
        private static void AddContentParts(XDocument doc, Package package)
        {
            // Only parts whose content type is not the relationships type are written here.
            foreach (var part in GetContentElements(doc))
            {
                var name = (string)part.Attribute(packageNs + "name");
                // A part whose content type ends in xml, such as one ending in 'main+xml', is
                // written as XML, while 'image/png' goes to the base64 branch; a missing
                // contentType would throw at EndsWith.
                var contentType = (string)part.Attribute(packageNs + "contentType");

                // let's just assume if the content type this an xml based entity
                // since we skipped the relationship already
                if (contentType.EndsWith("xml"))
                {
                    var uri = new Uri(name, UriKind.Relative);
                    // Every part, whether XML or binary, is stored with SuperFast compression.
                    var partObj = package.CreatePart(uri, contentType, CompressionOption.SuperFast);

                    // truly this is xml based content
                    using (var stream = partObj.GetStream(FileMode.Create))
                    using (var writer = XmlWriter.Create(stream))
                        part.Element(packageNs + "xmlData").Elements().First().WriteTo(writer);
                }
                else
                {
                    // binary content, such as an image, is stored as base64 text
                    var partObj = package.CreatePart(new Uri(name, UriKind.Relative), contentType, CompressionOption.SuperFast);
                    // The whole decoded part is held in memory as one array before it is written.
                    var data = Convert.FromBase64String((string)part.Element(packageNs + "binaryData"));

                    using (var stream = partObj.GetStream(FileMode.Create))
                        stream.Write(data, 0, data.Length);
                }
            }
        }

        private static IEnumerable<XElement> GetRelationshipParts(XDocument document)
        {
            // Only direct children of the root are treated as part elements.
            return from p in document.Root.Elements()
            where IsRelationshipElement(p)
            select p;
        }

        private static bool IsRelationshipElement(XElement partElement)
        {
            var contentType = (string)partElement.Attribute(packageNs + "contentType");
            // Relationship parts are recognised only by their exact content type, not by their
            // name.
            return contentType == "application/vnd.openxmlformats-package.relationships+xml";
        }

        private static IEnumerable<XElement> GetContentElements(XDocument document)
        {
            return from p in document.Root.Elements()
                   where IsContentElement(p)
                   select p;
        }

        private static bool IsContentElement(XElement partElement)
        {
            var contentType = (string)partElement.Attribute(packageNs + "contentType");
            // This is the exact complement of IsRelationshipElement, so each part element is
            // handled by exactly one of the two passes, and an element without a contentType
            // counts as content.
            return contentType != "application/vnd.openxmlformats-package.relationships+xml";
        }
    }
}
