/*
 * Backs a feedback dialog in which the user writes a report, may pick an attachment file and a
 * version-log entry, and submits everything as a SYS_BugReport row. Construction runs Initialize,
 * which creates the commands, pre-fills Report from context metadata gathered through the event
 * aggregator and starts an asynchronous load of the version history. Report drives ReportState
 * through OnReportChanged, and Submit reads AttachmentPath and SelectedVersionLog. Both Submit and
 * Cancel end by publishing a close event whose DialogResult tells the listener how the dialog
 * ended.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Dialogs.Events;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace SOLVONEX.UI.Views.Dialogs
{
    [RegisterDependency]
    public class BugReportDialogViewVM : NavigationAwareViewModel
    {
        #region Constructors

        public BugReportDialogViewVM(IDataService dataService, INavigationStatusService statusService, ILogger logger, IEventAggregator aggregator) : base(logger, aggregator)
        {
            // Both services are assigned before Initialize runs, because LoadData uses DataService
            // at once.
            DataService = dataService;
            StatusService = statusService;
            Initialize();
        }

        #endregion Constructors

        #region Properties

        private string _attachmentPath;
        public string AttachmentPath
        {
            get => _attachmentPath;
            set { _attachmentPath = value; RaisePropertyChanged(); }
        }

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand ChooseAttachmentCommand { get; set; }

        /// <summary>
        /// Holds the object last published by CollectMetadata; its Metadata entries become the
        /// initial report text.
        /// </summary>
        public CollectNavigatedContextMetadata CollectNavigatedContextMetadata { get; set; }

        public IDataService DataService { get; set; }

        private string _report;
        public string Report
        {
            get => _report;
            set 
            {
                _report = value;
                // OnReportChanged runs before this change notification, so ReportState is already
                // updated when bindings react to the new Report.
                OnReportChanged();
                RaisePropertyChanged(); 
            }
        }

        /// <summary>
        /// Set to 3 while Report is blank and to 1 once it holds text, as decided in
        /// OnReportChanged.
        /// </summary>
        private int _reportState;
        public int ReportState
        {
            get => _reportState;
            set { _reportState = value; RaisePropertyChanged(); }
        }

        private SYS_VersionLog _selectedVersionLog;
        public SYS_VersionLog SelectedVersionLog
        {
            get => _selectedVersionLog;
            set
            {
                _selectedVersionLog = value;
                RaisePropertyChanged();
            }
        }


        public INavigationStatusService StatusService { get; set; }
        public DelegateCommand SubmitCommand { get; set; }

        public ObservableCollection<SYS_VersionLog> VersionLogs { get; set; }

        #endregion Properties

        #region Methods

        private void Cancel()
        {
            CloseDialog(false);
        }

        private void ChooseAttachment()
        {
            // Only a single file can be picked, the filter offers images or all files, and
            // browsing starts on the user's desktop.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Bilder|*.jpg;*.bmp;*.png|Alle Dateien|*.*",
                FilterIndex = 0,
                Title = "Bitte wählen Sie die Datei aus, die an Ihr Feedback angehangen werden soll.",
                ValidateNames = true,
                Multiselect = false,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
            };

            // ShowDialog returns false or null on cancel, so AttachmentPath keeps its previous
            // value; a chosen path is stored only if that file exists.
            if (openFileDialog.ShowDialog() == true)
            {
                FileInfo file = new FileInfo(openFileDialog.FileName);
                if (file.Exists)
                    AttachmentPath = file.FullName;
            }
        }

        private void CloseDialog(bool result)
        {
            // The subscriber to ICloseUserDialogEvent closes the dialog; true marks a submitted
            // report and false a cancel.
            Aggregator.GetEvent<PubSubEvent<ICloseUserDialogEvent>>().Publish(new CloseUserDialogEvent() { DialogResult = result });
        }

        private void CollectMetadata()
        {
            CollectNavigatedContextMetadata = new CollectNavigatedContextMetadata();
            // Metadata is read right after Publish, so only entries added during the publish call
            // reach Report; with none, Report stays null and ReportState stays 3.
            Aggregator.GetEvent<PubSubEvent<ICollectNavigatedContextMetadata>>().Publish(CollectNavigatedContextMetadata);
            if (CollectNavigatedContextMetadata.Metadata.Any())
                Report = string.Join(Environment.NewLine, CollectNavigatedContextMetadata.Metadata);
        }

        private void Initialize()
        {
            VersionLogs = new ObservableCollection<SYS_VersionLog>();
            SubmitCommand = new DelegateCommand(Submit);
            CancelCommand = new DelegateCommand(Cancel);
            ChooseAttachmentCommand = new DelegateCommand(ChooseAttachment);

            // Set before CollectMetadata, which moves it to 1 if metadata text lands in Report.
            ReportState = 3;
            CollectMetadata();
            LoadData();

        }

        private void LoadData()
        {
            DataService.ExecuteAsyncOperation(
                (dataService) => 
                {
                    // Rows are only displayed, so they are read without change tracking, newest
                    // H_CreationDate first.
                    return dataService.Context.SYS_VersionLog.AsNoTracking().OrderByDescending(x => x.H_CreationDate).ToList();
                },
                (result) =>
                {
                    // Completion callback: appends the loaded rows to the collection created in
                    // Initialize.
                    VersionLogs.AddNewRange(result.Result);
                },
                true,
                "Lade Versionshistorie...",
                "SOLVONEX.UI.Views.Dialogs.BugReportDialogViewVM.LoadData()");
        }

        private void OnReportChanged()
        {
            ReportState = string.IsNullOrWhiteSpace(Report) ? 3 : 1;
        }

        private void Submit()
        {
            // A blank report submits nothing and leaves the dialog open.
            if (!string.IsNullOrWhiteSpace(Report))
            {
                byte[] attachment = null;
                // Kept before the attachment note is appended, so restoring it on failure removes
                // the note and a retry does not append it twice.
                string originalReport = Report;
                try
                {
                    if (!string.IsNullOrWhiteSpace(AttachmentPath))
                    {
                        FileInfo file = new FileInfo(AttachmentPath);
                        if (file.Exists)
                        {
                            attachment = File.ReadAllBytes(AttachmentPath);
                            // Example: attaching shot.png of 2048 bytes appends "   (Anhang:
                            // shot.png Größe: 2048 Bytes)" to the stored text.
                            Report += "   (Anhang: " + file.Name + " Größe: " + attachment.Length + " Bytes)";
                        }
                    }
                    // Version and user are stored as null when no version is selected or
                    // CurrentUser is null; new reports start with bug state 1.
                    SYS_BugReport bugReport = new SYS_BugReport { Report = Report, ReportDate = DateTime.Now, SYS_VersionLogID = SelectedVersionLog?.SYS_VersionLogID, U_UserID= StatusService.CurrentUser?.U_UserID, Attachment= attachment, TY_SYS_BugStateID = 1 };
                    DataService.Context.SYS_BugReport.Add(bugReport);
                    // No callback is passed; CloseDialog follows as soon as SaveChanges returns,
                    // and an exception from reading or saving goes to the catch below.
                    DataService.SaveChanges(null, "Ihr Feedback wird hochgeladen. Vielen Dank!", "SOLVONEX.UI.Views.Dialogs.BugReportDialogViewVM.Submit()");
                    CloseDialog(true);
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Could not upload feedback");
                    // The dialog stays open with the original text when reading the attachment
                    // or queuing the report failed.
                    Report = originalReport;
                }
            }
        }

        #endregion Methods
    }
}
