using System;
using System.Data;
using System.IO;
using System.Text;

namespace ZalsaVel.CAGCompare
{
    /// <summary>
    /// Builds a simple HTML document and writes it to a file. Text is written as given, so it may
    /// hold markup.
    /// </summary>
    public class HTMLReportWriter
    {
        private readonly StringBuilder styles = new StringBuilder();
        private readonly StringBuilder body = new StringBuilder();

        /// <summary>
        /// The reason the last WriteDocument failed.
        /// </summary>
        public string LastError { get; private set; }

        public void AddStyle(string selector, string declarations)
        {
            styles.AppendLine(selector + " {" + declarations + "}");
        }

        public void AddHeading1(string text)
        {
            body.AppendLine("<h1>" + text + "</h1>");
        }

        public void AddHorisontalLine()
        {
            body.AppendLine("<hr />");
        }

        /// <summary>
        /// Adds a table of all columns but the last, whose value becomes the class of each row.
        /// </summary>
        public void AddTableWithClass(DataTable table)
        {
            int columns = table.Columns.Count - 1;
            body.AppendLine("<table>");
            body.Append("<tr>");
            for (int column = 0; column < columns; column++)
                body.Append("<th>" + table.Columns[column].ColumnName + "</th>");
            body.AppendLine("</tr>");
            foreach (DataRow row in table.Rows)
            {
                body.Append("<tr class=\"" + row[columns] + "\">");
                for (int column = 0; column < columns; column++)
                    body.Append("<td>" + row[column] + "</td>");
                body.AppendLine("</tr>");
            }
            body.AppendLine("</table>");
        }

        public void AddParagraph(string text, string cssClass)
        {
            body.AppendLine("<p class=\"" + cssClass + "\">" + text + "</p>");
        }

        /// <summary>
        /// Writes the document; on failure the reason is kept in LastError and false is returned.
        /// </summary>
        public bool WriteDocument(string path)
        {
            try
            {
                File.WriteAllText(path, string.Format("<!DOCTYPE html>{0}<html>{0}<head>{0}<meta charset=\"utf-8\" />{0}<style>{0}{1}</style>{0}</head>{0}<body>{0}{2}</body>{0}</html>{0}",
                    Environment.NewLine, styles, body), Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
        }
    }
}
