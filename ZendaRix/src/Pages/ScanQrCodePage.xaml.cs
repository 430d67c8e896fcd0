/*
 * Runs a barcode scanning session: each accepted scan is matched against a product catalogue
 * loaded once at construction, and a confirmation panel then shows the product with a quantity
 * stepper. The waitValid flag gates the scanner. The scan handler sets it, and only the Valid or
 * Cancel button clears it, so one scan is handled at a time. Valid adds or replaces an entry in an
 * observable list bound to the list view. Finish encodes that list as ID,quantity pairs in a query
 * string and opens a web view page.
 */
using ZendaRix.Object.StyleAppli;
using ZendaRix.Object.Json.Sitefinity;
using Console_ProductsStocks.Object.Sitefinity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZendaRix.Object.Json.Sitefinity.Produits;

namespace ZendaRix.Pages
{
    public partial class ScanQrCodePage : ContentPage
    {
        /// <summary>
        /// While true, later scan results are ignored, so resultScan and the panel stay tied to the
        /// scan awaiting confirmation.
        /// </summary>
        private bool waitValid = false;
        /// <summary>
        /// Given by the caller; only used as the searchId parameter of the URL built in
        /// btnFinish_Clicked.
        /// </summary>
        private int searchId;

        /// <summary>
        /// Loaded once in the constructor; every barcode lookup scans it linearly.
        /// </summary>
        private List<ProduitSitefinity> produitsSitefinity;

        /// <summary>
        /// One scanned line. ID holds the product's barcode rather than a catalogue id, Number is
        /// the chosen quantity and Conditionnement the stepper increment.
        /// </summary>
        public class ProduitScan
        {
            public string ID { get; set; }
            public string Name { get; set; }
            public double Number { get; set; }
            public double Conditionnement { get; set; }

            public string ListItem
            {
                // Formats with the current culture, so under a French culture 2.5 shows as "2,5".
                get { return Number.ToString() ?? ""; }
            }

            public List<ImageProduit> Images { get; set; }
            public string UrlImage
            {
                get
                {
                    // Images must be non-null here; an empty list falls back to the Scan_Produit
                    // image name.
                    if (Images.Count > 0)
                        return Images[0].ThumbnailUrl;

                    return "Scan_Produit";
                }
            }

        }

        /// <summary>
        /// Bound as ItemsSource below, so Add and Remove update the list view directly. Valid
        /// replaces existing entries, so each ID appears at most once.
        /// </summary>
        private ObservableCollection<ProduitScan> dataScanIdList = new ObservableCollection<ProduitScan>();

        /// <summary>
        /// Text of the last accepted scan. btnValid_Clicked looks it up again rather than reusing
        /// the displayed product.
        /// </summary>
        string resultScan = "Aucun";

        public ScanQrCodePage(int searchId)
        {
            this.searchId = searchId;
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            produitsSitefinity = new ProduitsSitefinityJson().GetAllProduitsSitefinity();
            ButtonAppli.SetUpButton1(btnFinish);

            lstProducts.ItemsSource = dataScanIdList;

            // UI changes in this handler are marshalled with Device.BeginInvokeOnMainThread; the
            // lookups run before that, on whatever thread raised the event.
            scannerView.OnScanResult += (result) =>
                                            {

                                                if (!waitValid)
                                                {
                                                    waitValid = true;

                                                    resultScan = result.Text;
                                                    ProduitScan produitScanExist = GetProduitScanWithCodeBarreId(resultScan);

                                                    ProduitScan produitScanDejaScan;

                                                    if (produitScanExist != null)
                                                    {
                                                        produitScanDejaScan = GetProduitWithId(produitScanExist.ID);

                                                        Device.BeginInvokeOnMainThread(() =>
                                                        {
                                                            boxContentValid.IsVisible = true;
                                                            contentValid.IsVisible = true;
                                                            numProduct.IsVisible = true;
                                                            // Makes the stepper move in pack units. For example,
                                                            // Conditionnement 6 steps 6, 12, 18.
                                                            numProduct.StepValue = produitScanExist.Conditionnement;
                                                            lblValid.Text = produitScanExist.Name;
                                                            imgProduct.Source = produitScanExist.UrlImage;
                                                            if (produitScanExist.Images.Count > 0)
                                                                imgProduct.Source = produitScanExist.Images[0].ThumbnailUrl;
                                                            else
                                                                imgProduct.Source = "Scan_Produit";

                                                            // A new product starts at one pack. A product
                                                            // already in the list shows its stored quantity,
                                                            // which Valid will overwrite rather than add to.
                                                            if (produitScanDejaScan == null)
                                                            {
                                                                contentDejaScan.IsVisible = false;
                                                                numProduct.Value = produitScanExist.Conditionnement;
                                                                Vibration.Vibrate(TimeSpan.FromSeconds(0.5));
                                                            }
                                                            else
                                                            {
                                                                contentDejaScan.IsVisible = true;
                                                                contentDejaScan_Label.Text = "ARTICLE DÉJÀ SCANNÉ";
                                                                numProduct.Value = produitScanDejaScan.Number;
                                                                Vibration.Vibrate(TimeSpan.FromSeconds(0.3));
                                                                // Blocks the main thread for half a second between
                                                                // two vibrations, giving a double buzz that sets
                                                                // this case apart from the single buzz above.
                                                                Task.Delay(500).Wait();
                                                                Vibration.Vibrate(TimeSpan.FromSeconds(0.3));
                                                            }

                                                        });
                                                    }
                                                    else
                                                    {
                                                        // Unknown barcode: the stepper is hidden and
                                                        // waitValid stays true. A later Valid then finds no
                                                        // product and only hides the panel.
                                                        Device.BeginInvokeOnMainThread(() =>
                                                        {
                                                            boxContentValid.IsVisible = true;
                                                            contentValid.IsVisible = true;
                                                            contentDejaScan.IsVisible = true;
                                                            contentDejaScan_Label.Text = "ARTICLE INTROUVABLE";
                                                            numProduct.IsVisible = false;
                                                            lblValid.Text = "???";

                                                            Vibration.Vibrate(TimeSpan.FromSeconds(0.5));
                                                            Task.Delay(500).Wait();
                                                            Vibration.Vibrate(TimeSpan.FromSeconds(0.5));
                                                        });
                                                    }
                                                }
                                            };
        }

        /// <summary>
        /// Confirms the pending scan using the stepper value, then scrolls to the confirmed entry
        /// and hides the panel.
        /// </summary>
        private void btnValid_Clicked(object sender, EventArgs e)
        {
            ProduitScan scan = GetProduitScanWithCodeBarreId(resultScan);

            if (scan != null)
            {
                ProduitScan produitExist = GetProduitWithId(scan.ID);

                if (produitExist == null)
                {
                    // The quantity goes through a ToString/Parse round trip in the current
                    // culture. Conditionnement is not copied, so stored entries keep 0 there.
                    dataScanIdList.Add(new ProduitScan
                    {
                        ID = scan.ID,
                        Name = scan.Name,
                        Number = Double.Parse(numProduct.Value.ToString()),
                        Images = scan.Images
                    });
                }
                else
                {
                    // Removing and re-adding moves the entry to the end, e.g. [A,B,C] with A
                    // rescanned becomes [B,C,A]. This is why the last element is always the
                    // confirmed item.
                    dataScanIdList.Remove(produitExist);
                    dataScanIdList.Add(new ProduitScan
                    {
                        ID = produitExist.ID,
                        Name = produitExist.Name,
                        Number = Double.Parse(numProduct.Value.ToString()),
                        Images = produitExist.Images
                    });
                }

                ProduitScan target = dataScanIdList[dataScanIdList.Count - 1];

                Device.BeginInvokeOnMainThread(() =>
                {
                    lstProducts.ScrollTo(target, ScrollToPosition.Start, false);
                    boxContentValid.IsVisible = false;
                    contentValid.IsVisible = false;
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    boxContentValid.IsVisible = false;
                    contentValid.IsVisible = false;
                });
            }
            // Cleared on both paths so the scanner accepts the next code.
            waitValid = false;
        }

        private ProduitScan GetProduitScanWithCodeBarreId (string code_barre)
        {
            foreach (ProduitSitefinity produit in produitsSitefinity)
            {
                // Comma becomes a dot before an invariant parse, so "1,5" gives 1.5. The parse
                // runs for every product up to the match, so a malformed value earlier in the
                // catalogue throws FormatException.
                double conditionnement = Double.Parse(produit.Conditionnement.Replace(',', '.'), CultureInfo.InvariantCulture);

                // The match is returned with Number 1; the caller sets the real quantity from the
                // stepper.
                if (produit.Code_Barre == code_barre)
                    return new ProduitScan
                    {
                        ID = produit.Code_Barre,
                        Name = produit.Title,
                        Number = 1,
                        Conditionnement = conditionnement,
                        Images = produit.Images
                    };
            }
            return null;
        }

        /// <summary>
        /// Linear search of the scanned list; returns the first entry with that ID, or null.
        /// </summary>
        private ProduitScan GetProduitWithId (string id)
        {
            foreach (ProduitScan produit in dataScanIdList)
            {
                if (produit.ID == id)
                    return produit;
            }
            return null;
        }

        /// <summary>
        /// Discards the pending scan and resumes scanning. resultScan is left as is until the next
        /// scan overwrites it.
        /// </summary>
        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                boxContentValid.IsVisible = false;
                contentValid.IsVisible = false;
            });
            waitValid = false;
        }

        private void btnFinish_Clicked(object sender, EventArgs e)
        {
            // Builds "ID,qty;ID,qty" with invariant formatting and the decimal point replaced by
            // 'V'. For example, IDs 123 with quantity 2 and 456 with 1.5 give "123,2;456,1V5". An
            // empty list gives an empty string.
            string queryListProducts = "";

            foreach (ProduitScan produit in dataScanIdList)
            {
                queryListProducts += produit.ID + "," + produit.Number.ToString(CultureInfo.InvariantCulture).Replace('.', 'V') + ";";
            }
            // Drops the separator left after the last pair.
            queryListProducts = queryListProducts.TrimEnd(';');

            Device.BeginInvokeOnMainThread(() =>
            {
                // Closes this page, then opens a web view on the configured path, passing the
                // product list and searchId as query parameters.
                MainPage.CloseSpecificPage();
                MainPage.OpenOtherPage(new WebViewPage(true, PCLAppConfig.ConfigurationManager.AppSettings["BackECommercePath_WidgetCommandeRapide"] + "?indexCatalogue=produits&wordsMode=0&searchQuery=" + queryListProducts + "&searchId=" + searchId.ToString(), false, true, null, null, true), MasterPage.activePageName);
            });
        }

        /// <summary>
        /// Tapping a row does nothing; rows are removed only through deleteRow_Clicked.
        /// </summary>
        private void lstProducts_ItemTapped (object sender, ItemTappedEventArgs e)
        {
        }

        private void deleteRow_Clicked (object sender, EventArgs e)
        {
            string id;
            // The row id travels as CommandParameter: on an Image's first tap gesture on Android,
            // and on a Button on iOS. On other platforms the id is empty, so nothing is removed
            // unless an entry has an empty ID.
            if (Device.RuntimePlatform == Device.Android)
                id = ((TapGestureRecognizer)((Image) sender).GestureRecognizers[0]).CommandParameter.ToString();
            else if (Device.RuntimePlatform == Device.iOS)
                id = ((Button)sender).CommandParameter.ToString();
            else
                id = "";

            ProduitScan produit = GetProduitWithId(id);

            // An unknown id leaves the list unchanged.
            if (produit != null)
            {
                dataScanIdList.Remove(produit);
            }
        }
    }
}
