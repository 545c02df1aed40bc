/*
 * Supplies the main window's content and the "more products" list. The constructor sets Content to
 * a lazily created Main view, which other view models reach through App.Locator.Main.Content to
 * find the drawing canvas. OtherProducts is built on first read from Products.json in the
 * application folder. Each entry is shown in the current language, or in English when that
 * language is missing.
 */
using System;
using GalaSoft.MvvmLight;
using FactoryControl;
using System.Windows;
using System.Windows.Controls;
using GIF.Client.View;
using System.Windows.Shapes;
using Path = System.IO.Path;
using System.IO;
using Newtonsoft.Json;
using Common.Core;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace GIF.Client.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class MainViewModel : ViewModelBase
    {



        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel()
        {
            // The field is still null at construction, so Content starts as the Main view;
            // assigning the field directly raises no change notification.
            if (content == null)
            {
                content = this.GetMain;
            }
        }

        /// <summary>
        /// The main window, set by its constructor.
        /// </summary>
        public MainWindow ThisWindow { get; set; }

        Main getMain;
        public Main GetMain
        {
            get
            {
                // The Main view is created once and the same instance is returned on each later
                // read.
                if (getMain == null)
                {
                    getMain = new Main();
                }
                return getMain;
            }
        }




        private ContentControl content;
        public ContentControl Content
        {
            get { return content; }
            set { Set(ref content, value); }
        }



        bool showMore = false;
        public bool ShowMore
        {
            get { return showMore; }
            set { Set(ref showMore, value); }
        }

        bool showRemind = false;
        public bool ShowRemind
        {
            get { return showRemind; }
            set { Set(ref showRemind, value); }
        }


        #region 更多产品

        ObservableCollection<Product> otherProducts;


        public ObservableCollection<Product> OtherProducts
        {
            get
            {
                // The first read triggers loading, which assigns through the setter; setting the
                // property to null makes the next read load again.
                if (otherProducts == null)
                {
                    InitLoadOtherProducts();
                }

                return otherProducts;
            }
            set { Set(ref otherProducts, value); }
        }

        TitleModel titleModel;
        public TitleModel TitleModel
        {
            get { return titleModel; }
            set { Set(ref titleModel, value); }
        }

        /// <summary>
        /// 初始加载
        /// </summary>
        public void InitLoadOtherProducts()
        {
            // The file is read and parsed synchronously on each load; exceptions from reading or
            // parsing propagate out of the OtherProducts getter.
            List<ProductModel> productModels = JsonConvert.DeserializeObject<List<ProductModel>>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Products.json")));
            string currentLang = LanguageHelper.GetLanguage(LanguageHelper.Getlanguage);
            // The title is fetched with the short language value, before it is mapped to a full
            // culture name below.
            TitleModel = ProductService.GetTitleModel(currentLang);
            // For a value such as "ja", the prefix search selects "ja-JP"; list order decides
            // which entry wins when several share a prefix.
            List<string> langs = new List<string> { "zh-CN", "ja-JP", "ko-KR", "ru-RU", "fr-FR", "de-DE", "th-TH", "vi-VN", "es-ES", "pt-PT", "en-US" };
            // Maps the app's language to a full culture name by prefix; with no match each product
            // falls back to its "en-US" entry.
            currentLang = langs.Find(item => item.StartsWith(currentLang)) ?? "en-US";
            var tmps = new List<Product>();
            foreach (var item in productModels)
            {

                ProductInformationModel productInformationModel = null;
                //如果包含当前语言就使用当前语言的文本
                if (item.MultiLanguageDictionary.Keys.Contains(currentLang))
                {
                    productInformationModel = item.MultiLanguageDictionary[currentLang];
                }
                else
                {
                    //否则使用英文的文本
                    productInformationModel = item.MultiLanguageDictionary["en-US"];
                }


                // Only title and description vary by language; the store link and thumbnail come
                // from the product entry itself.
                tmps.Add(new Product { Title = productInformationModel.DisplayName, Description = productInformationModel.Description, StoreAddresss = item.ProductHyperLink, Image = item.ThumbBitmapSource });

            }
            // The whole collection is replaced through the setter, so bindings see the new list
            // through change notification.
            OtherProducts = new ObservableCollection<Product>(tmps);
        }



        #endregion

    }
}
