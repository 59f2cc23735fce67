/*
 * Cleans a style name by keeping only the characters IsValidChar accepts, using a LINQ filter over
 * the name's characters. Null or empty input returns null instead of an empty string.
 */
using System.Linq;

namespace TestPlanWordWriter.Common.Word
{
    public class StyleNameFormatter
    {
        /// <summary>
        /// Gets the cleaned-up version of the name of a Word style. 
        /// 
        /// Because Word Add-In's heritage was VSTO, the names of style can contain 
        /// characters that are not allowed in "Open" Word Paragraph Style Name. This
        /// method gets the compliant version of such styles names.
        /// </summary>
        /// <param name="_planStyleName">The name of the Word Paragraph Style you are using in RTF</param>
        /// <returns>The Word Paragraph Style name cleaned-up from unsupported Chars</returns>
        public static string ConvertVSTONameToOpenName(string _planStyleName)
        {
            if (!string.IsNullOrEmpty(_planStyleName))
            {
                var nameWithValidChars = _planStyleName.ToCharArray().Where(x => IsValidChar(x));
                return new string(nameWithValidChars.ToArray());
            }
            else
            {
                return null;
            }
        }

        private static bool IsValidChar(char x)
        {
            // The range 'A'..'z' also includes the six characters between 'Z' and 'a', namely '[',
            // '\\', ']', '^', '_' and '`', so these are kept. char.IsDigit accepts Unicode decimal
            // digits, not only 0-9. For example, "Heading 1" becomes "Heading1".
            if (x >= 'A' && x <= 'z')
            {
                return true;
            }
            else if ( char.IsDigit(x))
            {
                return true;
            }
            else if ( x == '-')
            {
                return true;
            }
            return false;
        }
    }
}
