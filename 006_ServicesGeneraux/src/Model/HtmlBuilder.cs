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
            // The content is not HTML-escaped in any of these builders; markup in it passes
            // through as is.
            string str = "<b>" + content + "</b>";
            return str;
        }

        public static string AddBaliseParagraph(string content)
        {
            string str = "<p>" + content + "</p>";
            return str;
        }

        /// <summary>
        /// Used to force a PDF page break after the content.
        /// </summary>
        public static string AddBalisePagination(string content)
        {
            string str = "<div style=\"page-break-after: always;\">" + content + "</div>";
            return str;
        }

        public static string AddBaliseCenter(string content)
        {
            string str = "<div align=\"center\">" + content + "</div>";
            return str;
        }

        public static string AddBaliseUnderlined(string content)
        {
            string str = "<u>" + content + "</u>";
            return str;
        }

        public static string AddBaliseItalic(string content)
        {
            string str = "<i>" + content + "</i>";
            return str;
        }

        /// <summary>
        /// The Start/End methods append to the content they receive, so a document is built by
        /// chaining calls in order, for example StartPageHtml then StartTable then EndTable.
        /// </summary>
        public static string AddBaliseNewLine(string content)
        {
            string str = content + "<br/>";
            return str;
        }
        
        /// <summary>
        /// 0 and string.Empty mean the attribute is left out. A null face or color is not equal to
        /// string.Empty and would add an empty attribute.
        /// </summary>
        public static string AddBaliseFont(string content, int size, string face = "", string color = "")
        {
            string str = "<font ";

            if (size != 0)
            {
                // No space follows the size attribute, so size followed by face gives
                // size="3"face="..."; face adds its own trailing space.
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

            // A space is put before the content inside the tag.
            str = str + "> " + content + "</font>";
            return str;
        }

        public static string StartTable(string content = "")
        {
            string str = content + "<table>";
            return str;
        }


        public static string EndTable(string content)
        {
            string str = content + "</table>";
            return str;
        }

        public static string StartNewLineTable(string content)
        {
            string str = content + "<tr>";
            return str;
        }

        public static string EndNewLineTable(string content)
        {
            string str = content + "</tr>";
            return str;
        }

        public static string StartNewCellTable(string content)
        {
            // Every cell has 15px right padding to keep columns apart.
            string str = content + "<td style=\"padding-right:15px\">";
            return str;
        }

        public static string EndNewCellTable(string content)
        {
            string str = content + "</td>";
            return str;
        }

        public static string StartPageHtml(string content)
        {
            string str = content + "<html><body>";
            return str;
        }


        public static string EndPageHtml(string content)
        {
            string str = content + "</body></html>";
            return str;
        }
    }
}
