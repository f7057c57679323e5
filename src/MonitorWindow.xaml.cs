/*
 * Window that hosts a monitor control for one axis, with the control's out-window option hidden;
 * setting AxisNode shows the axis address name and binds the monitor to that axis.
 */
using System.Windows;

namespace StepGo
{
    public partial class MonitorWindow : Window
    {
        public MonitorWindow()
        {
            InitializeComponent();
            monitor1.OutWindowVisibility = Visibility.Collapsed;
        }

        public AxisNode AxisNode
        {
            get { return monitor1.AxisNode; }

            set
            {
                txtAxis.Text = value.AddressName;
                monitor1.DataContext = value;
            }
        }
    }
}
