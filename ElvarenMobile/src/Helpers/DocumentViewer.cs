using Xamarin.Essentials;

namespace Elvaren.Mobile.Helpers
{
    /// <summary>
    /// Shows a downloaded document in the device's viewer without waiting for it to close.
    /// </summary>
    public static class DocumentViewer
    {
        public static void ShowDocumentFile(string path)
        {
            _ = Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(path) });
        }
    }
}
