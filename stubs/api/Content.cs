// Stands in for the insurer's blog feed (blog.example/feed) and its document service
// (documents/viewdocument): the RSS is built from data/blog.json, a document is a one-page PDF
// written from the policy data.
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace PelveTra.Api;

/// <summary>
/// The blog feed and the documents.
/// </summary>
public static class Content
{
    #region RSS

    /// <summary>
    /// RSS 2.0 of the blog posts, newest first, with the elements the blog card reads.
    /// </summary>
    public static string Feed(JObject blog)
    {
        XNamespace dc = "http://purl.org/dc/elements/1.1/";
        var items = blog["Posts"]!.Children<JObject>()
            .OrderByDescending(p => DateTime.Parse((string)p["PubDate"]!, CultureInfo.InvariantCulture))
            .Select(p => new XElement("item",
                new XElement("title", (string?)p["Title"]),
                new XElement("link", (string?)p["Link"]),
                new XElement("description", (string?)p["Description"]),
                new XElement("pubDate", DateTime.Parse((string)p["PubDate"]!, CultureInfo.InvariantCulture).ToUniversalTime().ToString("r", CultureInfo.InvariantCulture)),
                new XElement("enclosure", new XAttribute("url", (string?)p["Image"] ?? string.Empty), new XAttribute("type", "image/jpeg")),
                new XElement(dc + "creator", (string?)p["Creator"]),
                new XElement("author", new XElement("img", new XAttribute("src", (string?)p["AuthorImage"] ?? string.Empty)))));
        var rss = new XElement("rss", new XAttribute("version", "2.0"), new XAttribute(XNamespace.Xmlns + "dc", dc),
            new XElement("channel",
                new XElement("title", (string?)blog["Title"]),
                new XElement("link", (string?)blog["Link"]),
                new XElement("description", (string?)blog["Title"]),
                items));
        return new XDocument(new XDeclaration("1.0", "utf-8", null), rss).ToString();
    }

    #endregion

    #region PDF

    /// <summary>
    /// A one-page PDF (Helvetica, one line per entry) with the document's title and lines.
    /// </summary>
    public static byte[] Pdf(string title, IEnumerable<string> lines)
    {
        var text = new StringBuilder("BT /F1 18 Tf 56 780 Td (").Append(Escape(title)).Append(") Tj /F1 11 Tf 0 -20 TL T*");
        foreach (var line in lines)
        {
            text.Append(" T* (").Append(Escape(line)).Append(") Tj");
        }

        text.Append(" ET");
        var stream = text.ToString();
        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            $"<< /Length {Encoding.ASCII.GetByteCount(stream)} >>\nstream\n{stream}\nendstream"
        };

        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
            pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
        }

        var xref = Encoding.ASCII.GetByteCount(pdf.ToString());
        pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
        foreach (var offset in offsets)
        {
            pdf.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
        }

        pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }

    /// <summary>
    /// PDF string escaping; characters outside ASCII become '?'.
    /// </summary>
    private static string Escape(string text)
    {
        var ascii = new string(text.Select(c => c < 32 || c > 126 ? '?' : c).ToArray());
        return ascii.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
    }

    #endregion
}
