/*
 * Turns a flat Open XML markup string into a packaged document written to a caller-supplied
 * stream. The string is UTF-8 encoded into a memory stream and loaded as an XDocument. That
 * document goes to FlatOpcConverter.FlatToOpc together with the output stream, and the output is
 * then rewound for the caller.
 */
using System;
using System.IO;
using System.Text;

using System.Xml.Linq;

namespace TestPlanWordWriter.Common.Word
{
    /// <summary>
    /// Build a stream containing a complete OpenXML word document
    /// </summary>
    public class OpcStreamBuilder
    {
        private String _sourceOpenXml;

        public OpcStreamBuilder(String sourceOpenXml)
        {
            _sourceOpenXml = sourceOpenXml;
        }

        public void BuildOpenDocumentStream(Stream opcStream)
        {
            using (MemoryStream tempMemStream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(_sourceOpenXml))) 
            {
                
                tempMemStream.Seek(0, SeekOrigin.Begin);
                    
                // XDocument.Load throws XmlException if the source string is not well-formed XML.
                XDocument openXmlDocument = XDocument.Load(tempMemStream);
                FlatOpcConverter.FlatToOpc(openXmlDocument, "", opcStream);
                // The output stream must be seekable, because it is rewound here so the caller can
                // read the package from its start.
                opcStream.Seek(0, SeekOrigin.Begin);
            }
        }
    }
}
