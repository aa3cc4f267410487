/*
 * Builds a print preview inside the WPF DocumentViewer this behaviour is attached to. Each item of
 * the bound Results collection becomes one page, the pages are written to a temporary XPS file on
 * a separate task scheduler, and a continuation then opens that file and shows it in the viewer.
 * Setting Results, or changing an observable Results collection, starts a rebuild. Process reports
 * the share of pages built from 0 to 100, then the stage codes 101 to 103. TempFile and XpsDocUri
 * hold the current preview, so the next build, an empty collection or an Unloaded event can close
 * its package and delete its file. With 100 or more results an explanatory page is shown instead.
 */
using SOLVONEX.SharedLibrary.Helper;
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;

namespace SOLVONEX.UI.Views.Modules.ReportingV2
{
    public class DocumentViewerPopulateResultViews : Behavior<DocumentViewer>
    {
        #region Constructor

        /// <summary>
        /// Each behaviour instance gets its own scheduler. Unloaded disposes it, and
        /// PopulateResults creates a new one when it finds the property null.
        /// </summary>
        public DocumentViewerPopulateResultViews()
        {
            StaScheduler = new StaTaskScheduler(1);
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Holds the percentage of pages built, rounded to one decimal, followed by the stage codes
        /// 101 (saving), 102 (saved) and 103 (attached).
        /// </summary>
        public static readonly DependencyProperty ProcessProperty = DependencyProperty.Register("Process", typeof(double), typeof(DocumentViewerPopulateResultViews), new PropertyMetadata(0.0));
        /// <summary>
        /// The change callback resubscribes to the collection and rebuilds the preview whenever a
        /// new collection is assigned.
        /// </summary>
        public static readonly DependencyProperty ResultsProperty = DependencyProperty.Register("Results", typeof(ICollection<ResultViewModel>), typeof(DocumentViewerPopulateResultViews), new FrameworkPropertyMetadata(null, OnResultsChanged));
        /// <summary>
        /// Temp file behind the preview on screen. Each build replaces it, and ReleasePreview
        /// deletes the old one.
        /// </summary>
        public static readonly DependencyProperty TempFileProperty = DependencyProperty.Register("TempFile", typeof(FileInfo), typeof(DocumentViewerPopulateResultViews), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(DocumentViewerPopulateResultViews), new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// Uri of the opened XpsDocument, used as the PackageStore key when the preview is
        /// released. It is null while the fallback page or no document is shown.
        /// </summary>
        public static readonly DependencyProperty XpsDocUriProperty = DependencyProperty.Register("XpsDocUri", typeof(Uri), typeof(DocumentViewerPopulateResultViews), new FrameworkPropertyMetadata(null));

        public double Process
        {
            get => (double)GetValue(ProcessProperty);
            set => SetValue(ProcessProperty, value);
        }

        public ICollection<ResultViewModel> Results
        {
            get => (ICollection<ResultViewModel>)GetValue(ResultsProperty);
            set => SetValue(ResultsProperty, value);
        }

        public FileInfo TempFile
        {
            get => (FileInfo)GetValue(TempFileProperty);
            set => SetValue(TempFileProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public Uri XpsDocUri
        {
            get => (Uri)GetValue(XpsDocUriProperty);
            set => SetValue(XpsDocUriProperty, value);
        }

        public StaTaskScheduler StaScheduler { get; set; }

        #endregion Properties

        #region Methods

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes the shown package and deletes its file before both references are
                // cleared.
                ReleasePreview(XpsDocUri, TempFile);
                XpsDocUri = null;
                TempFile = null;

                if (StaScheduler is not null)
                {
                    // The empty using block only disposes the scheduler. Clearing the property
                    // afterwards makes the next build create a fresh one.
                    using (StaScheduler) { }
                    StaScheduler = null;
                }

                // Stops collection changes from rebuilding while the viewer is unloaded.
                // AssociatedObject_Loaded subscribes again.
                if (Results as INotifyCollectionChanged is INotifyCollectionChanged coll)
                {
                    coll.CollectionChanged -= Results_CollectionChanged;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Forwards the static callback to the virtual instance method. A value that is not an
        /// ICollection&lt;ResultViewModel&gt; arrives there as null.
        /// </summary>
        private static void OnResultsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((DocumentViewerPopulateResultViews)obj).OnResultsChanged(args.OldValue as ICollection<ResultViewModel>, args.NewValue as ICollection<ResultViewModel>);
        }

        /// <summary>
        /// Every kind of change (add, remove, reset) rebuilds the whole preview from the current
        /// contents.
        /// </summary>
        private void Results_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            PopulateResults();
        }

        /// <summary>
        /// Builds the single page shown instead of a preview of 100 or more pages, by writing a
        /// FlowDocument through an in-memory XPS package.
        /// </summary>
        private static FixedDocument CreateFallbackDocument()
        {
            var flowDocument = new FlowDocument();

            var paragraph = new Paragraph();
            // The German text says that more than 100 pages are not shown, and it points the user
            // to 'XPS Viewer öffnen' and 'Speichern unter'.
            paragraph.Inlines.Add(new Bold(new Run(@"Mehr als 100 Seiten können leider aus Gründen der Stabilität nicht im Programm dargestellt werden.")));
            paragraph.Inlines.Add(new LineBreak());
            paragraph.Inlines.Add(new LineBreak());
            paragraph.Inlines.Add(new Run(@"Bitte nutzen Sie die Funktion 'XPS Viewer öffnen' um das Dokument direkt im Microsoft XPS Viewer anzuzeigen (neues Fenster)."));
            paragraph.Inlines.Add(new LineBreak());
            paragraph.Inlines.Add(new LineBreak());
            paragraph.Inlines.Add(new Run(@"Bitte verwenden Sie die Funktion 'Speichern unter' wenn Sie das Dokument speichern möchten. "));
            paragraph.Inlines.Add(new LineBreak());
            paragraph.Inlines.Add(new Run(@"Anschließend lässt es sich ebenfalls mit dem Microsoft XPS Viewer wie ein normales Dokument öffnen."));
            paragraph.Inlines.Add(new LineBreak());
            paragraph.Inlines.Add(new LineBreak());
            paragraph.Inlines.Add(new Run(@"Im XPS Viewer können Sie dann die integrierte Druckfunktion nutzen."));
            flowDocument.Blocks.Add(paragraph);

            // The FlowDocument's paginator splits the paragraph into fixed pages for the XPS
            // writer.
            var paginatorSource = ((IDocumentPaginatorSource)flowDocument).DocumentPaginator;

            var package = Package.Open(new MemoryStream(), FileMode.Create, FileAccess.ReadWrite);
            var uri = new Uri("pack://temp.xps");
            // PackageStore.AddPackage rejects a Uri that is already registered, so the
            // registration left by an earlier call is removed first.
            PackageStore.RemovePackage(uri);

            PackageStore.AddPackage(uri, package);
            var xpsDocument = new XpsDocument(package, CompressionOption.NotCompressed, uri.ToString());
            var writer = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
            writer.Write(paginatorSource);

            // The writer produces a sequence holding one document, and that first document is
            // returned.
            var fixedDocument = xpsDocument.GetFixedDocumentSequence().References[0].GetDocument(true);

            return fixedDocument;
        }

        protected override void OnAttached()
        {
            // Unloaded releases the preview and the scheduler, and Loaded restores them.
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }

        /// <summary>
        /// Loaded again after an unload: the collection subscription is restored and the released
        /// preview is built anew.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler before adding it keeps a single subscription when Loaded fires
            // again without an Unloaded in between.
            if (Results as INotifyCollectionChanged is INotifyCollectionChanged coll)
            {
                coll.CollectionChanged -= Results_CollectionChanged;
                coll.CollectionChanged += Results_CollectionChanged;
            }

            // Rebuilds only when no XPS preview is currently open and there is something to show.
            if (XpsDocUri is null && Results?.Any() == true)
            {
                PopulateResults();
            }
        }

        protected virtual void OnResultsChanged(ICollection<ResultViewModel> oldValue, ICollection<ResultViewModel> newValue)
        {
            // Detaches from the replaced collection so that its later changes no longer trigger
            // rebuilds.
            if (oldValue as INotifyCollectionChanged is INotifyCollectionChanged oldColl)
            {
                oldColl.CollectionChanged -= Results_CollectionChanged;
            }

            // A null collection only drops the old subscription. The document already shown stays
            // in the viewer.
            if (newValue is not null)
            {
                PopulateResults();

                if (newValue as INotifyCollectionChanged is INotifyCollectionChanged newColl)
                {
                    newColl.CollectionChanged += Results_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Starts an asynchronous rebuild: pages are created and saved on StaScheduler, and a
        /// continuation on StaticSyncContext.SyncScheduler opens the file, assigns it to the viewer
        /// and releases the previous preview.
        /// </summary>
        private void PopulateResults()
        {
            Process = 0;

            ResultViewModel[] results;

            // Every caller reaches this point with Results set, since each one checks for null
            // first.
            if (Results.Any())
            {
                var previousTempFile = TempFile;
                // The build works on the local tempFile, so a later rebuild that replaces TempFile
                // does not change which file this build writes and opens.
                var tempFile = TempFile = new FileInfo(Path.GetTempFileName());
                // Snapshot of the collection. Changes made during the build do not affect it, and
                // they start their own rebuild.
                results = Results.Select(x => x).ToArray();

                // The pages are WPF elements: they are built on the behaviour's STA thread (made anew
                // after an unload disposed it).
                Task.Factory.StartNew(() =>
                {
                    var localResults = results;

                    // Create the FixedDocument and FixedDocumentSequence
                    var fdsContent = new FixedDocumentSequence();

                    double counter = 0;
                    double totalCount = localResults.Length;
                    var fixedPages = new List<FixedPage>();

                    foreach (var resultModel in localResults)
                    {
                        // One ResultView per result. Each is laid out before its Width and Height
                        // are copied onto its page.
                        var resultView = new ResultView
                        {
                            DataContext = resultModel,
                            Name = "results",
                        };
                        resultView.UpdateLayout();

                        // Create the pages
                        var documentReference = new DocumentReference();
                        var fixedDocument = new FixedDocument();
                        // Each result gets its own FixedDocument with one PageContent, so the
                        // sequence holds one single-page document per result.
                        var pageContent = new PageContent
                        {
                            Margin = new Thickness(0)
                        };

                        FixedPage fixedPage = new()
                        {
                            Margin = new Thickness(0),
                            Width = resultView.Width,
                            Height = resultView.Height
                        };

                        fixedPage.Children.Add(resultView);
                        fixedPages.Add(fixedPage);

                        // BeginInit and EndInit bracket the child insertion so the page content is
                        // initialised once it holds its page.
                        pageContent.BeginInit();
                        ((IAddChild)pageContent).AddChild(fixedPage);
                        pageContent.EndInit();

                        ((IAddChild)fixedDocument).AddChild(pageContent);

                        documentReference.BeginInit();
                        // The same BeginInit and EndInit bracketing applies to the document
                        // reference while its document is set.
                        documentReference.SetDocument(fixedDocument);
                        documentReference.EndInit();

                        ((IAddChild)fdsContent).AddChild(documentReference);

                        counter++;

                        // For example, with 4 results the second page reports 2 / 4 * 100 = 50.0.
                        var progressValue = Math.Round(counter / totalCount * 100d, 1);
                        ReportProgress(progressValue);
                    }

                    ReportProgress(101); // In Progress begin saving file

                    // FileMode.Create overwrites the empty file made by Path.GetTempFileName.
                    var package2 = Package.Open(tempFile.FullName, FileMode.Create);

                    var xpsd = new XpsDocument(package2);

                    XpsDocument.CreateXpsDocumentWriter(xpsd).Write(fdsContent);
                    // The document and then the package are closed, so the file is complete before
                    // the continuation opens it for reading.
                    xpsd.Close();
                    package2.Close();

                    ReportProgress(102); // In Progress save file completed, begin attaching XPSDocument to the view

                    // CRITICAL: Process pending messages to allow WPF to release file handles
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.SystemIdle, new DispatcherOperationCallback((arg) => { return null; }), null);

                    // Clear all fixed pages to release file handles
                    foreach (var fixedPage in fixedPages)
                    {
                        fixedPage.Children.Clear();
                    }

                    // CRITICAL: Force garbage collection to release file handles
                    GC.Collect();

                    // CRITICAL: Give events time to propagate and XPS cache to release
                    Thread.Sleep(1000);
                }, CancellationToken.None, TaskCreationOptions.None, StaScheduler ??= new StaTaskScheduler(1)).ContinueWith(_ =>
                {
                    // ContinueWith without options also runs when the build task has faulted. The
                    // stage then advances to 100 and the file is opened anyway.
                    Process = 100;

                    if (AssociatedObject is not null)
                    {
                        // The old Uri is kept so that its package is closed only after the new
                        // document has replaced it in the viewer.
                        var previousXpsDocUri = XpsDocUri;

                        // Each result is one page, so 99 results are shown, while exactly 100
                        // already get the fallback page.
                        if (results.Length < 100)
                        {
                            // The file is opened read-only. Its Uri is stored so that
                            // ReleasePreview can later close and unregister the package.
                            var xpsDoc = new XpsDocument(tempFile.FullName, FileAccess.Read);
                            XpsDocUri = xpsDoc.Uri;
                            AssociatedObject.Document = xpsDoc.GetFixedDocumentSequence();
                        }
                        else
                        {
                            // The fallback package is not tracked here. Its fixed registration is
                            // replaced the next time the fallback page is built.
                            XpsDocUri = null;
                            try
                            {
                                var fallbackDocument = CreateFallbackDocument();
                                AssociatedObject.Document = fallbackDocument;
                            }
                            catch (Exception)
                            {
                                // If the fallback page cannot be built, the viewer is left empty.
                                AssociatedObject.Document = null;
                            }
                        }

                        // The previous package and temp file are released only while the behaviour
                        // is attached, and only after the viewer has switched documents.
                        ReleasePreview(previousXpsDocUri, previousTempFile);
                    }

                    ReportProgress(103); // In Progress attached XPSDocument to the viewer, percentage will be hidden now

                    // The page count is the number of results, e.g. 3 results give "Druckvorschau
                    // (3 Seiten)".
                    Title = $"Druckvorschau ({results.Length} Seiten)";

                    // CRITICAL: Process all pending messages after document assignment
                    // This ensures WPF completes all document-related operations before we continue
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.SystemIdle, new DispatcherOperationCallback((arg) => { return null; }), null);

                    // CRITICAL: Force garbage collection after document assignment
                    GC.Collect();
                }, StaticSyncContext.SyncScheduler);
            }
            else
            {
                // With no results the earlier preview is released, the viewer is cleared and the
                // title shows that no data exists.
                ReleasePreview(XpsDocUri, TempFile);
                // The file has already been deleted by ReleasePreview, so only the reference is
                // dropped.
                TempFile = null;

                if (AssociatedObject is not null)
                {
                    AssociatedObject.Document = null;
                }

                XpsDocUri = null;
                Title = "Keine Daten für das Objekt vorhanden";
            }
        }

        /// <summary>
        /// Closes and unregisters the package of an earlier preview and deletes its temp file.
        /// </summary>
        private static void ReleasePreview(Uri xpsDocUri, FileInfo tempFile)
        {
            // Any failure is swallowed, so a locked file or a missing package never stops the
            // caller's cleanup or rebuild.
            try
            {
                if (xpsDocUri is not null)
                {
                    // PackageStore.GetPackage returns null for a Uri that is not registered, in
                    // which case only the removal runs.
                    PackageStore.GetPackage(xpsDocUri)?.Close();
                    PackageStore.RemovePackage(xpsDocUri);
                }

                if (tempFile is not null && tempFile.Exists)
                {
                    tempFile.Delete();
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Pages are built on StaScheduler's thread, while Process belongs to the behaviour. The
        /// value is therefore set through TaskHelper.ExecuteSync rather than directly.
        /// </summary>
        private void ReportProgress(double totalProgress)
        {
            TaskHelper.ExecuteSync(() =>
            {
                Process = totalProgress;
            });
        }

        #endregion Methods
    }
}
