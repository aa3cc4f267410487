/*
 * Turns a collection of data items into a print preview shown in the attached DocumentViewer. Each
 * item is rendered through PageTemplate into its own view, and each view is placed on a FixedPage
 * in a separate FixedDocument. The resulting FixedDocumentSequence is written to a temporary XPS
 * file, which is reopened read-only and set as the viewer's document. The preview is rebuilt on
 * attach, when Pages is replaced or raises CollectionChanged, and on Loaded if no document is
 * open. TempFile and XpsDocUri hold the open file and package key between rebuilds, and
 * ReleaseDocument frees both before each rebuild and on Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace SOLVONEX.UI.Controls
{
    public class DocumentViewerPopulateResultViews : Microsoft.Xaml.Behaviors.Behavior<DocumentViewer>
    {
        /// <summary>
        /// A change to this property runs OnPagesChanged, which rebuilds the preview and moves the
        /// CollectionChanged subscription to the new collection.
        /// </summary>
        public static readonly DependencyProperty PagesProperty =
           DependencyProperty.Register("Pages", typeof(IEnumerable<object>), typeof(DocumentViewerPopulateResultViews),
                new FrameworkPropertyMetadata(null, OnPagesChanged));


        /// <summary>
        /// Temporary XPS file behind the current preview; PopulateResults sets it and
        /// ReleaseDocument deletes it.
        /// </summary>
        public static readonly DependencyProperty TempFileProperty =
            DependencyProperty.Register("TempFile", typeof(FileInfo), typeof(DocumentViewerPopulateResultViews),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Written by PopulateResults: a title with the page count when views were rendered, or a
        /// no-data text when none were.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
          DependencyProperty.Register("Title", typeof(string), typeof(DocumentViewerPopulateResultViews),
                new FrameworkPropertyMetadata(string.Empty));


        /// <summary>
        /// Uri of the read-only XpsDocument now shown, which ReleaseDocument uses to close and
        /// remove its package from the PackageStore. Null means no preview is open, and Loaded uses
        /// that to decide whether to rebuild.
        /// </summary>
        public static readonly DependencyProperty XpsDocUriProperty =
            DependencyProperty.Register("XpsDocUri", typeof(Uri), typeof(DocumentViewerPopulateResultViews),
                 new FrameworkPropertyMetadata(null));


        #region Properties


        /// <summary>
        /// Template instantiated once per item in Pages; its root must be a FrameworkElement, and
        /// its explicit Width and Height become the page size.
        /// </summary>
        public static readonly DependencyProperty PageTemplateProperty =
            DependencyProperty.Register("PageTemplate", typeof(DataTemplate), typeof(DocumentViewerPopulateResultViews),
                 new PropertyMetadata(null));

        public DataTemplate PageTemplate
        {
            get { return (DataTemplate)GetValue(PageTemplateProperty); }
            set { SetValue(PageTemplateProperty, value); }
        }

        public DocumentViewerPopulateResultViews()
        {
            PageViews = new List<FrameworkElement>();
        }


        public IEnumerable<object> Pages
        {
            get { return (IEnumerable<object>)GetValue(PagesProperty); }
            set { SetValue(PagesProperty, value); }
        }

        /// <summary>
        /// Views from the last CreateViews call, in the order of Pages, one for each item whose
        /// template produced a FrameworkElement.
        /// </summary>
        private List<FrameworkElement> PageViews { get; set; }


        public FileInfo TempFile
        {
            get { return (FileInfo)GetValue(TempFileProperty); }
            set { SetValue(TempFileProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Uri XpsDocUri
        {
            get { return (Uri)GetValue(XpsDocUriProperty); }
            set { SetValue(XpsDocUriProperty, value); }
        }

        #endregion
        #region Functions


        protected override void OnAttached()
        {
            AssociatedObject.Unloaded += this.AssociatedObject_Unloaded;
            AssociatedObject.Loaded += this.AssociatedObject_Loaded;
            // Builds the preview immediately; if Pages or PageTemplate is still null, the viewer
            // gets the empty state until a later trigger rebuilds it.
            this.PopulateResults();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Unloaded -= this.AssociatedObject_Unloaded;
            AssociatedObject.Loaded -= this.AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler before adding it keeps a single subscription even when
            // OnPagesChanged has already subscribed to the same collection.
            if (Pages is INotifyCollectionChanged valueCollection)
            {
                valueCollection.CollectionChanged -= this.Results_CollectionChanged;
                valueCollection.CollectionChanged += this.Results_CollectionChanged;
            }

            // Rebuilds only when no document is open, as after Unloaded has released it; a viewer
            // that loads while still holding a preview keeps that preview.
            if (XpsDocUri == null)
                PopulateResults();
        }

        private void ReleaseDocument()
        {
            if (XpsDocUri != null)
            {
                // Closes the package the shown XpsDocument reads from and drops it from the
                // process-wide PackageStore, so the temp file is no longer held open and can be
                // deleted below.
                PackageStore.GetPackage(XpsDocUri)?.Close();
                PackageStore.RemovePackage(XpsDocUri);
                XpsDocUri = null;
            }

            if (TempFile != null && TempFile.Exists)
                TempFile.Delete();
            TempFile = null;
        }


        protected virtual void OnPagesChanged(IEnumerable<object> oldValue, IEnumerable<object> newValue)
        {
            // Unsubscribe from CollectionChanged on the old collection
            if (oldValue is INotifyCollectionChanged oldValueCollection)
                oldValueCollection.CollectionChanged -= this.Results_CollectionChanged;

            // A null new value only unsubscribes; the current preview stays on screen until
            // another rebuild.
            if (newValue != null)
            {
                PopulateResults();

                if (newValue is INotifyCollectionChanged newValueCollection)
                    newValueCollection.CollectionChanged += this.Results_CollectionChanged;
            }
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Pages is INotifyCollectionChanged oldValueCollection)// Unsubscribe from CollectionChanged on the old collection
                    oldValueCollection.CollectionChanged -= this.Results_CollectionChanged;

                if (PageViews.Any())
                {
                    PageViews.Clear();
                }




                // Releasing on unload deletes the temp file and clears XpsDocUri, which makes the
                // next Loaded rebuild the preview.
                ReleaseDocument();
            }
            catch (Exception)
            {
            }
        }

        private void CreateViews()
        {
            // Views are rebuilt from scratch each time. A template whose root is not a
            // FrameworkElement is skipped, so there can be fewer views than items.
            PageViews.Clear();
            if (PageTemplate != null && Pages != null)
            {

                foreach (var page in Pages)
                {
                    if (PageTemplate.LoadContent() is FrameworkElement view)
                    {
                        view.DataContext = page;
                        view.Name = "page";
                        PageViews.Add(view);
                    }
                }

            }
        }

        /// <summary>
        /// Static change callback registered with PagesProperty; it forwards to the virtual
        /// instance overload so that derived behaviors can override the reaction.
        /// </summary>
        private static void OnPagesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((DocumentViewerPopulateResultViews)obj).OnPagesChanged((IEnumerable<object>)args.OldValue, (IEnumerable<object>)args.NewValue);
        }
        private void PopulateResults()
        {
            // Before attachment there is no viewer to fill, so changes to Pages made then are
            // ignored until OnAttached runs this method again.
            if (AssociatedObject != null)
            {
                try
                {
                    CreateViews();
                    // The previous package and temp file are freed before a new temp file is
                    // created, so the old preview file is gone before the new one is made.
                    ReleaseDocument();


                    if (PageViews.Any())
                    {
                        // create document 
                        TempFile = new FileInfo(Path.GetTempFileName());
                        // The writable package sits on the temp file itself, because the finished
                        // file is reopened by path after it is closed.
                        Package package = Package.Open(TempFile.FullName, FileMode.Create);

                        XpsDocument document = new XpsDocument(package);
                        XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(document);

                        // new FixedDocumentSequence, content pages and their visuals
                        FixedDocumentSequence documentSequence = new FixedDocumentSequence();

                        // FixedPages that take ownership of the views; they are emptied after the
                        // write so the views are detached from them again.
                        List<FixedPage> elementToDispose = new List<FixedPage>();
                        foreach (FrameworkElement view in PageViews)
                        {
                            // update layout
                            view.UpdateLayout();

                            // Every view gets its own FixedDocument with one page, and all of them
                            // are referenced from the single sequence. For example, three items
                            // produce three one-page documents and a three-page preview.
                            DocumentReference documentRef = new DocumentReference();
                            FixedDocument document2 = new FixedDocument();
                            PageContent pageContent = new PageContent();
                            pageContent.Margin = new Thickness(0);


                            FixedPage fixedPage = new FixedPage();
                            fixedPage.Margin = new Thickness(0);


                            fixedPage.Width = view.Width;
                            fixedPage.Height = view.Height;
                            fixedPage.Children.Add(view);

                            elementToDispose.Add(fixedPage);
                            ((System.ComponentModel.ISupportInitialize)(pageContent)).BeginInit();
                            pageContent.Child = fixedPage;
                            ((System.ComponentModel.ISupportInitialize)(pageContent)).EndInit();

                            document2.Pages.Add(pageContent);

                            ((System.ComponentModel.ISupportInitialize)(documentRef)).BeginInit();
                            documentRef.SetDocument(document2);
                            ((System.ComponentModel.ISupportInitialize)(documentRef)).EndInit();

                            documentSequence.References.Add(documentRef);

                        }

                        // save document
                        writer.Write(documentSequence);
                        // The document and the package are closed before the file is reopened for
                        // reading below.
                        document.Close();
                        package.Close();

                        // This synchronous no-op at SystemIdle returns only after the dispatcher
                        // has run its pending higher-priority work.
                        _ = Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.SystemIdle, new DispatcherOperationCallback(delegate { return null; }), null);

                        foreach (var item in elementToDispose)
                        {
                            // Clearing the children detaches each view from its FixedPage; the
                            // views remain in PageViews until the next CreateViews or Unloaded.
                            item.Children.Clear();
                        }


                        GC.Collect();

                        // return document
                        var result = new XpsDocument(this.TempFile.FullName, FileAccess.Read);
                        // Keeping this Uri lets ReleaseDocument close the read-only document's
                        // package later.
                        this.XpsDocUri = result.Uri;

                        AssociatedObject.Document = result.GetFixedDocumentSequence();
                        // The title counts rendered views, not items in Pages.
                        Title = $"Druckvorschau ({PageViews.Count()} Seiten)";
                    }
                    else
                    {
                        // In the empty case no file was created after ReleaseDocument, so the
                        // viewer is cleared and the no-data title is set.
                        TempFile = null;
                        AssociatedObject.Document = null;
                        XpsDocUri = null;
                        Title = "Keine Daten für das Objekt vorhanden";
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void Results_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove, replace, move or reset rebuilds the whole preview from all items.
            this.PopulateResults();
        }
        #endregion
    }
}
