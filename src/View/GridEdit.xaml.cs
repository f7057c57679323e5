/*
 * Shows the bound parameter list in a grid and opens a CellSelect picker for the selected
 * parameter when its label or button is clicked. The picker opens as a non-modal window near the
 * cursor, and the grid's ItemsSource binding is refreshed whenever the DataContext changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace StepGo.View
{
    /// <summary>
    /// GridEdit.xaml の相互作用ロジック
    /// </summary>
    public partial class GridEdit : UserControl
    {
        public GridEdit()
        {
            InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(GridEdit_DataContextChanged);
        }

        void GridEdit_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Update();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenDlg();
        }

        private void OpenDlg()
        {
            // Acts on the grid's selected row, not the clicked cell. With no Parameter selected,
            // nothing opens.
            var p = dataGrid.SelectedItem as Parameter;
            if (p == null)
            {
                return;
            }
            var w = new CellSelect();

            w.Parameter = p;
            var mw = App.Current.MainWindow;

            var p0 = Mouse.GetPosition(mw);
            var p1 = new Point(SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);

            Console.WriteLine(string.Format("X[{0} : {1}] Y[{2} : {3}]",
                p0.X + mw.Left + 10,
                p1.X - w.MaxWidth,
                p0.Y + mw.Top + 10,
                p1.Y - w.MaxHeight));

            // Places the window 10 px right of and below the cursor in screen terms, clamped so
            // that its computed maximum size fits the virtual screen. For example, a cursor at 100
            // in a window whose Left is 50 gives 160, while a 1920 wide screen and a CalcMaxWidth
            // of 400 give a cap of 1520, so Left becomes 160.
            w.Left = Math.Min(p0.X + mw.Left + 10, p1.X - w.CalcMaxWidth());
            w.Top = Math.Min(p0.Y + mw.Top + 10, p1.Y - w.CalcMaxHeight());

            w.Show();
        }

        internal void Update()
        {
            dataGrid.GetBindingExpression(DataGrid.ItemsSourceProperty).UpdateTarget();
        }

        private void Label_MouseUp(object sender, MouseButtonEventArgs e)
        {
            OpenDlg();
        }
    }
}
