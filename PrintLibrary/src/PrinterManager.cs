/*
 * Reads the local print server's queues: installed printer names with the default one starred, the
 * paper names of a printer, and a status snapshot of a printer. One PrintServer is opened in the
 * constructor and shared by the queries until Dispose releases it. The query methods are
 * synchronized on the instance, so they never run at the same time on one manager. Each query
 * wraps any failure in PrinterException.
 */
using System.Drawing.Printing;
using System.Linq;
using System.Printing;

namespace PrintLibrary
{
    public class PrinterManager : IPrinterManager
    {
        private PrintServer printServer;

        public PrinterManager()
        {
            try
            {
                // Asks for the default access, which lists and reads queues without
                // administrative rights; any failure here surfaces as PrinterException.
                printServer = new PrintServer();
            }
            catch (System.Exception e)
            {
                throw PrinterException.FromException(e);
            }
        }

        /// <summary>
        /// The finalizer passes false, so it releases nothing; the PrintServer is freed only by an
        /// explicit Dispose.
        /// </summary>
        ~PrinterManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public string[] GetInstalledNames()
        {
            try
            {
                string[] result;
                // Each queue is disposed right after its FullName is read, and the collection
                // itself by this using.
                using (var queues = printServer.GetPrintQueues())
                    result = queues.Select(queue => { using (queue) return queue.FullName; }).ToArray();
                var defaultPrinterSettings = new PrinterSettings();

                // Every entry equal to the default printer's name gets a trailing asterisk; for
                // example, queues A and B with default B give A and B*.
                if (defaultPrinterSettings.IsDefaultPrinter)
                {
                    for (int i = 0; i < result.Count(); i++)
                        if (result[i] == defaultPrinterSettings.PrinterName)
                            result[i] = result[i] + "*";
                }

                return result;
            }
            catch (System.Exception e)
            {
                throw PrinterException.FromException(e);
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public string[] GetPageSizeNames(string name)
        {
            try
            {
                using (var printDocument = new PrintDocument())
                {
                    printDocument.PrinterSettings.PrinterName = name;
                    // Names come in the driver's order; these are the strings that PrintFile's
                    // paperSize must match exactly.
                    return printDocument.PrinterSettings.PaperSizes.Cast<PaperSize>()
                        .Select(paperSize => paperSize.PaperName).ToArray();
                }
            }
            catch (System.Exception e)
            {
                throw PrinterException.FromException(e);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public PrinterStatus GetStatus(string name)
        {
            try
            {
                using (var printQueue = printServer.GetPrintQueue(name))
                {
                    // Refresh pulls current values from the server before they are copied into the
                    // snapshot.
                    printQueue.Refresh();
                    return PrinterStatus.FromPrintQueue(printQueue);
                }
            }
            catch (System.Exception e)
            {
                throw PrinterException.FromException(e);
            }
        }

        /// <summary>
        /// After disposing, the field is null, so a second Dispose does nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (printServer != null)
                {
                    printServer.Dispose();
                    printServer = null;
                }
            }

        }
    }
}
