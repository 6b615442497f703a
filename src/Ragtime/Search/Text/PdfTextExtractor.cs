using System.Linq;
using System.Text;
using UglyToad.PdfPig;

namespace Ragtime.Search.Text;




/// <summary>
/// Plain text of a PDF document for the full-text index: the words of every page in reading
/// order, separated by spaces, pages by line breaks.
/// </summary>
public class PdfTextExtractor
{
    public string Extract(byte[] bytes)
    {
        if (bytes == null || bytes.Length == 0)
            return "";
        var builder = new StringBuilder();
        using (var document = PdfDocument.Open(bytes))
        {
            foreach (var page in document.GetPages())
                builder.AppendLine(string.Join(" ", page.GetWords().Select(word => word.Text)));
        }
        return builder.ToString().Trim();
    }
}
