/*
 * Loads and saves per-axis parameter sets as XML, keeps the current file path, and keeps a
 * ten-entry recent-files list in application settings. Open gets a path from a dialog or an
 * argument and deserializes the file. It rebuilds a StepLines of AxisNode objects from each stored
 * product ID and address, asks before replacing a non-empty configuration that differs, and copies
 * stored parameter values by position. Save and SaveAs serialize this object itself after
 * PreparationSave refills Nodes from the current lines; SaveAsCsv writes a tab-separated text
 * report instead. Each successful load or save moves its path to the top of the recent list.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace StepGo
{
    public class ParameterFile
    {
        public ParameterFile()
        {
            FilePath = "";
            Nodes = new List<ParameterFileNode>();
        }

        /// <summary>
        /// Blocks re-entry into SaveAs while its dialog is open.
        /// </summary>
        private bool saveAsing = false;

        /// <summary>
        /// Returns the rebuilt lines, or the unchanged real lines if the dialog is cancelled, or
        /// null when the file cannot be read or the user declines; FilePath is cleared on both null
        /// results.
        /// </summary>
        internal StepLines Open(StepLines real, string path = null)
        {
            if (path == null)
            {
                var dialog = new OpenFileDialog();
                dialog.Filter = Properties.Resources.FileExt;
                if (dialog.ShowDialog() == true)
                {
                    FilePath = dialog.FileName;
                    return OpenHelper(real);
                }
                else
                {
                    return real;
                }
            }
            else
            {
                FilePath = path;
                return OpenHelper(real);
            }
        }

        private StepLines OpenHelper(StepLines real)
        {
            // LoadFile returns null both for a missing file and for one that fails to deserialize,
            // so both cases show the same message.
            var file = LoadFile(FilePath);

            if (file == null)
            {
                MessageBox.Show(Properties.Resources.FileIsNathing, Properties.Resources.Info,
                    MessageBoxButton.OK, MessageBoxImage.Information);
                FilePath = "";
                return null;
            }

            // The lines are rebuilt from the devices the file lists, not taken from real.
            StepLines sl = new StepLines();
            foreach (ParameterFileNode node in file.Nodes)
            {
                AxisNode an = AxisNode.Load(node.OriginalProductID, node.Address);
                sl.Add(an);
            }

            // A mismatch with an empty real list loads without asking; when devices are present,
            // the user may cancel.
            if (!sl.Equals(real))
            {
                if (real.Count != 0)
                {
                    if (MessageBox.Show(Properties.Resources.DifferentConfigurationFiles, Properties.Resources.Warning,
                        MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    {
                        FilePath = "";
                        return null;
                    }
                }
            }

            // Values are copied by index, so the file's parameter order must match the node's;
            // extra entries on either side are skipped. Example: a file entry with 12 parameters
            // and an axis with 10 copies the first 10.
            for (int i = 0; i < file.Nodes.Count; i++)
            {
                // sl has one node per file entry, so index i stays in range.
                AxisNode an = sl[i] as AxisNode;
                if (an != null)
                {
                    for (int j = 0; j < file.Nodes[i].Parameters.Count && j < an.Parameters.Count; j++)
                    {
                        an.Parameters[j].Value = file.Nodes[i].Parameters[j].Value;
                    }
                }
            }

            return sl;
        }

        /// <summary>
        /// With no path yet, for a new file or after a failed open, this falls through to the Save
        /// As dialog.
        /// </summary>
        internal void Save(StepLines real)
        {
            if (String.IsNullOrEmpty(FilePath))
            {
                SaveAs(real);
            }
            else
            {
                SaveFile(FilePath, PreparationSave(real));
            }
        }

        internal void SaveAs(StepLines real)
        {
            if (saveAsing) return;
            saveAsing = true;

            // An empty list is refused before the dialog opens; saveAsing must be reset on this
            // early exit, or every later SaveAs call would be ignored.
            if (real.Count == 0)
            {
                MessageBox.Show(Properties.Resources.NoValidCannotSaveData, Properties.Resources.Info,
                    MessageBoxButton.OK, MessageBoxImage.Information);
                saveAsing = false;
                return;
            }

            var dialog = new SaveFileDialog();
            dialog.Filter = Properties.Resources.FileExt;
            // Cancelling leaves FilePath unchanged and writes nothing.
            if (dialog.ShowDialog() == true)
            {
                FilePath = dialog.FileName;
                SaveFile(FilePath, PreparationSave(real));
            }

            saveAsing = false;
        }

        /// <summary>
        /// Writes a UTF-16 text report rather than the XML format, so Open cannot read it back, and
        /// it changes neither FilePath nor the recent list.
        /// </summary>
        internal void SaveAsCsv(StepLines real)
        {
            if (real.Count == 0)
            {
                MessageBox.Show(Properties.Resources.NoValidCannotSaveData, Properties.Resources.Info,
                    MessageBoxButton.OK, MessageBoxImage.Information);
                saveAsing = false;
                return;
            }

            var dialog = new SaveFileDialog();
            dialog.Filter = Properties.Resources.FileExtCsv;
            if (dialog.ShowDialog() == true)
            {
                var sr = new System.IO.StreamWriter(dialog.FileName, false, System.Text.Encoding.Unicode);
                try
                {
                    // For each axis: its ToString line, a localized header row, one tab-separated
                    // row per listed parameter, then a blank line.
                    foreach (AxisNode an in real.OfType<AxisNode>())
                    {
                        sr.WriteLine(an.ToString());
                        sr.WriteLine(string.Format("{0}\t{1}\t{2}\t{3}\t{4}",
                            "No.", Properties.Resources.Name, Properties.Resources.Value,
                Properties.Resources.Unit, Properties.Resources.Note));

                        foreach (Parameter pd in an.Parameters)
                        {
                            ParameterAttribute pa = pd.Attribute as ParameterAttribute;
                            // Only parameters whose ViewLevel is at least the configured ViewLevel
                            // setting are written.
                            if (pa.ViewLevel >= Properties.Settings.Default.ViewLevel)
                            {
                                // Selecter parameters print as Value:ValueSelect; a missing unit
                                // prints as "-".
                                sr.WriteLine(string.Format("{0}\t{1}\t{2}\t{3}\t{4}",
                                    pa.ID, pa.LocalizationName,
                                    pa.ViewType == ParameterViewType.Selecter ? string.Format("{0}:{1}", pd.Value, pd.ValueSelect) : pd.Value.ToString(),
                                    pd.Attribute.Unit == null ? "-" : pd.Attribute.Unit,
                                    pd.Attribute.LocalizationHelp
                                    ));
                            }
                        }
                        sr.WriteLine();
                    }
                }
                finally
                {
                    sr.Close();
                }

            }
        }

        /// <summary>
        /// Excluded from the XML, so a saved file does not record its own location.
        /// </summary>
        [XmlIgnore]
        public string FilePath { get; set; }
        /// <summary>
        /// Serialized list of per-axis entries; PreparationSave refills it before each save.
        /// </summary>
        public List<ParameterFileNode> Nodes { get; set; }

        /// <summary>
        /// Any deserialization exception is swallowed and returned as null; the recent list is
        /// updated only on success.
        /// </summary>
        static ParameterFile LoadFile(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            XmlSerializer serializer = new XmlSerializer(typeof(ParameterFile));
            System.IO.FileStream fs = new FileStream(path, System.IO.FileMode.Open, FileAccess.Read);
            ParameterFile pf = null;
            try
            {
                pf = serializer.Deserialize(fs) as ParameterFile;
            }
            catch
            {
                pf = null;
            }
            finally
            {
                fs.Close();
            }

            if (pf != null) UpdateRecentFile(path);
            return pf;
        }

        private static void SaveFile(string path, ParameterFile pf)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ParameterFile));
            FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Create);
            try
            {
                serializer.Serialize(fs, pf);
            }
            finally
            {
                fs.Close();
            }
            UpdateRecentFile(path);
        }

        private static void UpdateRecentFile(string path)
        {
            var settings = Properties.Settings.Default;
            // Read oldest first, from RecentFile9 down to RecentFile0, and pushed onto a stack, so
            // the newest surviving entry pops first.
            string[] recents = new string[]{
                            settings.RecentFile9 ,settings.RecentFile8,settings.RecentFile7,settings.RecentFile6,
                            settings.RecentFile5 ,settings.RecentFile4,settings.RecentFile3,settings.RecentFile2,
                            settings.RecentFile1,settings.RecentFile0};

            Stack<string> stack = new Stack<string>();
            foreach (string ff in recents)
            {
                // Blank entries and the path being recorded are dropped, so a reopened file moves
                // to the top instead of appearing twice. Example: 0=A, 1=B, 2=C with path B gives
                // B, A, C. With ten distinct entries and a new path, the oldest entry stays on the
                // stack and is dropped.
                if (!string.IsNullOrWhiteSpace(ff) && ff != path)
                {
                    stack.Push(ff);
                }
            }

            settings.RecentFile0 = path;
            if (stack.Count != 0)
            {
                settings.RecentFile1 = stack.Pop();
                if (stack.Count != 0)
                {
                    settings.RecentFile2 = stack.Pop();
                    if (stack.Count != 0)
                    {
                        settings.RecentFile3 = stack.Pop();
                        if (stack.Count != 0)
                        {
                            settings.RecentFile4 = stack.Pop();
                            if (stack.Count != 0)
                            {
                                settings.RecentFile5 = stack.Pop();
                                if (stack.Count != 0)
                                {
                                    settings.RecentFile6 = stack.Pop();
                                    if (stack.Count != 0)
                                    {
                                        settings.RecentFile7 = stack.Pop();
                                        if (stack.Count != 0)
                                        {
                                            settings.RecentFile8 = stack.Pop();
                                            if (stack.Count != 0)
                                            {
                                                settings.RecentFile9 = stack.Pop();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The settings are persisted immediately after each load or save.
            settings.Save();
        }

        private ParameterFile PreparationSave(StepLines real)
        {
            // Nodes is reused, so each save replaces the previous entries instead of appending to
            // them.
            Nodes.Clear();

            foreach (MyTreeNode mtn in real)
            {
                // This is an exact type test, so subclasses of AxisNode and other tree nodes are
                // not saved.
                if (mtn.GetType() == typeof(AxisNode))
                {
                    Nodes.Add(new ParameterFileNode(mtn as AxisNode));
                }
            }

            // Returns this instance, so the serialized document carries the FilePath-free Nodes
            // list just built.
            return this;
        }

        /// <summary>
        /// Newest first, as ten settings values; entries may be empty or null.
        /// </summary>
        public static string[] RecentFiles
        {
            get
            {
                return new string[]{
                Properties.Settings.Default.RecentFile0,
                Properties.Settings.Default.RecentFile1,
                Properties.Settings.Default.RecentFile2,
                Properties.Settings.Default.RecentFile3,
                Properties.Settings.Default.RecentFile4,
                Properties.Settings.Default.RecentFile5,
                Properties.Settings.Default.RecentFile6,
                Properties.Settings.Default.RecentFile7,
                Properties.Settings.Default.RecentFile8,
                Properties.Settings.Default.RecentFile9};
            }
        }
    }
}
