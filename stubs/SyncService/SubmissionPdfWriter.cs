// Part of the sync service replacement (see Program.cs), a stand-in for the vendor's sync web service.
using System.Collections.Generic;
using System.Linq;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace SyncService
{
    /// <summary>
    /// Writes a submission's lines of text as an A4 PDF, the first line as its title.
    /// </summary>
    public static class SubmissionPdfWriter
    {
        private const int LineLength = 95;

        public static byte[] Write(List<string> lines)
        {
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
            PdfDocumentBuilder.AddedFont bold = builder.AddStandard14Font(Standard14Font.HelveticaBold);
            PdfPageBuilder page = null;
            double y = 0;
            bool title = true;

            foreach (string line in lines.SelectMany(Wrap))
            {
                if (page == null || y < 50)
                {
                    page = builder.AddPage(PageSize.A4);
                    y = page.PageSize.Height - 60;
                }
                page.AddText(line, title ? 14 : 10, new PdfPoint(50, y), title ? bold : font);
                y -= title ? 24 : 14;
                title = false;
            }
            return builder.Build();
        }

        /// <summary>
        /// Splits a line to the page width; characters the standard fonts lack become '?'.
        /// </summary>
        private static IEnumerable<string> Wrap(string line)
        {
            string text = new string(line.Select(c => c < 32 || c > 255 ? '?' : c).ToArray());
            if (text.Length == 0)
                yield return " ";
            for (int i = 0; i < text.Length; i += LineLength)
                yield return text.Substring(i, System.Math.Min(LineLength, text.Length - i));
        }
    }
}
