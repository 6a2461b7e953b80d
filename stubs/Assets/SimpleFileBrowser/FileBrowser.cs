// Stand-in for the SimpleFileBrowser engine asset: the dialog answers at once with the path(s) the host set.
namespace SimpleFileBrowser
{
    public class FileBrowser
    {
        public delegate void OnSuccess(string[] paths);
        public delegate void OnCancel();
        public enum PickMode { Files = 0, Folders = 1, FilesAndFolders = 2 }

        public class Filter
        {
            public Filter(string name, params string[] extensions) { }
        }

        // What the user picks in the next dialog (set by the host or a test); none means the dialog is cancelled.
        public static string[] StandInNextPaths;

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters) { }

        public static bool SetDefaultFilter(string defaultFilter) { return true; }

        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode = PickMode.Files, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Load", string loadButtonText = "Select")
        {
            string[] paths = StandInNextPaths;
            StandInNextPaths = null;
            if (paths == null || paths.Length == 0) onCancel?.Invoke();
            else onSuccess?.Invoke(paths);
            return true;
        }
    }
}
