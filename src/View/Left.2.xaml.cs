using FactoryControl;
using System.Windows;
using System.Windows.Controls;

namespace GIF.Client.View
{
    /// <summary>
    /// Left.xaml 的交互逻辑
    /// </summary>
    public partial class Left : UserControl
    {
        private double width = 56;
        private double maxWidth = 80;

        public Left()
        {
            InitializeComponent();
            this.SizeChanged += Left_SizeChanged;

        }

        private void Left_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Widths at or below 56 keep multi at 1. Above that, scale equals ActualWidth because
            // the 24 cancels maxWidth - width, and nothing caps it at 80. At 80 wide, multi is
            // about 1.43 and a 32 button becomes about 46.
            double scale = this.ActualWidth > width ? (this.ActualWidth - width) / (maxWidth - width) * 24 + width : width;
            double multi = scale / width;

            btnAdd.Width = 32 * multi;
            btnAdd.Height = 32 * multi;
            btnAdd.WidthValue = 22 * multi;
            btnAdd.HeightValue = 22 * multi;


            btnText.Width = 32 * multi;
            btnText.Height = 32 * multi;
            btnText.WidthValue = 20 * multi;
            btnText.HeightValue = 20 * multi;


            btnCrop.Width = 32 * multi;
            btnCrop.Height = 32 * multi;
            btnCrop.WidthValue = 24 * multi;
            btnCrop.HeightValue = 24 * multi;


            btnSpeed.Width = 32 * multi;
            btnSpeed.Height = 32 * multi;
            btnSpeed.WidthValue = 27 * multi;
            btnSpeed.HeightValue = 27 * multi;
        }

        private void CustomAdd_Click(object sender, RoutedEventArgs e)
        {
            // AddFile runs on a pool thread so the UI stays responsive while files load.
            System.Threading.Tasks.Task.Run(() =>
            {
                Utility.GifHelper.AddFile();
            });
        }

        private void btnAddText_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
