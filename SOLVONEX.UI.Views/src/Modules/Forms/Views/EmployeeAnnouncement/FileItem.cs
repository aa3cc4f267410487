/*
 * Represents one file attachment of an employee: the select command opens a file dialog and
 * records the chosen file, and IsError reports whether the selected file type still needs a file.
 * IsError is recomputed on every read, so UpdateValidation must be called after Path, the file
 * type or the employee's citizenship changes, or bound views will not refresh it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using DevExpress.Mvvm;
using Microsoft.Win32;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.Forms.Views.EmployeeAnnouncement
{
    public class FileItem : Prism.Mvvm.BindableBase
    {
        private FileTypeItem _selectedFileType;
        private string _displayName = "Keine ausgewählt...";

        public FileItem(EmployeeItem parent)
        {
            Parent = parent;
            SelectFileCommand = new DelegateCommand(SelectFile);
        }

        public long FileSize { get; set; }

        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public DelegateCommand SelectFileCommand { get; }

        public EmployeeItem Parent { get; }

        public string FileName { get; set; }

        public string Path { get; set; }

        public FileTypeItem SelectedFileType
        {
            get => _selectedFileType;
            // Prism calls OnSelectedFileTypeChanged only when the value actually changes, and that
            // call re-raises IsError.
            set => SetProperty(ref _selectedFileType, value, OnSelectedFileTypeChanged);
        }

        public bool IsError => EvaluateError();

        /// <summary>
        /// Read from the employee's parent on every access rather than stored in this item.
        /// </summary>
        public ObservableCollection<FileTypeItem> FileTypes => Parent.Parent.FileTypes;

        private void SelectFile()
        {
            var dialog = new OpenFileDialog
            {
                Filter = "Alle Dateien|*.*",
                FilterIndex = 0,
                Title = "Bitte wählen Sie die Datei aus, die Sie mit der Sofortmeldung übermitteln wollen.",
                ValidateNames = true,
                Multiselect = false,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
            };

            if (dialog.ShowDialog() == true)
            {
                FileInfo file = new(dialog.FileName);

                // A cancelled dialog or a missing file leaves all previous values untouched.
                if (file.Exists)
                {
                    // Converts bytes to megabytes with two decimals, e.g. 3,145,728 bytes gives
                    // "scan.pdf (3.00 MB)". Only DisplayName raises a change notification; the
                    // other three are plain properties.
                    DisplayName = $"{file.Name} ({file.Length / 1024.0 / 1024.0:F2} MB)";
                    FileSize = file.Length;
                    FileName = file.Name;
                    Path = file.FullName;
                    UpdateValidation();
                }
            }
        }

        private void OnSelectedFileTypeChanged()
        {
            UpdateValidation();
        }

        /// <summary>
        /// No file type selected, or any type other than these three, never counts as an error.
        /// </summary>
        private bool EvaluateError()
        {
            // An ID card is always required; visa or visa addition only for non-German citizens.
            return SelectedFileType?.FileType switch
            {
                FileType.IdCard => string.IsNullOrWhiteSpace(Path),
                FileType.Visa or
                FileType.VisaAddition => string.IsNullOrWhiteSpace(Path) && !Parent.IsGermanCitizenship,
                _ => false,
            };
        }

        public void UpdateValidation()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsError)));
        }
    }
}
