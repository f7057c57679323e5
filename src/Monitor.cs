/*
 * Represents one monitored device value and the text shown for it in a data grid. Monitor adds
 * range, visibility and unit information taken from its MonitorAttribute. MonitorCellContext
 * listens for Value changes on its monitor and re-raises them as a change to Text. Text formats
 * the value as a list of set-bit labels, a single label, or a scaled number.
 */
using System;
using System.Xml.Serialization;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Media;
using StepGo.Properties;

namespace StepGo
{
    public class Monitor : DriverData
    {
        public Monitor(MonitorAttribute ma)
            : base(ma)
        {
            // Value is set through the setter before CellData exists, so this first notification
            // is not forwarded to Text.
            Value = 0;
            this.Unit = ma.Unit;
            CellData = new MonitorCellContext(this);
        }

        public MonitorAttribute MonitorAttribute
        {
            get { return (MonitorAttribute)Attribute; }
        }
        public int Max
        {
            get { return MonitorAttribute.Max; }
        }

        public int Min
        {
            get { return MonitorAttribute.Min; }
        }

        public Visibility RowVisibility
        {
            get
            {
                // A row is shown when the configured view level is at or below the monitor's
                // level, and collapsed otherwise.
                if (Properties.Settings.Default.ViewLevel <= MonitorAttribute.ViewLevel) return System.Windows.Visibility.Visible;
                return System.Windows.Visibility.Collapsed;
            }
        }

        public MonitorCellContext CellData { get; private set; }
    }

    #region MonitorDataGridCellContext Class
    public class MonitorCellContext : INotifyPropertyChanged
    {
        private Monitor monitor;

        public MonitorCellContext(Monitor mon)
        {
            monitor = mon;
            monitor.PropertyChanged += new PropertyChangedEventHandler(monitor_PropertyChanged);
        }
        void monitor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Value changes affect the displayed text; other property changes are ignored.
            if (e.PropertyName == "Value")
            {
                NotifyPropertyChanged("Text");
            }
        }
        public string Text
        {
            get
            {
                MonitorAttribute ma = monitor.MonitorAttribute;
                if (ma.ViewType == MonitorViewType.BitPatern)
                {
                    // Each comma-separated label belongs to bit i, starting from bit 0. With
                    // "A,B,C" and value 5, the text is "A," and "C,", each followed by a newline.
                    string[] str = ma.TextFormat.Split(',');
                    int v = 1;
                    string info = "";
                    for (int i = 0; i < str.Length; i++)
                    {
                        if ((monitor.Value & v) != 0)
                        {
                            info += str[i] + "," + Environment.NewLine;
                        }
                        v <<= 1;
                    }
                    return info;
                }
                if (ma.ViewType == MonitorViewType.Bit)
                {
                    string[] str = ma.TextFormat.Split(',');
                    // The value indexes the label list directly. DriverData has already reduced
                    // bit monitors to 0 or 1.
                    return str[monitor.Value];
                }
                {
                    // The raw value is scaled by UnitCalc; for example, 250 with 0.1 gives 25.
                    // Logarithmic and Real views drop the fraction before formatting.
                    double val = monitor.Value * ma.UnitCalc;
                    if (ma.ViewType == MonitorViewType.Logarithmic || ma.ViewType == MonitorViewType.Real)
                    {
                        return string.Format(ma.TextFormat, (int)val);
                    }
                    return string.Format(ma.TextFormat, val);
                }
            }
        }
        private Visibility TextVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public Monitor Monitor { get { return monitor; } }
    }
    #endregion
}
