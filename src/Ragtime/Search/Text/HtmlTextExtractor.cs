using HtmlAgilityPack;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Ragtime.Search.Text;




/// <summary>
/// Plain text of an HTML document for the full-text index: the text of every element outside
/// script, style and comments, entities decoded, whitespace collapsed to single spaces. The
/// encoding comes from a byte order mark or the meta charset, else UTF-8.
/// </summary>
public class HtmlTextExtractor
{
    public string Extract(byte[] bytes)
    {
        if (bytes == null || bytes.Length == 0)
            return "";
        var doc = new HtmlDocument { OptionReadEncoding = true, OptionDefaultStreamEncoding = Encoding.UTF8 };
        using (var stream = new MemoryStream(bytes))
            doc.Load(stream, true);
        var builder = new StringBuilder();
        foreach (var node in doc.DocumentNode.Descendants().OfType<HtmlTextNode>())
        {
            var parent = node.ParentNode?.Name;
            if (parent == "script" || parent == "style" || parent == "noscript")
                continue;
            builder.Append(HtmlEntity.DeEntitize(node.Text)).Append(' ');
        }
        return Regex.Replace(builder.ToString(), @"\s+", " ").Trim();
    }
}
