/*
 * Static helpers that build an HTML string for PDF conversion by concatenation. The formatting
 * helpers wrap the given content in a tag. The page, table, row and cell helpers append an opening
 * or closing tag after the content, so a caller threads one growing string through them in
 * document order: StartPageHtml, StartTable, StartNewLineTable, StartNewCellTable, the text, then
 * the matching End calls in reverse. Content is inserted as given, so any markup in it stays
 * markup.
 */
namespace ServicesGeneraux.Model
{
    /// <summary>
    /// Classe qui sert à construire le contenu en html pour la transformation en PDF.
    /// </summary>
    public class HtmlBuilder
    {
        /// <summary>
        /// Méthode statique qui sert à ajouter la baliste bold ``&lt;b&gt;`` au texte.
        /// </summary>
        /// <param name="content">Contenu html à mettre en forme (string).</param>
        public static string AddBaliseBold(string content)
        {
            return "<b>" + content + "</b>";
        }

        public static string AddBaliseParagraph(string content)
        {
            return "<p>" + content + "</p>";
        }

        public static string AddBalisePagination(string content)
        {
            // page-break-after: always makes the renderer start a new page after this block.
            return "<div style=\"page-break-after: always;\">" + content + "</div>";
        }

        public static string AddBaliseCenter(string content)
        {
            return "<div align=\"center\">" + content + "</div>";
        }

        public static string AddBaliseUnderlined(string content)
        {
            return "<u>" + content + "</u>";
        }

        public static string AddBaliseItalic(string content)
        {
            return "<i>" + content + "</i>";
        }

        public static string AddBaliseNewLine(string content)
        {
            return content + "<br/>";
        }
        
        public static string AddBaliseFont(string content, int size, string face = "", string color = "")
        {
            string str = "<font ";

            // A size of 0 leaves the size attribute out, and an empty face or color omits that
            // attribute too, so AddBaliseFont("x", 0) yields "<font > x</font>".
            if (size != 0)
            {
                str = str + "size=\"" + size + "\"";
            }

            if (face != string.Empty)
            {
                str = str + "face=\"" + face + "\" ";
            }
            
            if (color != string.Empty)
            {
                str = str + "color=\"" + color + "\"";
            }

            str = str + "> " + content + "</font>";
            return str;
        }

        public static string StartTable(string content = "")
        {
            return content + "<table>";
        }


        public static string EndTable(string content)
        {
            return content + "</table>";
        }

        public static string StartNewLineTable(string content)
        {
            return content + "<tr>";
        }

        public static string EndNewLineTable(string content)
        {
            return content + "</tr>";
        }

        public static string StartNewCellTable(string content)
        {
            // Each cell gets 15px of right padding so that adjacent columns do not touch.
            return content + "<td style=\"padding-right:15px\">";
        }

        public static string EndNewCellTable(string content)
        {
            return content + "</td>";
        }

        public static string StartPageHtml(string content)
        {
            return content + "<html><body>";
        }


        public static string EndPageHtml(string content)
        {
            return content + "</body></html>";
        }
    }
}
