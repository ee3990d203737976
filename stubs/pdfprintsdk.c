/* Stand-in for VeryPDF's pdfprintsdk.dll, a licensed SDK: no key is made for it,
   so it refuses every command line. */
int VeryPDF_PDFPrint(const char *commandLine)
{
    return -1;
}
