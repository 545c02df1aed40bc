using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Common.Core
{
    /// <summary>
    /// One entry of Products.json.
    /// </summary>
    public class ProductModel
    {
        /// <summary>
        /// Texts by culture name, e.g. "en-US".
        /// </summary>
        public Dictionary<string, ProductInformationModel> MultiLanguageDictionary { get; set; }

        /// <summary>
        /// The product's store address.
        /// </summary>
        public string ProductHyperLink { get; set; }

        /// <summary>
        /// Absolute URI of the product's image, e.g. a pack URI of a Resource in the app.
        /// </summary>
        public string ThumbUri { get; set; }

        /// <summary>
        /// The image at ThumbUri.
        /// </summary>
        public BitmapSource ThumbBitmapSource
        {
            get { return new BitmapImage(new Uri(ThumbUri)); }
        }
    }

    /// <summary>
    /// A product's texts in one language.
    /// </summary>
    public class ProductInformationModel
    {
        /// <summary>
        /// The product's name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// A short description.
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// A product as the More panel shows it.
    /// </summary>
    public class Product
    {
        /// <summary>
        /// The product's name.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// A short description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The product's store address.
        /// </summary>
        public string StoreAddresss { get; set; }

        /// <summary>
        /// The product's image.
        /// </summary>
        public ImageSource Image { get; set; }
    }

    /// <summary>
    /// The More panel's heading.
    /// </summary>
    public class TitleModel
    {
        /// <summary>
        /// The heading text.
        /// </summary>
        public string Title { get; set; }
    }

    /// <summary>
    /// Texts for the More panel.
    /// </summary>
    public static class ProductService
    {
        /// <summary>
        /// The heading in a language ("zh" gives Chinese, anything else English).
        /// </summary>
        public static TitleModel GetTitleModel(string language)
        {
            return new TitleModel { Title = language == "zh" ? "更多产品" : "More products" };
        }
    }
}
