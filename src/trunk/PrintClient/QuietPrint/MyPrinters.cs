/*
 * Binds Windows' SetDefaultPrinter; on false, Marshal.GetLastWin32Error gives the failure code.
 */
using System.Runtime.InteropServices;

namespace QuietPrint
{
    public static class MyPrinters
    {
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetDefaultPrinter(string Name);
    }
}
