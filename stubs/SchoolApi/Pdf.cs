// Stand-in for the school's API server (which can't be had): in place of its PDF renderer, a one-page PDF of text lines.
using System.Text;

namespace SchoolApi;

public static class Pdf
{
    /// <summary>A PDF 1.4 file of one A4 page with one Helvetica line per text line (the lines that fit).</summary>
    public static byte[] Render(IEnumerable<string> lines)
    {
        var text = new StringBuilder("BT /F1 10 Tf 40 800 Td 14 TL\n");
        foreach (var line in lines.Take(55))
            text.Append('(').Append(Escape(line)).Append(") Tj T*\n");
        text.Append("ET");
        string[] objects =
        [
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            $"<< /Length {text.Length} >>\nstream\n{text}\nendstream",
        ];
        // Every character is one Latin-1 byte, so string lengths are byte offsets.
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        int xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }

    static string Escape(string line) => string.Concat(line.Select(c => c switch
    {
        '\\' or '(' or ')' => "\\" + c,
        < ' ' or > 'ÿ' => "?",
        _ => c.ToString(),
    }));
}
