/*
 * Replaces the document viewer's print command with a dialog that prints either all pages or a
 * chosen page range. Printing all pages sends the shown FixedDocumentSequence's paginator straight
 * to the chosen printer. For a range, the document is first rewritten into an in-memory XPS
 * package registered in the PackageStore. Its sequence is then read back, and only the selected
 * pages are sent one by one to a visuals collator on the chosen queue. Errors are shown in a
 * message box, and afterwards the dispatcher queue is drained and a garbage collection is forced.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace SOLVONEX.UI.Controls
{
    public class CustomPrintDocumentViewer : DocumentViewer
    {
        #region Fonctions

        protected override void OnPrintCommand()
        {
            // With no pages there is nothing to print, and the command does nothing.
            if (PageCount > 0)
            {

                // The dialog opens on a user range that covers every page, for example 1 to 12 for
                // a 12-page document, and page choices are limited to 1..PageCount.
                var printDialog = new PrintDialog
                {
                    UserPageRangeEnabled = true,
                    PageRangeSelection = PageRangeSelection.UserPages,
                    MinPage = 1,
                    MaxPage = (uint)PageCount,
                    PageRange = new PageRange(1, PageCount)
                };
                if (printDialog.ShowDialog() == true)
                {
                    try
                    {
                        // The cast requires the viewer to hold a FixedDocumentSequence; any other
                        // document type throws here and is reported by the catch below.
                        var originalDocument = (FixedDocumentSequence)Document;
                        if (printDialog.PageRangeSelection == PageRangeSelection.AllPages)
                        {
                            printDialog.PrintDocument(originalDocument.DocumentPaginator, "Zusammenfassung");
                        }
                        else
                        {
                            // create the new XPS document
                            var tempFile = new FileInfo(Path.GetTempFileName()); ;

                            // Only the temp file's path is used, as the package Uri and the XPS
                            // document name. The package content itself lives in the MemoryStream,
                            // and the empty file that GetTempFileName creates is deleted after the
                            // using block.
                            using (MemoryStream ms = new MemoryStream())
                            {
                                // store the stream in a package
                                Package package = Package.Open(ms, FileMode.Create, FileAccess.ReadWrite);
                                // The same path is passed as the document Uri below, which ties
                                // the XpsDocument to this registered package.
                                PackageStore.AddPackage(new Uri(tempFile.FullName), package);
                                XpsDocument document = new XpsDocument(package, CompressionOption.SuperFast, tempFile.FullName);


                                // save the document to the stream
                                XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(document);
                                writer.Write(originalDocument);
                                // Reading the sequence back from the package gives a paginator
                                // whose pages can be fetched by index.
                                FixedDocumentSequence fds = document.GetFixedDocumentSequence();
                                // create the document as a visual collator
                                XpsDocumentWriter docWriter = PrintQueue.CreateXpsDocumentWriter(printDialog.PrintQueue);
                                VisualsToXpsDocument collator = (VisualsToXpsDocument)docWriter.CreateVisualsCollator();

                                // print only the selected page range
                                for (int i = printDialog.PageRange.PageFrom - 1; i < printDialog.PageRange.PageTo; i++)
                                {

                                    // GetPage is zero-based, so the loop runs from PageFrom-1 to
                                    // PageTo-1. For example, a range of 2 to 4 fetches indexes 1,
                                    // 2 and 3 and prints three pages.
                                    Visual visual = fds.DocumentPaginator.GetPage(i).Visual;
                                    // Each page visual is wrapped in a fresh ContainerVisual for
                                    // the write and is removed right after, so it is detached
                                    // again before the next page is written.
                                    ContainerVisual cv = new ContainerVisual();
                                    cv.Children.Add(visual);
                                    collator.Write(cv, printDialog.PrintTicket);
                                    cv.Children.Remove(visual);

                                }

                                // finish printing
                                collator.EndBatchWrite();
                                // The collator batch is ended before the source document is
                                // closed, because its pages are read while the collator writes.
                                document.Close();

                            }
                            if (tempFile.Exists)
                            {
                                tempFile.Delete();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _ = MessageBox.Show($"Fehler bei der Druckverarbeitung:\r\n\r\n{ex}");
                    }
                    finally
                    {
                        // Force flushing of queue
                        _ = Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.SystemIdle, new DispatcherOperationCallback(delegate { return null; }), null);
                        // The synchronous no-op Invoke at SystemIdle returns only after pending
                        // higher-priority dispatcher work has run; a full garbage collection
                        // follows.
                        GC.Collect();
                    }
                }
            }
        }

        #endregion
    }

}
