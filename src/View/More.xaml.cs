/*
 * Handles the secondary "more" page. The back button hides it by clearing
 * App.Locator.Main.ShowMore, which Title sets to show it. The other buttons build a target from
 * their Tag and Content and open it with Process.Start.
 */
using Common.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GIF.Client.View
{
    /// <summary>
    /// More.xaml 的交互逻辑
    /// </summary>
    public partial class More : UserControl
    {

        #region Init
        public More()
        {
            InitializeComponent();
          
        }

        private void ListDaily_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {

        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            App.Locator.Main.ShowMore = false;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
           Button btn = sender as Button;
            // The Tag supplies the prefix and the Content supplies the suffix.
            string url=string.Format("{0}{1}",btn.Tag,btn.Content);
            System.Diagnostics.Process.Start(url);
        }

        #endregion


        private void Button_Click1(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            string url = string.Format("{0}{1}", btn.Tag, btn.Content);
            // For any UI language other than zh-cn (compared case-insensitively), every "_cn" in
            // the target becomes "_en", so "page_cn" becomes "page_en".
            if (LanguageHelper.Getlanguage.ToLower() != "zh-cn")
            {
               url= url.Replace("_cn", "_en");
            } 
            System.Diagnostics.Process.Start(url);
        }
    }
}
