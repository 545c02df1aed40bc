/*
 * Side toolbar that resizes its five buttons whenever its own size changes, and starts adding a
 * file on a background task. The size handler is attached in the constructor, so every size change
 * recomputes all button sizes from the current ActualWidth.
 */
using GIF.Client.Utility;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

namespace GIF.Client.View
{
    /// <summary>
    /// Left.xaml 的交互逻辑
    /// </summary>
    public partial class Left : UserControl
    {
        private double minWidth = 56;
        private double maxWidth = 80;
        public Left()
        {
            InitializeComponent();
            SizeChanged += Left_SizeChanged;
        }

        private void Left_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Because maxWidth minus minWidth is 24, this gives exactly ActualWidth above 56 and
            // 56 otherwise, so growth has no upper bound. For example, a width of 80 gives 80/56 ≈
            // 1.43, making btnAdd about 45.7 square.
            var maxChangewidth = this.ActualWidth > minWidth ? (this.ActualWidth - minWidth) / (maxWidth - minWidth) * 24 + minWidth : minWidth;
            var proportion = (maxChangewidth / minWidth);
            btnAdd.Width = 32 * proportion;
            btnAdd.Height = 32 * proportion;
            btnAdd.WidthValue = 22 * proportion;
            btnAdd.HeightValue = 22 * proportion;
            btnText.Width = 32 * proportion;
            btnText.Height = 32 * proportion;
            btnText.WidthValue = 20 * proportion;
            btnText.HeightValue = 20 * proportion;
            btnCrop.Width = 32 * proportion;
            btnCrop.Height = 32 * proportion;
            btnCrop.WidthValue = 24 * proportion;
            btnCrop.HeightValue = 24 * proportion;
            btnSpeed.Width = 32 * proportion;
            btnSpeed.Height = 32 * proportion;
            btnSpeed.WidthValue = 27 * proportion;
            btnSpeed.HeightValue = 27 * proportion;
            btnPen.Width = 32 * proportion;
            btnPen.Height = 32 * proportion;
            btnPen.WidthValue = 24 * proportion;
            btnPen.HeightValue = 24 * proportion;
        }
        private void CustomAdd_Click(object sender, RoutedEventArgs e)
        {
            
            // The click handler returns at once because the task is not awaited, so its result or
            // exception is not observed here.
            Task.Run(() => {
                GifHelper.AddFile();
            });
        }

        private void btnAddText_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
