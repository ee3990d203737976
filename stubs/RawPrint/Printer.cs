// Stand-in for the RawPrint package (not served by NuGet here): sends a file's bytes
// unchanged to a CUPS queue with lp, where RawPrint hands them to the Windows spooler.
using Stubs;

namespace RawPrint
{
    public interface IPrinter
    {
        void PrintRawFile(string printer, string path, string documentName, bool paused);
    }

    public class Printer : IPrinter
    {
        public void PrintRawFile(string printer, string path, string documentName, bool paused)
        {
            Lp.Run(string.Format("-d \"{0}\" -t \"{1}\" -o raw {2}-- \"{3}\"",
                printer, documentName, paused ? "-H hold " : "", path));
        }
    }
}
