using GalaSoft.MvvmLight;

namespace GIF.Client.View
{
    /// <summary>
    /// This is the DataContext of CustomDialog. The properties use Set, which raises
    /// PropertyChanged only when a value actually changes.
    /// </summary>
    public class CustomDialogViewModel: ViewModelBase
    {
        private string title;
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                Set(ref title, value);
            }
        }

        private string content;
        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                Set(ref content, value);
            }
        }

        private bool isCancel;
        public bool IsCancel
        {
            get 
            { 
                return isCancel;
            }
            set
            {
                Set(ref isCancel, value);
            }

        }

        /// <summary>
        /// The values go through the property setters, so bindings are notified.
        /// </summary>
        public CustomDialogViewModel(string _title,string _content,bool _isCancel)
        {
            Title = _title;
            Content = _content;
            IsCancel = _isCancel;
        }
    }
}
