// Stand-in for Windows Script Host's shortcut object (IWshRuntimeLibrary, a COM part of Windows that is not
// rebuilt here): Save() writes the shortcut's fields as text to the shortcut's path, not a real .lnk file.
namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string Arguments { get; set; }
        void Save();
    }

    public class WshShellClass
    {
        public object CreateShortcut(string pathLink) => new WshShortcut { FullName = pathLink };

        private class WshShortcut : IWshShortcut
        {
            public string FullName;
            public string TargetPath { get; set; }
            public string WorkingDirectory { get; set; }
            public int WindowStyle { get; set; }
            public string Description { get; set; }
            public string Arguments { get; set; }

            public void Save() => System.IO.File.WriteAllLines(FullName, new[]
            {
                "TargetPath=" + TargetPath, "WorkingDirectory=" + WorkingDirectory, "WindowStyle=" + WindowStyle,
                "Description=" + Description, "Arguments=" + Arguments,
            });
        }
    }
}
