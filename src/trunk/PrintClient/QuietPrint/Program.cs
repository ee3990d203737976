using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;
using RawPrint;
using Microsoft.Win32;
using System.Threading;
using System.Diagnostics.Eventing.Reader;


namespace QuietPrint
{
    class Program
    {
        static void Main(string[] args)
        {
            // Commands are matched case-insensitively, and "print" needs both a file and a printer
            // argument. On a bad command line the process exits here, so the code below can index
            // args[0] and args[1] without further checks.
            if (args.Length < 1 || 
               (!args[0].ToLower().Equals("list") && 
               !args[0].ToLower().Equals("print") && 
               !args[0].ToLower().Equals("version")) || 
               (args[0].ToLower().Equals("print") && args.Length < 3))
            {
                CreateErrorMessage("Empty parameter: QuetePrint print <file> <printer> or QuetePrint list or QuetePrint version");
            }

            if (args[0].ToLower().Equals("list"))
            {
                try
                {
                    PrinterSettings.StringCollection printers = PrinterSettings.InstalledPrinters;

                    dynamic data = new JObject();
                    dynamic arrayPrinters = new JArray();

                    // Each installed printer name is added as a plain string, so the reply looks
                    // like {"data":["name1","name2"],"success":true}.
                    foreach (string printer in printers)
                    {
                        arrayPrinters.Add(printer);
                    }
                    data.data = arrayPrinters;
                    data.success = true;
                    Console.Error.WriteLine(JsonConvert.SerializeObject(data));

                    Environment.Exit(0);
                }
                catch (Exception e)
                {
                    CreateErrorMessage(e.Message);
                }
            }

            else if (args[0].ToLower().Equals("version"))
            {
                try
                {
                    dynamic data = new JObject();
                    // The version is a fixed string and is sent in the same JSON shape as the
                    // other replies.
                    data.data = "1.3";
                    data.success = true;
                    Console.Error.WriteLine(JsonConvert.SerializeObject(data));
                    Environment.Exit(0);
                }
                catch (Exception e)
                {
                    CreateErrorMessage(e.Message);
                }

            }
            else
            {
                string file = args[1];

                string printer = null;

                if (args.Length > 2)
                {
                    printer = args[2];
                }

                try
                {
                    // Extension matching is case-insensitive, so "LABEL.ZPL" takes the raw path. A
                    // file with no extension gets an empty string here and goes to PrintOthers.
                    string extension = Path.GetExtension(file).ToLower();

                    if (extension.Equals(".zpl"))
                    {
                        PrintRaw(file, printer);
                    }
                    else if (extension.Equals(".pdf"))
                    {
                        PrintPDF(file, printer);
                    }
                    else if (extension.Equals(".xls") || extension.Equals(".xlsx"))
                    {
                        PrintExcel(file, printer);
                    }
                    else
                    {
                        PrintOthers(file, printer); 
                    }

                    // Reached only after the chosen print routine returns. Routines that fail call
                    // CreateErrorMessage, which exits before this success reply is written.
                    dynamic data = new JObject();
                    data.data = "";
                    data.success = true;
                    Console.Error.WriteLine(JsonConvert.SerializeObject(data));

                    Environment.Exit(0);
                }
                catch (Exception e)
                {
                    CreateErrorMessage(e.Message);
                }
            }
        }

        /// <summary>
        /// Sends the file's bytes to the printer through the RawPrint library without any
        /// rendering, so the file must already be in the printer's own language. The file name is
        /// used as the spool document name.
        /// </summary>
        private static void PrintRaw(string file, string printer)
        {
            PrinterSettings printers = new PrinterSettings();
            // Si el nombre de la impresora es nulo se asigna la impresora por defecto
            if (string.IsNullOrEmpty(printer))
            {
                // A new PrinterSettings starts out pointing at the system default printer, so its
                // PrinterName gives the default printer's name.
                printer = printers.PrinterName;
            }
            string documentName = Path.GetFileName(file);

            IPrinter PrinterInstance = new Printer();
            PrinterInstance.PrintRawFile(printer, file, documentName, false);
        }

        /// <summary>
        /// Runs Acrobat or Acrobat Reader hidden with the /t switch, which prints the file to the
        /// named printer. The executable path comes from GetAcrobatPath.
        /// </summary>
        private static void PrintPDFWithAcrobat(string file, string printer)
        {
            string filepath = GetAcrobatPath();

            // Command line arguments to be passed
            string progArguments = string.Format("/t \"{0}\" \"{1}\"", file, printer);
            string progAllArguments = string.Format("{0} {1} {2}", "/s", "/h", progArguments);

            ProcessStartInfo info = new ProcessStartInfo()
            {
                FileName = filepath,
                Arguments = progAllArguments,
                CreateNoWindow = true,
                ErrorDialog = false,
                UseShellExecute = false,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            Process p = Process.Start(info);
            // Acrobat does not exit on its own after printing, so the code waits until it is idle,
            // then gives the job three seconds. After that it asks the window to close and kills
            // the process if that request is refused.
            p.WaitForInputIdle();
            Thread.Sleep(3000);
            if (false == p.CloseMainWindow())
                p.Kill();
        }

        /// <summary>
        /// Reads the default value of each Windows App Paths key, which holds the full path of the
        /// registered executable. Both keys are checked, so when both exist the Reader path, read
        /// last, overwrites the Acrobat path. If neither key exists the result is an empty string.
        /// </summary>
        private static string GetAcrobatPath()
        {
            // from registry get for Acrobat & Acrobat Reader.
            string strFilePath = "";
            string[] asKeys = new string[] {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Acrobat.exe",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\AcroRD32.exe"
            };

            foreach (string strKey in asKeys)
            {
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(strKey))
                {
                    if (rk != null)
                    {
                        strFilePath = (string)rk.GetValue(null);
                    }
                }
            }

            return strFilePath;
        }

        private static void PrintPDFWithSumatraPDF(string file, string printer)
        {
            // The SumatraPDF folder is resolved against the current working directory, not the
            // folder holding this program.
            string programName = System.IO.Directory.GetCurrentDirectory() + @"\SumatraPDF\SumatraPDF.exe";
            string arguments = string.Format("-print-to \"{0}\" \"{1}\"", printer, file);

            Process p = Process.Start(programName, arguments);
            p.WaitForExit();
        }

        /// <summary>
        /// Picks the PDF printing tool from PRINT_METHOD, compared case-insensitively. If the
        /// variable is unset, VeryPDF is used. Any value that does not match, including an empty
        /// string, falls through to SumatraPDF, so "Acrobat" selects Acrobat while "foo" selects
        /// SumatraPDF.
        /// </summary>
        private static void PrintPDF(string file, string printer)
        {
            PrinterSettings printers = new PrinterSettings();

            // Si el nombre de la impresora es nulo se asigna la impresora por defecto
            if (string.IsNullOrEmpty(printer))
            {
                printer = printers.PrinterName;
            }

            string method = System.Environment.GetEnvironmentVariable("PRINT_METHOD");

            if (method == null)
            {
                method = "verypdf";
            }

            if (method.ToLower().Equals("sumatrapdf"))
            {
                PrintPDFWithSumatraPDF(file, printer);
            }
            else if (method.ToLower().Equals("acrobat"))
            {
                PrintPDFWithAcrobat(file, printer);
            }
            else if (method.ToLower().Equals("raw"))
            {
                PrintRaw(file, printer);
            }
            else if (method.ToLower().Equals("verypdf"))
            {
                PrintWithVeryPDF(file, printer);
            }
            else
            {
                PrintPDFWithSumatraPDF(file, printer);
            }
        }

        private static void PrintWithVeryPDF (string file, string printer) 
        {
            // A return value other than zero is treated as failure and turned into an error reply
            // that ends the process.
            long sErr = VeryPDFPrinter.PrintDoc(file, printer);
            if (sErr != 0)
            {
                CreateErrorMessage("VeryPDF打印出现错误， 请联系管理员检查套件是否正确安装。");
            }
        }
        /// <summary>
        /// Opens the workbook in a new Excel instance and prints only its first worksheet; Excel's
        /// Worksheets collection is indexed from 1.
        /// </summary>
        private static void PrintExcel(string file, string printer)
        {
            Excel.Application excelApp;
            Excel.Workbook wb;

            PrinterSettings printers = new PrinterSettings();


            // Si el nombre de la impresora es nulo se asigna la impresora por defecto
            if (string.IsNullOrEmpty(printer))
            {
                printer = printers.PrinterName;
            }
            excelApp = new Excel.Application();

            wb = excelApp.Workbooks.Open(file);
            Excel.Worksheet worksheet = (Excel.Worksheet)wb.Worksheets[1];

            try
            {

                string printOrientation = System.Environment.GetEnvironmentVariable("PRINT_ORIENTATION");

                // Only the value "landscape", in any letter case, gives landscape orientation. An
                // unset variable or any other value gives portrait.
                if (printOrientation != null && printOrientation.ToLower().Equals("landscape"))
                {
                    worksheet.PageSetup.Orientation = Excel.XlPageOrientation.xlLandscape;
                }
                else
                {
                    worksheet.PageSetup.Orientation = Excel.XlPageOrientation.xlPortrait;
                }
                

                // Setting both fit counts to 1 scales the whole used range onto a single page. The
                // zero margins and centering then place that page in the middle of the sheet.
                worksheet.PageSetup.FitToPagesTall = 1;
                worksheet.PageSetup.FitToPagesWide = 1;

                worksheet.PageSetup.TopMargin = 0;
                worksheet.PageSetup.HeaderMargin = 0;
                worksheet.PageSetup.RightMargin = 0;
                worksheet.PageSetup.LeftMargin = 0;
                worksheet.PageSetup.BottomMargin = 0;
                worksheet.PageSetup.FooterMargin = 0;
                worksheet.PageSetup.CenterVertically = true;
                worksheet.PageSetup.CenterHorizontally = true;

                // The fifth PrintOut argument is the active printer, so the printer name is passed
                // there. The earlier arguments are left at Excel's defaults.
                worksheet.PrintOut(Type.Missing, Type.Missing, Type.Missing, Type.Missing, printer);
            }
            catch (Exception ex)
            {
                CreateErrorMessage(ex.Message);
            }
            finally
            {
                // The collection runs first so that leftover runtime wrappers are finalized before
                // the COM objects are released. They are released in order from worksheet to
                // workbook to application, and the workbook is closed without saving, so the Excel
                // process can end.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(worksheet);

                wb.Close(false);
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(wb);
                excelApp.Quit();
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(excelApp);
            }
        }

        /// <summary>
        /// The shell "print" verb prints through the application registered for the file type, and
        /// it uses the system default printer. The code saves the current default, passes the
        /// target printer to SetDefaultPrinter, starts the job, and passes the saved name back
        /// afterwards.
        /// </summary>
        private static void PrintOthers(string file, string printer)
        {
            PrinterSettings printers = new PrinterSettings();
            // Si el nombre de la impresora es nulo se asigna la impresora por defecto
            if (string.IsNullOrEmpty(printer))
            {
                printer = printers.PrinterName;
            }

            Process p = new Process();
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.FileName = file;
            p.StartInfo.Verb = "print";

            string defaultPrinter = printers.PrinterName;
            MyPrinters.SetDefaultPrinter(printer);
            p.Start();
            // The wait is limited to 10 seconds because the registered application may keep
            // running after it sends the job. After that the previous default is handed back
            // whether or not printing has finished.
            p.WaitForExit(10000);
            MyPrinters.SetDefaultPrinter(defaultPrinter);
        }

        /// <summary>
        /// Writes {"data":message,"success":false} to standard error and exits with code 1, so
        /// callers of this method never get control back.
        /// </summary>
        private static void CreateErrorMessage(string message)
        {
            dynamic data = new JObject();
            data.data = message;
            data.success = false;
            Console.Error.WriteLine(JsonConvert.SerializeObject(data));
            Environment.Exit(1);
        }
    }
}
