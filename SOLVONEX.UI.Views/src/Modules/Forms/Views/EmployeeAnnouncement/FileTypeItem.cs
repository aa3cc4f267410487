/*
 * File-type lookup entry whose numeric Id is cast straight to FileType.
 */
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.Forms.Views.EmployeeAnnouncement
{
    public class FileTypeItem : BindableBase
    {
        public short Id { get; set; }

        public string? Name { get; set; }

        public FileType FileType => (FileType)Id;
    }
}
