/*
 * Holds the title, body text and cancel flag that a dialog view binds to, all supplied once
 * through the constructor. Each property writes through MvvmLight's Set, which stores the value
 * and raises PropertyChanged only when it differs from the current one, so bindings refresh only
 * on real changes.
 */
using System.Windows;
using GalaSoft.MvvmLight;

namespace GIF.Client.View
{
    /// <summary>
    /// 对话框弹窗通用ViewModel
    /// </summary>
    public class CustomDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// 标题
        /// </summary>
        private string title;
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                Set("Title", ref title, value);
            }
        }
        /// <summary>
        /// 内容
        /// </summary>
        private string content;
        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                Set("Content", ref content, value);
            }
        }
        /// <summary>
        /// 是否是退出的请求
        /// </summary>
        private bool isCancel;
        public bool IsCancel
        {
            get
            {
                return isCancel;
            }
            set
            {
                Set("IsCancel", ref isCancel, value);
            }
        }

        /// <summary>
        /// Assigns through the properties rather than the fields, so each value passes through Set;
        /// a null title or content is stored as given.
        /// </summary>
        public CustomDialogViewModel(string _title, string _content, bool _isCancel)
        {
            Title = _title;
            Content = _content;
            IsCancel = _isCancel;
        }
    }
}
