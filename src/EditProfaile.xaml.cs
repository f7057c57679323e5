/*
 * Profile editor window for one AxisNode. A list box switches between panels, and buttons add
 * entries to the node's collections, derive parameter and monitor attributes from command entries,
 * save the node and open its folder. Two export buttons write localization names as CSV and a
 * localized help page as HTML. The AxisNode property has to be assigned before the window loads,
 * because Loaded makes it the DataContext every panel binds to. Grid selections chain downward: a
 * parameter shows its select lists, a list its nodes, a graph editor its layers, and a layer fills
 * the parameter text box.
 */
using HtmlAgilityPack;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Xml.Linq;

namespace StepGo
{
    /// <summary>
    /// Interaction logic for EditProfaile.xaml
    /// </summary>
    public partial class EditProfaile : Window
    {

        /// <summary>
        /// Set while SelectGLineDataGrid rewrites parmTextbox, so that parmTextbox_TextChanged
        /// ignores the TextChanged events raised by those appends instead of rebuilding the layer's
        /// parameter list from half-written text.
        /// </summary>
        bool gparaUpdate = false;

        public EditProfaile()
        {
            InitializeComponent();
            // Only specific cultures such as en-US are offered, not neutral ones such as en; the
            // chosen culture names the CSV file and the help page.
            this.lalCombobox.ItemsSource = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            Loaded += EditProfaile_Loaded;
        }

        void EditProfaile_Loaded(object sender, RoutedEventArgs e)
        {
            // Every binding in the window reads from AxisNode, so the caller has to set the
            // property before the window is shown.
            this.DataContext = AxisNode;

            // Called directly to apply the initial panel visibility; the handler never reads its
            // event argument, so null is accepted.
            this.ListBox_SelectionChanged(this, null);

        }

        public AxisNode AxisNode
        {
            get;
            set;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // All nine panels are hidden first so only the pair for the current choice stays
            // visible; with no selection, or a content string matching no case, everything stays
            // hidden.
            this.cpDataGrid.Visibility = Visibility.Hidden;
            this.paDataGrid.Visibility = Visibility.Hidden;
            this.vGrid.Visibility = Visibility.Hidden;
            this.cpStackPanel.Visibility = Visibility.Hidden;
            this.paStackPanel.Visibility = Visibility.Hidden;
            this.gStackPanel.Visibility = Visibility.Hidden;
            this.mGrid.Visibility = Visibility.Hidden;
            this.mStackPanel.Visibility = Visibility.Hidden;
            this.cGrid.Visibility = Visibility.Hidden;

            var li = this.listBox.SelectedItem as ListBoxItem;
            if (li == null)
            {
                return;
            }

            var str = li.Content as string;
            switch (str)
            {
                case "parameter":
                    this.cpDataGrid.Visibility = Visibility.Visible;
                    this.cpStackPanel.Visibility = Visibility.Visible;
                    break;
                case "parameterediter":
                    this.paDataGrid.Visibility = Visibility.Visible;
                    this.paStackPanel.Visibility = Visibility.Visible;
                    break;
                case "view":
                    this.vGrid.Visibility = Visibility.Visible;
                    this.gStackPanel.Visibility = Visibility.Visible;
                    break;
                case "moniter":
                    this.mGrid.Visibility = Visibility.Visible;
                    this.mStackPanel.Visibility = Visibility.Visible;
                    break;
                // The command choice shows a single grid and no stack panel.
                case "command":
                    this.cGrid.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Saves the node; Window_Closing also calls this when the user answers Yes.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            AxisNode.Save(AxisNode);
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hands the profile directory to the shell; a missing folder or any other failure
                // is shown in a message box instead of leaving the handler as an exception.
                System.Diagnostics.Process.Start(AxisNode.ProfileDir);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            var ci = this.lalCombobox.SelectedItem as CultureInfo;
            if (ci == null)
            {
                MessageBox.Show("Select culture");
                return;
            }
            // The file sits next to the profile with the culture name appended, so for ja-JP it is
            // the profile path plus .ja-JP.csv; an existing file of that name is overwritten.
            var sw = new StreamWriter(AxisNode.ProfilePath + "." + ci.Name + ".csv");
            // Entries are gathered in a fixed order: parameters, then monitors, then graph
            // editors.
            List<ValueAttributeLocalization> locs = new List<ValueAttributeLocalization>();
            foreach (var p in AxisNode.ParameterAttributes)
            {
                locs.AddRange(p.GetLocalizationNameList());

            }
            foreach (var m in AxisNode.MonitorAttributes)
            {
                locs.AddRange(m.GetLocalizationNameList());
            }

            foreach (GraphEditerMakeer graph in AxisNode.GraphEditerMakeers)
            {
                locs.AddRange(graph.GetLocalizationNameList());
            }
            foreach (var loc in locs)
            {
                // Each row reads 'Code,'IDPath,'Name, with a single quote before every field and a
                // trailing comma.
                sw.WriteLine("'" + loc.Code + ",'" + loc.IDPath + ",'" + loc.Name + ",");
            }
            sw.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Yes saves and lets the window close, No closes without saving, and Cancel keeps the
            // window open through e.Cancel.
            var ret = MessageBox.Show("Save?", "?", MessageBoxButton.YesNoCancel);

            if (ret == MessageBoxResult.Yes)
            {
                Button_Click_2(this, new RoutedEventArgs());
            }

            if (ret == MessageBoxResult.Cancel)
            {
                e.Cancel = true;
            }
        }



        #region Command

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            // The constructor receives the current count, so with three commands the new one is
            // passed 3; select lists, nodes, graph editors and layers below follow the same
            // pattern.
            var ctp = new CommandToValue((uint)Math.Max(0, AxisNode.CommandToParameters.Count));

            AxisNode.CommandToParameters.Add(ctp);

        }

        /// <summary>
        /// Creates a ParameterAttribute for each command whose ID has no parameter yet and whose
        /// WriteCommand is non-empty, copying ID and Size. Example: commands 0 and 1 with write
        /// commands and 2 without, plus an existing parameter for ID 1, add a parameter only for 0.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            foreach (CommandToValue ctp in AxisNode.CommandToParameters)
            {
                var exit = true;
                foreach (ParameterAttribute p in AxisNode.ParameterAttributes)
                {
                    if (ctp.ID == p.ID)
                    {
                        exit = false;
                        break;
                    }
                }

                if (String.IsNullOrEmpty(ctp.WriteCommand))
                {
                    exit = false;
                }

                if (exit)
                {
                    var at = new ParameterAttribute(ctp.ID);
                    at.Size = ctp.Size;
                    AxisNode.ParameterAttributes.Add(at);
                }
            }
        }


        #endregion

        #region ParameterAttribute

        private void paramDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectListDataGrid();
        }

        /// <summary>
        /// Binds the list grid to the selected parameter's select lists; with nothing selected the
        /// grid keeps its previous source.
        /// </summary>
        void SelectListDataGrid()
        {
            var pa = this.paramDataGrid.SelectedItem as ParameterAttribute;
            if (pa == null)
            {
                return;
            }
            this.listDataGrid.ItemsSource = pa.SelectList;

        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            var pa = this.paramDataGrid.SelectedItem as ParameterAttribute;
            if (pa == null)
            {
                return;
            }
            var sl = new ParameterSelectList((uint)Math.Max(0, pa.SelectList.Count));
            pa.SelectList.Add(sl);
            // Assigning the same list again would leave ItemsSource unchanged, so it is cleared
            // first to make the grid rebuild its rows and show the new entry.
            this.listDataGrid.ItemsSource = null;
            SelectListDataGrid();
        }
        #endregion

        private void listDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectListNodeDataGrid();
        }

        void SelectListNodeDataGrid()
        {
            var pl = this.listDataGrid.SelectedItem as ParameterSelectList;
            if (pl == null)
            {
                return;
            }
            this.listNodeDataGrid.ItemsSource = pl.Nodes;
        }

        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            var pl = this.listDataGrid.SelectedItem as ParameterSelectList;
            if (pl == null)
            {
                return;
            }
            var sl = new ParameterSelectNode((uint)Math.Max(0, pl.Nodes.Count));
            pl.Nodes.Add(sl);
            // Same clear-and-rebind step as for select lists, so the new node appears in the grid.
            this.listNodeDataGrid.ItemsSource = null;
            SelectListNodeDataGrid();
        }

        private void geButton_Click(object sender, RoutedEventArgs e)
        {
            var ge = new GraphEditerMakeer((uint)Math.Max(0, AxisNode.GraphEditerMakeers.Count));
            AxisNode.GraphEditerMakeers.Add(ge);
        }

        private void glButton_Click(object sender, RoutedEventArgs e)
        {
            var ge = this.vDataGrid.SelectedItem as GraphEditerMakeer;
            if (ge == null)
            {
                return;
            }
            // Adds to the graph editor selected in vDataGrid; with no selected row nothing is
            // added.
            var gl = new GraphLayerData((uint)Math.Max(0, ge.Layer.Count));
            ge.Layer.Add(gl);
        }

        /// <summary>
        /// Fires on cell selection changes, so picking another cell of the same row also refreshes
        /// the layer grid.
        /// </summary>
        private void vDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            SelectGLayerDataGrid();
        }

        void SelectGLayerDataGrid()
        {
            var ge = this.vDataGrid.SelectedItem as GraphEditerMakeer;
            if (ge == null)
            {
                return;
            }
            this.gLayerDataGrid.ItemsSource = ge.Layer;
        }

        private void gLayerDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectGLineDataGrid();
        }

        void SelectGLineDataGrid()
        {
            gparaUpdate = true;
            var gl = this.gLayerDataGrid.SelectedItem as GraphLayerData;
            if (gl == null)
            {
                return;
            }
            this.parmTextbox.Text = "";
            // Each append raises TextChanged, which the flag set above turns into a no-op; every
            // parameter is followed by a newline, so a non-empty list always leaves the text
            // ending in one.
            foreach (string s in gl.Parameter)
            {
                this.parmTextbox.Text += s + System.Environment.NewLine;
            }
            gparaUpdate = false;
        }

        private void parmTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (gparaUpdate)
            {
                return;
            }
            var gl = this.gLayerDataGrid.SelectedItem as GraphLayerData;
            if (gl == null)
            {
                return;
            }
            // Empty pieces are kept, so a blank line in the middle becomes an empty parameter:
            // lines a, blank, b give three parameters a, empty, b.
            var ls = this.parmTextbox.Text.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.None);
            // The whole list is rebuilt from the text on every change.
            gl.Parameter.Clear();
            foreach (string s in ls)
            {
                gl.Parameter.Add(s);
            }
            // Each line ends with a newline, so the empty piece after the last one is no parameter.
            if (gl.Parameter.Count != 0 && gl.Parameter[gl.Parameter.Count - 1] == "") gl.Parameter.RemoveAt(gl.Parameter.Count - 1);
        }

        /// <summary>
        /// Creates a MonitorAttribute for each command whose ID has no monitor yet and whose
        /// WriteCommand is null or empty, copying ID and Size, which is the opposite write-command
        /// test to Button_Click_3. Example: commands 0 with a write command and 2 without, and no
        /// monitors, add a monitor only for 2.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            foreach (CommandToValue ctp in AxisNode.CommandToParameters)
            {
                var exit = true;
                foreach (MonitorAttribute p in AxisNode.MonitorAttributes)
                {
                    if (ctp.ID == p.ID)
                    {
                        exit = false;
                        break;
                    }
                }

                // Reached only when no monitor has the ID; the outcome then depends solely on
                // whether the write command is empty.
                if (exit)
                {
                    if (String.IsNullOrEmpty(ctp.WriteCommand))
                    {
                        exit = true;
                    }
                    else
                    {
                        exit = false;
                    }
                }

                if (exit)
                {
                    var at = new MonitorAttribute(ctp.ID);
                    at.Size = ctp.Size;
                    AxisNode.MonitorAttributes.Add(at);
                }

            }
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            var ci = this.lalCombobox.SelectedItem as CultureInfo;
            if (ci == null)
            {
                MessageBox.Show("Select culture");
                return;
            }


            var dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

            // The suggested name joins model, culture name and a suffix, e.g. model X1 with ja-JP
            // gives X1_ja-JP_help.html; cancelling the dialog writes nothing.
            dlg.FileName = AxisNode.Model + "_" + ci.ToString() + "_help.html";
            if (dlg.ShowDialog() == false)
            {
                return;
            }
            // OpenLocalizationFile runs while the thread culture is the chosen one, and the
            // previous culture is restored before any HTML is written, so the thread keeps its own
            // culture afterwards.
            var curr_ci = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;

            var locs = AxisNode.OpenLocalizationFile();

            System.Threading.Thread.CurrentThread.CurrentCulture = curr_ci;

            // Overwrites the chosen file as UTF-8, matching the charset declared in the meta tag.
            StreamWriter sw = new StreamWriter(dlg.FileName, false, Encoding.UTF8);


            sw.WriteLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
            sw.WriteLine("<html xmlns=\"http://www.w3.org/1999/xhtml\" >");
            sw.WriteLine("<head>");
            sw.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\">");
            sw.WriteLine(string.Format("    <title>{0} help table</title>", AxisNode.Model));

            sw.WriteLine("<style type=\"text/css\">");
            sw.WriteLine("<!--");
            sw.WriteLine(@"
                h1 {
                    font-size: large;
                    font-weight:bolder;
                }

                h2 {
                    font-size: large;
                }

                table {
                    width: 530px;
                    border: 1px #E3E3E3 solid;
                    border-collapse: collapse;
                    border-spacing: 0;
                }

                table th {
                    padding: 5px;
                    border: #E3E3E3 solid;
                    border-width: 0 0 1px 1px;
                    background: #F5F5F5;
                    font-weight: bold;
                    line-height: 120%;
                    text-align: left;
                }
                table td {
                    padding: 5px;
                    border: 1px #E3E3E3 solid;
                    border-width: 0 0 1px 1px;
                    text-align: left;
                }


            ");

            sw.WriteLine("-->");
            sw.WriteLine("</style>");

            sw.WriteLine("</head>");
            sw.WriteLine("<body>");

            // The page has two sections in order: the parameter table, then the monitor heading
            // and table.
            DrawParameterTable(locs, sw);
            sw.WriteLine(string.Format("    <h1>{0}</h1>", StepGo.Properties.Resources.Monitor));
            MoniterTableHeader(sw);


            // Monitor rows have three cells matching MoniterTableHeader: ID, localized name and
            // localized help.
            foreach (var mo in AxisNode.MonitorAttributes)
            {
                sw.WriteLine("        <tr>");
                sw.WriteLine(string.Format("        <td>{0}</td>", mo.ID));
                string loName;
                string loHelp;
                GetLocalize(locs, mo, out loName, out loHelp);
                sw.WriteLine(string.Format("        <td>{0}</td>", loName));
                sw.WriteLine("<td>");
                sw.WriteLine(string.Format("{0}", loHelp));
                sw.WriteLine("</td>");
                sw.WriteLine("        </tr>");
            }
            MoniterTableFuder(sw);
            sw.WriteLine("</body>");
            sw.WriteLine("</html>");
            sw.Close();

        }

        private void DrawParameterTable(List<ValueAttributeLocalization> lst, StreamWriter sw)
        {
            sw.WriteLine(string.Format("    <h1>{0}</h1>", StepGo.Properties.Resources.Parameter));
            TableHeader(sw);
            foreach (var pa in AxisNode.ParameterAttributes)
            {
                sw.WriteLine("        <tr>");
                // Each parameter spans two rows: every column but range spans both, the first
                // row's range cell holds Max and the second row's only cell holds Min, so the
                // range column reads max above min.
                sw.WriteLine(string.Format("        <td rowspan=\"2\">{0}</td>", pa.ID));
                string loName;
                string loHelp;
                GetLocalize(lst, pa, out loName, out loHelp);
                sw.WriteLine(string.Format("        <td rowspan=\"2\">{0}</td>", loName));
                sw.WriteLine(string.Format("        <td>{0}</td>", pa.Max));
                sw.WriteLine(string.Format("        <td rowspan=\"2\">{0}</td>", pa.Default));
                sw.WriteLine(string.Format("        <td rowspan=\"2\">{0}</td>", pa.Unit));
                sw.WriteLine("<td rowspan=\"2\">");
                sw.WriteLine(string.Format("{0}", loHelp));
                // The note cell also holds one nested table per select list of this parameter,
                // written before the cell closes.
                MakeSelectionTable(sw, pa, lst);
                sw.WriteLine("</td>");
                sw.WriteLine("        </tr>");
                sw.WriteLine("        <tr>");
                sw.WriteLine(string.Format("        <td>{0}</td>", pa.Min));
                sw.WriteLine("        </tr>");
            }
            TableFuder(sw);
        }

        /// <summary>
        /// For each select list writes its localized name as a heading, its help text, then a
        /// value, name and note table with one row per node; a list without nodes still gets its
        /// heading, text and an empty table.
        /// </summary>
        private static void MakeSelectionTable(StreamWriter sw, ParameterAttribute pa, List<ValueAttributeLocalization> lst)
        {
            foreach (var sl in pa.SelectList)
            {
                string loName;
                string loHelp;
                GetLocalize(lst, sl, out loName, out loHelp);
                sw.WriteLine(string.Format("          <h2>{0}</h2>", loName));
                sw.WriteLine(string.Format("          <span>{0}</span>", loHelp));
                SelectionTableHeader(sw);
                foreach (var sn in sl.Nodes)
                {
                    string loSelNam;
                    string loSelHel;
                    GetLocalize(lst, sn, out loSelNam, out loSelHel);
                    sw.WriteLine("        <tr>");
                    sw.WriteLine(string.Format("        <td>{0}</td>", sn.Value));
                    sw.WriteLine(string.Format("        <td>{0}</td>", loSelNam));
                    sw.WriteLine(string.Format("        <td>{0}</td>", loSelHel));
                    sw.WriteLine("        </tr>");
                }
                SelectionTableFuder(sw);
            }
        }

        /// <summary>
        /// Starts from the attribute's own Name and Help, then lets every entry with the same Code
        /// and IDPath override them, skipping empty localized fields, so the last non-empty match
        /// wins. Example: Name Speed with matches whose LocalizaName is empty and then Vitesse
        /// yields Vitesse, and Help stays as is if every LocalizaHelp is empty.
        /// </summary>
        private static void GetLocalize(List<ValueAttributeLocalization> lst, ValueAttribute va, out string name, out string help)
        {
            var lo = from x in lst where x.Code == va.Code && x.IDPath == va.IDPath select x;
            name = va.Name;
            help = va.Help;
            foreach (var l in lo)
            {
                if (!String.IsNullOrEmpty(l.LocalizaName))
                {
                    name = l.LocalizaName;
                }
                if (!String.IsNullOrEmpty(l.LocalizaHelp))
                {
                    help = l.LocalizaHelp;
                }
            }
        }

        /// <summary>
        /// Only closes the table, so it must follow TableHeader, which opened it.
        /// </summary>
        private static void TableFuder(StreamWriter sw)
        {
            sw.WriteLine(string.Format("      </table>"));
        }

        private static void MoniterTableHeader(StreamWriter sw)
        {
            sw.WriteLine(string.Format("      <table>"));
            sw.WriteLine("        <tr>");
            sw.WriteLine(string.Format("        <th>No.</th>"));
            sw.WriteLine(string.Format("        <th>{0}</th>", StepGo.Properties.Resources.Name));
            sw.WriteLine(string.Format("        <th>{0}</th>", StepGo.Properties.Resources.Note));
            sw.WriteLine("        </tr>");
        }

        private static void MoniterTableFuder(StreamWriter sw)
        {
            sw.WriteLine(string.Format("      </table>"));
        }

        /// <summary>
        /// Six header cells, matching the six columns DrawParameterTable writes in each parameter's
        /// first row.
        /// </summary>
        private static void TableHeader(StreamWriter sw)
        {
            sw.WriteLine(string.Format("      <table>"));
            sw.WriteLine("        <tr>");
            sw.WriteLine(string.Format("        <th>No.</th>"));
            sw.WriteLine(string.Format("        <th>{0}</th>", StepGo.Properties.Resources.Name));
            sw.WriteLine(string.Format("        <th>range</th>"));
            sw.WriteLine(string.Format("        <th>{0}</th>", StepGo.Properties.Resources.Default));
            sw.WriteLine(string.Format("        <th>{0}</th>", StepGo.Properties.Resources.Unit));
            sw.WriteLine(string.Format("        <th>{0}</th>", StepGo.Properties.Resources.Note));
            sw.WriteLine("        </tr>");
        }

        private static void SelectionTableFuder(StreamWriter sw)
        {
            sw.WriteLine(string.Format("      </table>"));
        }

        /// <summary>
        /// Opens a nested table whose three columns match the cells MakeSelectionTable writes per
        /// node.
        /// </summary>
        private static void SelectionTableHeader(StreamWriter sw)
        {
            sw.WriteLine(string.Format("      <table>"));

            sw.WriteLine("        <tr>");
            sw.WriteLine(string.Format("        <th>{0}</th>", StepGo.Properties.Resources.Value));
            sw.WriteLine(string.Format("        <th>{0}</th>", StepGo.Properties.Resources.Name));
            sw.WriteLine(string.Format("        <th>{0}</th>", StepGo.Properties.Resources.Note));
            sw.WriteLine("        </tr>");
        }
    }
}
