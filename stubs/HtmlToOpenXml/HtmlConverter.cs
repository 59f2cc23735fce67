/*
 * Stand-in for HtmlToOpenXml (NotesFor.HtmlToOpenXml), which the registry does not serve. Parse
 * turns HTML into run content that holds its text: tags removed, entities decoded, and paragraph
 * and line breaks kept as breaks. Null or empty HTML gives an empty list.
 */
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace NotesFor.HtmlToOpenXml
{
    public class HtmlConverter
    {
        public HtmlConverter(MainDocumentPart mainPart)
        {
        }

        public IList<OpenXmlElement> Parse(string html)
        {
            var elements = new List<OpenXmlElement>();
            if (string.IsNullOrEmpty(html))
            {
                return elements;
            }

            var text = Regex.Replace(html, @"\s+", " ");
            text = Regex.Replace(text, @"\s*(<br\s*/?>|</(p|div|li|h\d)>)\s*", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", string.Empty));
            var lines = text.Trim('\n').Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    elements.Add(new Break());
                }

                elements.Add(new Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
            }

            return elements;
        }
    }
}
