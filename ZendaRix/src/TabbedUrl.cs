/*
 * Plain holder for a tab's title, icon image source and URL.
 */
namespace ZendaRix
{
    public class TabbedUrl
    {
        public string Title { get; set; }
        public string IconImageSource { get; set; }
        public string Url { get; set; }
    }
}
