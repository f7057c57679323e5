/*
 * Root view for an axis node. Its profile edit button is shown only at the developer view level and
 * opens the profile editor modally for the node in the DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace StepGo.View
{
    /// <summary>
    /// Root.xaml の相互作用ロジック
    /// </summary>
    public partial class Root : UserControl
    {
        public Root()
        {
            InitializeComponent();
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(Root_IsVisibleChanged);
            Loaded += new RoutedEventHandler(Root_Loaded);
        }

        void Root_Loaded(object sender, RoutedEventArgs e)
        {
            ModeEnable();
        }

        void Root_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ModeEnable();
        }

        //プロファイル編集
        private void ModeEnable()
        {
            // Rechecked on load and whenever the view is shown or hidden, so a changed view level
            // shows the next time the view is shown. Hidden keeps the button's layout space.
            if(Properties.Settings.Default.ViewLevel == ViewLevel.Developer)
            {
                btnProfileEdit.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                btnProfileEdit.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var ep = new EditProfaile();
            // If the DataContext is not an AxisNode, the editor gets null.
            ep.AxisNode = this.DataContext as AxisNode;
            ep.ShowDialog();
        }



    }
}
