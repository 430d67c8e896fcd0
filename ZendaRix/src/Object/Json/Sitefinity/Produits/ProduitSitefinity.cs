/*
 * Product record holding a barcode, a title, a packaging quantity and thumbnail images, all as
 * plain text properties.
 */
using System.Collections.Generic;

namespace Console_ProductsStocks.Object.Sitefinity
{
    public class ProduitSitefinity
    {
        public string Code_Barre { get; set; }
        public string Title { get; set; }
        /** Quantité par conditionnement, ex. "2,5" */
        public string Conditionnement { get; set; }
        /// <summary>
        /// Starts as an empty list, so a product built without images has a Count of 0 rather than
        /// null.
        /// </summary>
        public List<ImageProduit> Images { get; set; } = new List<ImageProduit>();
    }

    public class ImageProduit
    {
        public string ThumbnailUrl { get; set; }
    }
}
