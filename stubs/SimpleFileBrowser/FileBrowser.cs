// Small replacement for the SimpleFileBrowser plug-in: a console dialog that reads the picked path from
// standard input.
using System;
using System.Linq;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        private static Filter[] filters = new Filter[0];
        private static string defaultFilter;

        public delegate void OnSuccess(string[] paths);

        public delegate void OnCancel();

        public enum PickMode
        {
            Files
        }

        public class Filter
        {
            public readonly string name;
            public readonly string[] extensions;

            public Filter(string name, params string[] extensions)
            {
                this.name = name;
                this.extensions = extensions;
            }
        }

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters)
        {
            FileBrowser.filters = showAllFilesFilter ? filters.Append(new Filter("All Files", ".*")).ToArray() : filters;
        }

        public static void SetDefaultFilter(string defaultFilter)
        {
            FileBrowser.defaultFilter = defaultFilter;
        }

        /// <summary>
        /// Unlike the plug-in's on-screen dialog, this blocks on standard input and calls onCancel
        /// or onSuccess before returning; pickMode, allowMultiSelection, initialPath and
        /// initialFilename are ignored.
        /// </summary>
        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode, bool allowMultiSelection, string initialPath, string initialFilename, string title, string loadButtonText)
        {
            Console.WriteLine(title);

            foreach (Filter filter in filters)
                Console.WriteLine($"  {filter.name}: {string.Join(" ", filter.extensions)}{(filter.extensions.Contains(defaultFilter) ? " (default " + defaultFilter + ")" : "")}");

            Console.Write(loadButtonText + " path: ");
            string path = Console.ReadLine();

            if (string.IsNullOrEmpty(path))
                onCancel?.Invoke();
            else
                onSuccess?.Invoke(new[] { path });

            return true;
        }
    }
}
