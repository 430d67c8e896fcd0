// Stand-in for Xamarin.Essentials.Share: records the last request so the phone can show the share sheet.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Share
    {
        // Device output: the last share sheet opened (null until one is).
        public static ShareFileRequest LastRequest { get; set; }

        public static Task RequestAsync(ShareFileRequest request)
        {
            LastRequest = request;
            return Task.CompletedTask;
        }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }
}
