// Shared by the stand-ins in stubs/: prints through CUPS's lp, and throws lp's error when it fails.
using System;
using System.Diagnostics;

namespace Stubs
{
    internal static class Lp
    {
        public static void Run(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("lp", "-s " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };

            using (Process p = Process.Start(info))
            {
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new Exception(error.Trim());
            }
        }
    }
}
