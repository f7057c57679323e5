/*
 * Pop-up notification panel that sizes itself to fit its message and opens or closes by animating
 * Width and Height over 300 ms. ShowMessage sets the title, note, icon, background tint and
 * optional button, estimates the size from text measurements, then animates open. A mouse click,
 * Compact, or the 4-second timer that SetupClose starts animates the panel back to zero. The
 * storyboard completion handler sets IsOpen from the final size. Lock makes ShowMessage ignore new
 * messages until a close animation reaches zero size.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace StepGo
{
    public partial class NotificationCtrl : UserControl
    {
        /// <summary>
        /// Auto-close timer; it is non-null only from SetupClose until its first tick or the next
        /// ShowMessage.
        /// </summary>
        DispatcherTimer timer = null;
        Action buttonAction;
        Action mouseDownAction;

        public NotificationCtrl()
        {
            InitializeComponent();
            Loaded += NotificationCtrl_Loaded;
        }

        void NotificationCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = this;
            IsOpen = false;
        }

        public string Title { get; private set; }
        public string Note { get; private set; }
        public ImageSource Image { get; private set; }
        public MessageBoxImage ImageType { get; private set; }
        public string ButtonText { get; private set; }

        /// <summary>
        /// Set by Lock; while it is true, ShowMessage returns at once. It is cleared only when an
        /// animation completes at zero width or height.
        /// </summary>
        bool autoCloseLock;

        internal void ShowMessage(string txt, string title, Action clk, string buttanname, Action buttonexec, MessageBoxImage img)
        {
            if (autoCloseLock) return;

            // A pending auto-close from the previous message is cancelled so that it cannot close
            // the new one.
            if (timer != null)
            {
                timer.Stop();
                timer.IsEnabled = false;
                timer = null;
            }

            textblock2.Text = Note = txt;
            textblock1.Text = Title = title;
            mouseDownAction = clk;
            btnAction.Content = ButtonText = buttanname;
            buttonAction = buttonexec;
            ImageType = img;

            System.Drawing.Icon icon = null;
            // The default tint equals the Error tint and is kept for None or any other image
            // value; in those cases icon stays null and the image is hidden.
            Brush brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(144, 255, 206, 206));
            switch (ImageType)
            {
                case MessageBoxImage.Error:
                    icon = System.Drawing.SystemIcons.Error;
                    brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(144, 255, 206, 206));
                    break;

                case MessageBoxImage.Information:
                    icon = System.Drawing.SystemIcons.Information;
                    brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(96, 0, 128, 255));
                    break;

                case MessageBoxImage.Question:
                    icon = System.Drawing.SystemIcons.Question;
                    brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(144, 0, 128, 255));
                    break;

                case MessageBoxImage.Exclamation:
                    icon = System.Drawing.SystemIcons.Warning;
                    brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(144, 255, 255, 128));
                    break;
            }

            Background = brush;

            image1.Source = Image = ConvertIcon2ImageSource(icon);

            // Width estimate is the title's text width plus its margins, and later the icon's
            // width and margins; 42 is the base height before the button and note heights are
            // added.
            double w = TxtValueSize(Title, textblock1).Width + textblock1.Margin.Left + textblock1.Margin.Right;
            double h = 42;

            if (Image == null)
            {
                image1.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                image1.Visibility = System.Windows.Visibility.Visible;
                w += image1.Margin.Left + image1.Margin.Right + image1.Width;
            }

            if (buttonAction == null)
            {
                btnAction.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                btnAction.Visibility = System.Windows.Visibility.Visible;
                h += btnAction.Margin.Top + btnAction.Margin.Bottom;
                h += btnAction.Height;
            }

            System.Windows.Size size = TxtValueSize(Note, textblock2);
            // The note is assumed to wrap at the panel's inner width. Example: a note 450 wide in
            // a 200-wide panel with margins of 10 and 10 gives linesize 180, 450/180 truncates to
            // 2, so 3 line heights are added.
            double linesize = Math.Max(200, w) - textblock2.Margin.Left - textblock2.Margin.Right;
            double height = ((int)(size.Width / linesize) + 1) * size.Height;
            h += height;

            // The panel is never smaller than 200 by 100.
            w = Math.Max(200, w);
            h = Math.Max(100, h);

            if (timer != null)
            {
                timer.Stop();
            }

            OpenCloseAnimation(w, h);
        }

        void OpenCloseAnimation(double w, double h)
        {
            Storyboard storyboard = new Storyboard();
            // The completion handler runs after every storyboard, opening or closing, and updates
            // IsOpen.
            storyboard.Completed += s_Completed;

            Duration animationLength = new Duration(TimeSpan.FromMilliseconds(300));

            var animationH = new DoubleAnimation(h, animationLength);
            Storyboard.SetTargetProperty(animationH, new PropertyPath("Height"));
            storyboard.Children.Add(animationH);

            var animationW = new DoubleAnimation(w, animationLength);
            Storyboard.SetTargetProperty(animationW, new PropertyPath("Width"));
            storyboard.Children.Add(animationW);

            this.BeginStoryboard(storyboard);
        }

        void s_Completed(object sender, EventArgs e)
        {
            // IsOpen ends true after an open animation and false once either dimension has
            // animated to zero; reaching zero also releases the Lock.
            IsOpen = true;

            if(Height == 0)
            {
                IsOpen = false;
                autoCloseLock = false;
            }

            if(Width == 0)
            {
                IsOpen = false;
                autoCloseLock = false;
            }
        }

        public bool IsOpen { get; private set; }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AnimationClose();
        }

        private void AnimationClose()
        {
            // The click callback runs before the close animation, whether the close comes from a
            // mouse click, the timer or Compact.
            if (mouseDownAction != null)
            {
                mouseDownAction();
            }

            OpenCloseAnimation(0, 0);
        }

        private ImageSource ConvertIcon2ImageSource(System.Drawing.Icon i)
        {
            if (i == null)
            {
                return null;
            }

            // Converts the GDI icon handle into a WPF bitmap source at the icon's own size.
            return Imaging.CreateBitmapSourceFromHIcon(i.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        private void btnAction_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The button is collapsed when no action was supplied, so this handler is reached only
            // with an action set.
            if (buttonAction == null)
            {
                throw new Exception();
            }

            buttonAction();
        }

        private System.Windows.Size TxtValueSize(string txt, TextBlock tb)
        {
            FormattedText ft =
                  new FormattedText(
                    txt,
                    CultureInfo.CurrentCulture,
                    tb.FlowDirection,
                    new Typeface(tb.FontFamily.Source),
                    tb.FontSize,
                    tb.Foreground);

            // The width includes trailing spaces; Extent is the ink height of the single unwrapped
            // line, which ShowMessage uses as the height of one line.
            return new System.Windows.Size(ft.WidthIncludingTrailingWhitespace, ft.Extent);
        }

        internal void SetupClose()
        {
            // Messages that have a click callback stay open until they are clicked.
            if (mouseDownAction != null)
            {
                return;
            }

            // Auto-close applies only to a panel that has finished opening, so a call made before
            // the open animation completes does nothing.
            if (!IsOpen)
            {
                return;
            }

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(4);
            timer.Tick += timer_Tick;
            timer.IsEnabled = true;
            timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // The timer is one-shot: it is stopped and dropped after its first tick, and a tick
            // that arrives after that is ignored.
            if (timer == null) return;

            AnimationClose();

            timer.Stop();
            timer.IsEnabled = false;
            timer = null;
        }

        internal void Compact()
        {
            AnimationClose();
        }

        /// <summary>
        /// The current message stays on screen; the next animation to zero size releases the lock.
        /// </summary>
        internal void Lock()
        {
            autoCloseLock = true;
        }
    }
}
