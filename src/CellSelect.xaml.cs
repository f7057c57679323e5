/*
 * Picker that GridEdit opens beside one parameter: a list per select list of the parameter's
 * definition, or a number box for a TextEdit parameter without lists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace StepGo
{
    /// <summary>
    /// CellSelect.xaml の相互作用ロジック
    /// </summary>
    public partial class CellSelect : Window
    {
        private Parameter parameter;

        public CellSelect()
        {
            InitializeComponent();
        }

        public Parameter Parameter
        {
            get { return parameter; }
            set
            {
                parameter = value;
                Build();
            }
        }

        private void Build()
        {
            panel.Children.Clear();
            ParameterAttribute pa = parameter.ParameterAttribute;
            foreach (ParameterSelectList list in pa.SelectList)
            {
                var box = new ListBox();
                box.ItemsSource = list.Nodes;
                box.DisplayMemberPath = "LocalizationName";
                box.SelectedIndex = list.MakeAreaValue(parameter.Value);
                box.Tag = list;
                box.SelectionChanged += List_SelectionChanged;
                panel.Children.Add(box);
            }
            if (pa.SelectList.Count == 0 && pa.ViewType == ParameterViewType.TextEdit)
            {
                var text = new TextBox();
                text.MinWidth = 80;
                text.SetBinding(TextBox.TextProperty, new Binding("Value")
                {
                    Source = parameter,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                panel.Children.Add(text);
            }
        }

        /// <summary>
        /// Writes the picked index into the list's area of the value, the inverse of
        /// MakeAreaValue; bits outside BitMask are kept.
        /// </summary>
        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var box = (ListBox)sender;
            var list = (ParameterSelectList)box.Tag;
            if (box.SelectedIndex < 0)
            {
                return;
            }
            parameter.Value = (parameter.Value & ~list.BitMask) | ((box.SelectedIndex << list.BitShift) & list.BitMask);
        }

        /// <summary>
        /// The width the window takes for its parameter, at most MaxWidth.
        /// </summary>
        internal double CalcMaxWidth()
        {
            root.Measure(new Size(MaxWidth, MaxHeight));
            return Math.Min(MaxWidth, root.DesiredSize.Width);
        }

        /// <summary>
        /// The height the window takes for its parameter, at most MaxHeight.
        /// </summary>
        internal double CalcMaxHeight()
        {
            root.Measure(new Size(MaxWidth, MaxHeight));
            return Math.Min(MaxHeight, root.DesiredSize.Height);
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            Close();
        }
    }
}
