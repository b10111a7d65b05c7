// Stands in for the Windows API Code Pack's file dialogs (Microsoft.WindowsAPICodePack.Dialogs),
// which no package registry here serves. It holds only the members this program calls, and
// hands the picking itself on to WPF's own dialogs.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonFileDialogFilter
    {
        internal readonly string Filter;

        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            // The callers pass one extension, as ".zip" or as "*.ogg"; both become a "*.ext" pattern.
            string pattern = "*." + extensionList.TrimStart('*', '.');
            Filter = displayName + " (" + pattern + ")|" + pattern;
        }
    }

    public class CommonOpenFileDialog
    {
        public List<CommonFileDialogFilter> Filters { get; } = new List<CommonFileDialogFilter>();
        public string DefaultDirectory { get; set; }
        public bool IsFolderPicker { get; set; }
        public string Title { get; set; }
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            return ShowDialog(null);
        }

        public CommonFileDialogResult ShowDialog(Window owner)
        {
            CommonItemDialog dialog = IsFolderPicker
                ? new OpenFolderDialog()
                : new OpenFileDialog { Filter = string.Join("|", Filters.Select(filter => filter.Filter)) };
            dialog.DefaultDirectory = DefaultDirectory;
            dialog.Title = Title;

            bool? picked = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
            if (picked != true)
            {
                return CommonFileDialogResult.Cancel;
            }

            FileName = dialog is OpenFolderDialog folderDialog ? folderDialog.FolderName : ((OpenFileDialog)dialog).FileName;
            return CommonFileDialogResult.Ok;
        }
    }
}
