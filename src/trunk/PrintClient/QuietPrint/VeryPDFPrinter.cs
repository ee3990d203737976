/*
 * Silently prints a PDF by filling a command-line template with the key, printer and document
 * path. The finished string goes to a native print routine, and that routine's integer result is
 * returned.
 */
using System;
using System.Runtime.InteropServices;

namespace QuietPrint
{
    public static class VeryPDFPrinter
    {
        static string LicenseKey = @"YOUR-LICENSE-KEY";
        /// <summary>
        /// Quotes around each placeholder keep printer names and paths containing spaces as single
        /// arguments.
        /// </summary>
        static string PrintCommandTemplate = @"pdfprint -silent -$ ""[LicenseKey]"" -printer ""<PrinterName>"" ""<DocFullPath>""";

        [DllImport("pdfprintsdk.dll", EntryPoint = "VeryPDF_PDFPrint")]
        public static extern Int32 VeryPDF_PDFPrint(string CommandLine);

        public static long PrintDoc(string FullDocumentName, string PrinterName)
        {
            var cmdLine = PrintCommandTemplate;
            cmdLine = cmdLine.Replace("[LicenseKey]", LicenseKey);
            cmdLine = cmdLine.Replace("<PrinterName>", PrinterName).Replace("<DocFullPath>", FullDocumentName);

            // The native Int32 result is widened to long unchanged.
            return VeryPDF_PDFPrint(cmdLine);
        }
    }
}
