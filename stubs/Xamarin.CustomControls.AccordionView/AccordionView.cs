// Stand-in for Xamarin.CustomControls.AccordionView: a column of items, each a header button that
// opens or closes its content; with KeepOnlyOneItemOpen, opening one closes the others.
using System;
using System.Linq;
using Xamarin.Forms;

namespace Xamarin.CustomControls
{
    public enum TextPosition
    {
        Left,
        MiddleLeft,
        Center,
        Right,
        AfterImage
    }

    public class AccordionItemClickEventArgs : EventArgs
    {
    }

    public class AccordionView : StackLayout
    {
        public bool KeepOnlyOneItemOpen { get; set; }

        internal void Opened(AccordionItemView item)
        {
            if (KeepOnlyOneItemOpen)
                foreach (var other in Children.OfType<AccordionItemView>().Where(i => i != item && i.IsOpen))
                    other.ClosePanel();
        }
    }

    public class AccordionItemView : StackLayout
    {
        private readonly Button _header = new Button();
        private View _itemContent;
        private bool _isOpen;
        private Color _textColor = Color.Default;
        private Color _activeTextColor = Color.Default;
        private Color _buttonBackgroundColor = Color.Default;
        private Color _buttonActiveBackgroundColor = Color.Default;

        public AccordionItemView()
        {
            Spacing = 0;
            _header.Clicked += (sender, e) =>
            {
                if (IsOpen)
                    ClosePanel();
                else
                    OpenPanel();
                OnClick?.Invoke(this, new AccordionItemClickEventArgs());
            };
            Children.Add(_header);
        }

        public event EventHandler<AccordionItemClickEventArgs> OnClick;

        public string Text
        {
            get => _header.Text;
            set => _header.Text = value;
        }

        public double FontSize
        {
            get => _header.FontSize;
            set => _header.FontSize = value;
        }

        public Color TextColor
        {
            get => _textColor;
            set { _textColor = value; Paint(); }
        }

        public Color ActiveTextColor
        {
            get => _activeTextColor;
            set { _activeTextColor = value; Paint(); }
        }

        public Color ButtonBackgroundColor
        {
            get => _buttonBackgroundColor;
            set { _buttonBackgroundColor = value; Paint(); }
        }

        public Color ButtonActiveBackgroundColor
        {
            get => _buttonActiveBackgroundColor;
            set { _buttonActiveBackgroundColor = value; Paint(); }
        }

        /// <summary>
        /// In this stub, Border, BorderColor, ActiveBorderColor, RightImage, ActiveRightImage,
        /// TextPosition and RotateImages are only stored and never read, so the header stays a
        /// plain button with no border, image or text placement; the library's item draws these on
        /// its header.
        /// </summary>
        public Thickness Border { get; set; }

        public Color BorderColor { get; set; }

        public Color ActiveBorderColor { get; set; }

        public FileImageSource RightImage { get; set; }

        public FileImageSource ActiveRightImage { get; set; }

        public TextPosition TextPosition { get; set; }

        public bool RotateImages { get; set; }

        /// <summary>What the item shows below its header while it is open.</summary>
        public View ItemContent
        {
            get => _itemContent;
            set
            {
                if (_itemContent != null)
                    Children.Remove(_itemContent);
                _itemContent = value;
                if (value != null)
                {
                    value.IsVisible = _isOpen;
                    Children.Add(value);
                }
            }
        }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;
                if (_itemContent != null)
                    _itemContent.IsVisible = value;
                Paint();
            }
        }

        public void OpenPanel()
        {
            IsOpen = true;
            (Parent as AccordionView)?.Opened(this);
        }

        public void ClosePanel() => IsOpen = false;

        private void Paint()
        {
            _header.TextColor = _isOpen ? _activeTextColor : _textColor;
            _header.BackgroundColor = _isOpen ? _buttonActiveBackgroundColor : _buttonBackgroundColor;
        }
    }
}
