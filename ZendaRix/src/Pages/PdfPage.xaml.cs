/*
 * Downloads a PDF from a URL and shows it in a page with save/share, print and back buttons. The
 * constructor derives a document name from the URL and then queues the download on the main
 * thread. DownloadPdfStream appends identity and credential query parameters, and GetContentLayout
 * builds the layout around the returned stream. GetContentPdfViewer wires the two field buttons to
 * the viewer and the stream, so the buttons are only active once a download has succeeded.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using ZendaRix.Object;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRix.Pages
{
    public partial class PdfPage : ContentPage
    {
        ImageButton btnPrint;
        ImageButton btnSave;
        /// <summary>
        /// Base name without extension, used as the print job name and the shared file name;
        /// "Document" is the fallback when the URL yields nothing better.
        /// </summary>
        string nameDocument = "Document";

        /// <summary>
        /// The page hides the navigation back button, so leaving it relies on the "Retour" button
        /// built in GetContentLayout.
        /// </summary>
        public PdfPage(string urlPdf)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            //ajout indicator activity
            loadingView.TextColor = WebViewConfig.AnimationColor;
            loadingView.AnimationType = WebViewConfig.AnimationTypes;
            loadingView.Duration = (float)WebViewConfig.AnimationDuration;

            btnSave = new ImageButton()
            {
                Source = "download",
                BackgroundColor = ColorAppli.Color1,
                CornerRadius = 3,
                Margin = new Thickness(3, 3, 3, 3),
                Padding = new Thickness(10, 10, 10, 10)
            };

            btnPrint = new ImageButton()
            {
                Source = Device.RuntimePlatform == "Android" ? "download_print" : "print",
                BackgroundColor = ColorAppli.Color1,
                CornerRadius = 3,
                Margin = new Thickness(3, 3, 3, 3),
                Padding = new Thickness(10, 10, 10, 10)
            };
            try
            {
                // Example: "/files/report.pdf?DocumentFileName=dir/Invoice.pdf" splits into the
                // path "/files/report.pdf" and the query "DocumentFileName=dir/Invoice.pdf".
                string[] split = urlPdf.Split('?');
                nameDocument = "Document";
                if (split.Length>1)
                {
                    // Only the text between the first and second '?' is parsed; ParseQueryString
                    // also URL-decodes the values.
                    var queryDictionary = System.Web.HttpUtility.ParseQueryString(urlPdf.Split('?')[1]);
                    if (queryDictionary.AllKeys.Contains("DocumentFileName"))
                    {
                        var fileName = queryDictionary.Get("DocumentFileName");
                        // Keeps the last path segment and cuts at its first dot, so
                        // "dir/Invoice.pdf" gives "Invoice" and "a.b.pdf" gives "a".
                        nameDocument = fileName.Split('/').Last().Split('.').First();
                    }
                }
                // Runs when there was no query, no DocumentFileName key, or that key produced
                // exactly "Document". In those cases the name comes from the URL path, so
                // "/files/report.pdf" gives "report".
                if(nameDocument == "Document")
                {
                    nameDocument = split[0].Split('/').Last().Split('.').First();
                }
            }
            catch (Exception e)
            {
                // Any parsing exception falls back to the default name, so the download below
                // still runs.
                nameDocument = "Document";
            }

            // The download is awaited here rather than in the constructor. Content is replaced
            // only on success, so on failure the XAML content with the loading indicator stays and
            // an alert is shown.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var streamPdf = await DownloadPdfStream(urlPdf);
                    Content = GetContentLayout(streamPdf);
                }
                catch (Exception)
                {
                    await DisplayAlert("Erreur", "Votre connexion ne permet pas l'accès à ce service.", "Ok");
                }
            });

        }
        /// <summary>
        /// The caller must have initialised the static login state, since LoginPage.userLogin is
        /// read on every path. Any exception, including a non-success status, reaches the
        /// constructor's catch.
        /// </summary>
        private async Task<Stream> DownloadPdfStream(string URL)
        {
            using HttpClient httpClient = new HttpClient();
            // The first added parameter uses "?" only when the URL has no query yet. Later
            // parameters can always use "&" because IdTiers has just been appended.
            string separator = URL.Contains("?") ? "&" : "?";
            // ATC and administrative users fetch on behalf of the selected user when one is set.
            // Everyone else always uses their own login ID.
            if(LoginPage.userType == UserType.ATC || LoginPage.userType == UserType.Administratifs)
            {
                if (MasterPage.userEnTantQueSelected != null)
                {
                    URL = URL + separator + "IdTiers=" + MasterPage.userEnTantQueSelected.ID;
                }
                else
                {
                    URL = URL + separator + "IdTiers=" + LoginPage.userLogin.ID;
                }
            }
            else
            {
                URL = URL + separator + "IdTiers=" + LoginPage.userLogin.ID;
            }
                        
            URL = URL + "&CodeExtranet=" + HttpUtility.UrlEncode(WebViewLogin.scsCodeExtranet);
            URL = URL + "&Pwd=" + HttpUtility.UrlEncode(WebViewLogin.scsPwd);
            URL = URL + "&CustomerName=" + LoginPage.CustomerName;
            HttpResponseMessage response = await httpClient.GetAsync(URL);
            // A 302 response is followed once to its Location. A second redirect, or any other
            // non-2xx status, makes EnsureSuccessStatusCode throw.
            if (response.StatusCode == HttpStatusCode.Found)
            {
                response = await httpClient.GetAsync(response.Headers.Location.AbsoluteUri);
            }
            response.EnsureSuccessStatusCode();
            var stream = await response.Content.ReadAsStreamAsync();
            return stream;
        }

        /// <summary>
        /// The same stream is given to the viewer and to the save handler. The Toolbar is disabled,
        /// so printing and saving only go through the custom buttons.
        /// </summary>
        private SfPdfViewer GetContentPdfViewer(Stream streamPdf)
        {
            SfPdfViewer pdf = new SfPdfViewer();
            pdf.Toolbar.Enabled = false;
            pdf.LoadDocument(streamPdf);
            
            
            // Handlers are attached to the field buttons each time this method runs;
            // GetContentLayout calls it once per successful download.
            btnPrint.Clicked += (sender, args) =>
            {
                pdf.Print(nameDocument);
            };
            btnSave.Clicked += async (sender, args) =>
            {
                // The platform IShare service turns the stream into a file path under
                // nameDocument, and SharePdf then opens the system share sheet for that path.
                await SharePdf(DependencyService.Get<IShare>().Share(streamPdf, nameDocument));
            };
            return pdf;
        }
        public async Task SharePdf(string path)
        {
            await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
            {
                Title = "Partager",
                File = new ShareFile(path)
            });
        }

        /// <summary>
        /// Places the viewer in the top 90% of the page and a button bar in the bottom 10%.
        /// </summary>
        private Layout GetContentLayout(Stream streamPdf)
        {
            RelativeLayout layout = new RelativeLayout();

            Button btnNavigation = new Button()
            {
                Text = "Retour",
                TextColor = Color.White,
                BackgroundColor = ColorAppli.Color1,
                CornerRadius = 3,
                WidthRequest = 240,
                Margin =new Thickness(0,3,0,3)
            };

            btnNavigation.Clicked += (sender, args) =>
            {
                MainPage.CloseSpecificPage();
            };
            RelativeLayout layoutHeader = new RelativeLayout();


            // The save button is a square as tall as the bar, at the left edge. For a 400×50 bar
            // it spans x 0–50.
            layoutHeader.Children.Add(btnSave,
                           Constraint.RelativeToParent((parent) =>
                           {
                               return parent.X;
                           }),
                           Constraint.RelativeToParent((parent) =>
                           {
                               return 0;
                           }),
                           Constraint.RelativeToParent((parent) =>
                           {
                               return parent.Height;
                           }),
                           Constraint.RelativeToParent((parent) =>
                           {
                               return parent.Height;
                           }));

            // The back button fills the space between the two squares: x = H, width = W − 2H. For
            // 400×50 it spans 50–350.
            layoutHeader.Children.Add(btnNavigation,
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Height;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return 0;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Width - parent.Height * 2;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Height;
                }));
            // The print button is a square at the right edge. For 400×50 it spans 350–400.
            layoutHeader.Children.Add(btnPrint,
                            Constraint.RelativeToParent((parent) =>
                            {
                                return parent.Width - parent.Height;
                            }),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return 0;
                            }),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return parent.Height;
                            }),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return parent.Height;
                            }));

            // The viewer is created here, which also wires the save and print buttons before the
            // layout is returned.
            layout.Children.Add(GetContentPdfViewer(streamPdf),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return parent.X;
                            }),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return parent.Y;
                            }),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return parent.Width;
                            }),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return parent.Height * 0.9;
                            }));
            layout.Children.Add(layoutHeader,
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.X;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    // Top of the bar equals the viewer's height, so the two regions meet without
                    // overlapping.
                    return parent.Height * 0.9;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Width;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Height*0.1;
                }));
            return layout;
        }
    }
}
