/*
 * Kernel function that returns the text of every page of a PDF, read with PdfPig, with a line
 * break after each page. A blank or nonexistent path gives the message "PDF file not found."
 * instead of an exception.
 */
using System.ComponentModel;
using System.IO;
using System.Text;
using Microsoft.SemanticKernel;
using UglyToad.PdfPig;

namespace GalraTia.Services.Plugins
{
    public sealed class PdfReaderPlugin
    {
        [KernelFunction("ReadPdf")]
        [Description("Reads and extracts text from a PDF file.")]
        public string ReadPdf(
            [Description("Full path to the PDF file")] string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                return "PDF file not found.";

            var result = new StringBuilder();

            using var document = PdfDocument.Open(filePath);
            foreach (var page in document.GetPages())
                result.AppendLine(page.Text);

            return result.ToString();
        }
    }
}
