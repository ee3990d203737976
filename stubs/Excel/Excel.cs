// Stand-in for Microsoft.Office.Interop.Excel (Excel is a host program these machines lack):
// a workbook is its file, and PrintOut sends that file to a CUPS queue with lp.
using Stubs;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPageOrientation
    {
        xlPortrait = 1,
        xlLandscape = 2
    }

    public class Application
    {
        public Workbooks Workbooks = new Workbooks();

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename)
        {
            // Unlike Excel, this stub opens nothing and always yields one sheet.
            return new Workbook { Worksheets = new Sheets(new Worksheet { FileName = Filename }) };
        }
    }

    public class Workbook
    {
        public Sheets Worksheets;

        public void Close(object SaveChanges)
        {
        }
    }

    public class Sheets
    {
        private readonly Worksheet[] sheets;

        public Sheets(params Worksheet[] sheets)
        {
            this.sheets = sheets;
        }

        // 1-based, as in Excel
        public object this[int Index]
        {
            get { return sheets[Index - 1]; }
        }
    }

    public class PageSetup
    {
        public XlPageOrientation Orientation = XlPageOrientation.xlPortrait;
        public object FitToPagesTall;
        public object FitToPagesWide;
        public double TopMargin;
        public double HeaderMargin;
        public double RightMargin;
        public double LeftMargin;
        public double BottomMargin;
        public double FooterMargin;
        public bool CenterVertically;
        public bool CenterHorizontally;
    }

    public class Worksheet
    {
        public string FileName;
        public PageSetup PageSetup = new PageSetup();

        /// <summary>
        /// This stub passes only ActivePrinter and Orientation to lp, ignoring From, To, Copies,
        /// Preview and other PageSetup fields that Excel honours.
        /// </summary>
        public void PrintOut(object From, object To, object Copies, object Preview, object ActivePrinter)
        {
            // CUPS orientation-requested: 3 portrait, 4 landscape
            Lp.Run(string.Format("-d \"{0}\" -o orientation-requested={1} -- \"{2}\"",
                ActivePrinter, PageSetup.Orientation == XlPageOrientation.xlLandscape ? 4 : 3, FileName));
        }
    }
}
