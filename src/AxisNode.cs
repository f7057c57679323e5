/*
 * Represents one drive axis as a tree node and carries both its stored device profile and its live
 * values. Load turns the product ID into a profile path under the common application data folder,
 * falling back to the highest-versioned file with a similar name. It deserializes that file with
 * XmlSerializer and then runs Build, which applies the culture's CSV translations, adds child
 * nodes and creates one live Parameter or Monitor per definition. Parameter changes reach
 * listeners through ParameterUpdate, and GetData looks values up by ID. Save writes back only the
 * definitions, because Address and the live lists are XmlIgnore.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.Xml.Serialization;

using Application = System.Windows.Forms.Application;

namespace StepGo
{
    /// <summary>
    /// 機器データをツリービューで管理する
    /// </summary>
    public class AxisNode : MyTreeNode
    {
        #region コンストラクタ

        public AxisNode() : base()
        {
            Init();
        }

        public AxisNode(string id, byte a)
            : base()
        {
            Init();

            OriginalProductID = id;
            Address = a;
        }

        /// <summary>
        /// Every collection starts empty rather than null. A node made by a constructor alone, or
        /// by a failed deserialization, can therefore still be iterated in Build and by the views.
        /// </summary>
        private void Init()
        {
            CommandToParameters = new ObservableCollection<CommandToValue>();
            ParameterAttributes = new ObservableCollection<ParameterAttribute>();
            MonitorAttributes = new ObservableCollection<MonitorAttribute>();
            GraphEditerMakeers = new ObservableCollection<GraphEditerMakeer>();

            Parameters = new ObservableCollection<Parameter>();
            Monitors = new ObservableCollection<Monitor>();
        }
        #endregion コンストラクタ

        /// <summary>
        /// Two nodes are equal when they share the axis address and the original product ID; loaded
        /// values and other state are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            AxisNode axisNode = obj as AxisNode;
            if (axisNode == null)
            {
                return false;
            }
            if (this.Address != axisNode.Address)
            {
                return false;
            }
            if (this.OriginalProductID != axisNode.OriginalProductID)
            {
                return false;
            }
            return true;
        }
        public override int GetHashCode()
        {
            return this.Address ^ (this.OriginalProductID == null ? 0 : this.OriginalProductID.GetHashCode());
        }

        /// <summary>
        /// プロファイル保存先の基準フォルダ
        /// </summary>
        public static string ProfilePathBase
        {
            get
            {
                // Ends with a backslash, so a relative file path can be appended directly.
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                    + "\\" + Application.CompanyName
                    + "\\" + Application.ProductName + "\\";
            }
        }

        #region private static メソッド

        /// <summary>
        /// 製品IDからプロファイル保存先を指定する
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private static string DecisionProfilePath(string id)
        {
            // A null or empty ID yields an empty path.
            if (string.IsNullOrEmpty(id))
            {
                return "";
            }
            // Strips the listed characters. Dots go too, so the Path extension helpers later see
            // only the extensions appended after this. Backslashes stay, so the ID's segments
            // become nested folders: "Kind\Model\Maker\v1.02" becomes ProfilePathBase +
            // "Kind\Model\Maker\v102".
            string filename = id;
            filename = filename.Replace("/", "");
            filename = filename.Replace(":", "");
            filename = filename.Replace(",", "");
            filename = filename.Replace(";", "");
            filename = filename.Replace("*", "");
            filename = filename.Replace("?", "");
            filename = filename.Replace("\"", "");
            filename = filename.Replace("<", "");
            filename = filename.Replace(">", "");
            filename = filename.Replace("|", "");
            filename = filename.Replace(".", "");
            string path = ProfilePathBase + filename;
            // An ID ending in a backslash would leave a trailing separator; removing it keeps the
            // last segment usable as a file name.
            if (path[path.Length - 1] == '\\')
            {

                path = path.Substring(0, path.Length - 1);
            }
            return path;
        }
        #endregion private static メソッド



        #region public プロパティー

        /// <summary>
        /// 機種の識別情報
        /// kind\\model\\company\\version
        /// </summary>
        public string OriginalProductID
        {
            get;
            set;
        }
        /// <summary>
        /// Directry.createDirの仕様上「\」と最後の「\」を削除したもの
        /// </summary>
        public string ProductID
        {
            get
            {
                if (string.IsNullOrEmpty(this.OriginalProductID))
                {
                    return "";
                }
                // Removes only backslashes, so "Kind\Model\Maker\v1.02" gives
                // "KindModelMakerv1.02". Dots and other characters are kept, unlike in
                // ProfilePath.
                return this.OriginalProductID.Replace("\\", "");
            }
        }

        public string ProfilePath
        {
            get
            {
                return AxisNode.DecisionProfilePath(this.OriginalProductID);
            }
        }
        public string ProfileDir
        {
            get
            {
                // Returns everything before the last backslash of ProfilePath, which is the folder
                // Save creates. With an empty ID, ProfilePath is empty, there is no backslash to
                // find, and Substring throws, so this needs a non-empty product ID.
                return this.ProfilePath.Substring(0, this.ProfilePath.LastIndexOf("\\"));
            }
        }

        public string DeviceType
        {
            get
            {
                if (string.IsNullOrEmpty(this.OriginalProductID))
                {
                    return "";
                }
                // DeviceType, Model, Company and Version take segments 0 to 3 of the
                // backslash-separated ID. An ID with fewer segments makes the later getters throw
                // IndexOutOfRangeException, and Build's header reads both Model and Version.
                return this.OriginalProductID.Split('\\')[0];
            }
        }
        public string Model
        {
            get
            {
                if (string.IsNullOrEmpty(this.OriginalProductID))
                {
                    return "";
                }
                return this.OriginalProductID.Split('\\')[1];
            }
        }

        public string Company
        {
            get
            {
                if (string.IsNullOrEmpty(this.OriginalProductID))
                {
                    return "";
                }
                return this.OriginalProductID.Split('\\')[2];
            }
        }
        public string Version
        {
            get
            {
                if (string.IsNullOrEmpty(this.OriginalProductID))
                {
                    return "";
                }
                return this.OriginalProductID.Split('\\')[3];
            }
        }

        public string ProfileWordFilePath
        {
            get
            {
                CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
                // Appends the current culture name, e.g. ProfilePath + ".ja-JP.csv" under the
                // ja-JP culture.
                string ext = (ci == null) ? "en-US" : ci.Name;
                return this.ProfilePath + "." + ext + ".csv";
            }
        }
        /// <summary>
        /// 書く込みにおくるコメンド
        /// </summary>
        public string WriteCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 初期データ書き込みコマンド
        /// </summary>
        public string InitCommand
        {
            get;
            set;
        }
        /// <summary>
        /// コメンドとパラメータのリンク
        /// </summary>
        public ObservableCollection<CommandToValue> CommandToParameters
        {
            get;
            set;
        }

        #region パラメータ/モニター/画面構成定義
        /// <summary>
        /// パラメータ定義リスト
        /// </summary>
        public ObservableCollection<ParameterAttribute> ParameterAttributes
        {
            get;
            set;
        }
        /// <summary>
        /// モニター定義リスト
        /// </summary>
        public ObservableCollection<MonitorAttribute> MonitorAttributes
        {
            get;
            set;
        }

        public ObservableCollection<GraphEditerMakeer> GraphEditerMakeers
        {
            get;
            set;
        }
        #endregion パラメータ/モニター/画面構成定義
        #region 更新データ

        /// <summary>
        /// 軸番号
        /// </summary>
        [XmlIgnore]
        public byte Address
        {
            get;
            set;
        }
        /// <summary>
        /// パラメータ現在値リスト
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<Parameter> Parameters
        {
            get;
            set;
        }
        /// <summary>
        /// パラメータの最終更新
        /// </summary>
        [XmlIgnore]
        public DateTime LastUpdateParameters
        {
            get;
            set;
        }
        public string LastUpdateText
        {
            get
            {
                // Formats the date and time with the current culture's short date and long time
                // patterns.
                return this.LastUpdateParameters.ToShortDateString()
                    + " "
                    + this.LastUpdateParameters.ToLongTimeString();
            }
        }
        /// <summary>
        /// モニター現在値リスト
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<Monitor> Monitors
        {
            get;
            set;
        }

        /// <summary>
        /// モニターの最終更新
        /// </summary>
        [XmlIgnore]
        public DateTime LastUpdateMonitors
        {
            get;
            private set;
        }

        #endregion 更新データ

        public string Note
        {
            get;
            set;
        }
        #endregion public プロパティー
        public event Action<AxisNodeEventArgs> ParameterUpdate;


        #region public メソッド

        public override void OnSelecting(SelectionArgs sa)
        {
            sa.View.SelectView(SelectSession.Main, this);
        }

        /// <summary>
        /// ファイルを保存する
        /// </summary>
        /// <param name="an"></param>
        public static void Save(AxisNode an)
        {
            // Writes "<ProfilePath>.config", creating the folder first and overwriting any
            // existing file. Properties marked XmlIgnore and get-only ones such as LastUpdateText
            // are not written, so the file holds definitions only.
            string filename = an.ProfilePath + FileExt;
            string dir = an.ProfileDir;

            XmlSerializer serializer = new XmlSerializer(typeof(AxisNode));
            Directory.CreateDirectory(dir);
            FileStream fstream = new FileStream(filename, FileMode.Create, FileAccess.Write);
            serializer.Serialize(fstream, an);
            fstream.Close();
        }
        /// <summary>
        /// Widens the match by turning the last one, two, then three characters of the file name
        /// into '?' wildcards, and returns the first pattern that finds any file in the same
        /// folder. Example: for "...\Maker\v102.config" it tries "v10?.config", then "v1??.config",
        /// then "v???.config". Any exception, such as a name shorter than the wildcard count or a
        /// missing folder, ends the search with null.
        /// </summary>
        private static string[] SearchSimilarFiles(string path, string ext)
        {
            string dir = Path.GetDirectoryName(path);
            string filename = Path.GetFileNameWithoutExtension(path);
            string[] files = null;
            for (int num = 1; num < 4; num++)
            {
                string search;
                try
                {
                    search = filename.Substring(0, filename.Length - num) + new string('?', num) + ext;
                    files = Directory.GetFiles(dir, search);
                    if (files.Length != 0)
                    {
                        return files;
                    }
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }
        private static string[] SearchSimilarLocalFiles(string path, string ext)
        {
            string dir = Path.GetDirectoryName(path);
            string filename = Path.GetFileNameWithoutExtension(path);
            // The path carries two extensions, as in "v102.ja-JP.csv", so the name is stripped
            // twice to get "v102". The wildcards are applied to that name before the culture and
            // ".csv" suffix is added back. There is no catch here, so a missing folder or a name
            // that is too short throws to the caller.
            filename = Path.GetFileNameWithoutExtension(filename);

            string[] files = null;
            for (int num = 1; num < 4; num++)
            {
                string search = filename.Substring(0, filename.Length - num) + new string('?', num) + ext;
                files = Directory.GetFiles(dir, search);
                if (files.Length != 0)
                {
                    return files;
                }
            }
            return null;
        }

        #region 機器データのファイルを探索
        /// <summary>
        /// 機器データをファイルから探索
        /// </summary>
        /// <param name="id"></param>
        public static AxisNode Load(string id, byte addre)
        {
            AxisNode axisNode;


            string path = AxisNode.DecisionProfilePath(id) + AxisNode.FileExt;
            // When the exact profile is missing, the closest similar name wins, ordered so the
            // highest hex version suffix comes first. If nothing matches, the result is a bare
            // node from the constructor with no child nodes or live values, because Build is not
            // run.
            if (!File.Exists(path))
            {

                string[] files = null;
                try
                {
                    files = AxisNode.SearchSimilarFiles(path, AxisNode.FileExt);
                }
                catch (Exception)
                {
                    return new AxisNode(id, addre);
                }
                if (files == null || files.Length == 0)
                {
                    return new AxisNode(id, addre);
                }
                Array.Sort<string>(files, new FileComparer());
                path = files[0];
            }


            XmlSerializer serializer = new XmlSerializer(typeof(AxisNode));
            FileStream fstream = new FileStream(path, FileMode.Open, FileAccess.Read);
            try
            {
                axisNode = (AxisNode)serializer.Deserialize(fstream);
            }
            catch
            {
                // A file that fails to deserialize is replaced by an empty node, which still goes
                // through Build below.
                axisNode = new AxisNode();
            }
            finally
            {
                fstream.Close();
            }
            // The requested address and ID always replace what the file held, so a node loaded
            // from a similar file saves back under the requested ID's path.
            axisNode.Address = addre;
            axisNode.OriginalProductID = id;
            axisNode.Build();
            return axisNode;
        }

        private class FileComparer: IComparer<string>
        {
            /// <summary>
            /// Returns the second name's version minus the first's, which sorts in descending
            /// version order so files[0] is the newest. Example: x "v102" (0x102 = 258) and y
            /// "v103" (259) give 1, which places "v103" first.
            /// </summary>
            public int Compare(string x, string y)
            {
                // The version is read from the name before its first dot ("v101.en-US.csv" gives "v101").
                string stx = Path.GetFileName(x).Split('.')[0];
                string sty = Path.GetFileName(y).Split('.')[0];
                int u = this.GetVersion(stx);
                int c = this.GetVersion(sty);
                return c - u;
            }
            private int GetVersion(string id)
            {
                // Collects characters from the end of the name while they are hex digits, ignoring
                // case, and parses that run as base 16; "v102" gives 0x102.
                string ver = "";
                //末尾から数字、Fまでが許容範囲
                for (int p = id.Length - 1; p > 0; )
                {
                    char cs = id[p--];
                    cs = char.ToUpper(cs);
                    if (!(char.IsDigit(cs) || ((cs <= 'F') && (cs >= 'A'))))
                    {
                        break;
                    }
                    ver = cs.ToString() + ver;
                }

                return Convert.ToInt32(ver, 16);
            }
        }
        #endregion 機器データのファイルを探索

        internal List<ValueAttributeLocalization> OpenLocalizationFile()
        {
            return this.OpenLocalizationFile(this.ProfileWordFilePath);
        }
        public List<ValueAttributeLocalization> OpenLocalizationFile(string path)
        {
            List<ValueAttributeLocalization> lst = new List<ValueAttributeLocalization>();

            // Without a product ID no file is looked up and an empty list is returned.
            if (string.IsNullOrEmpty(this.OriginalProductID))
            {
                return lst;
            }
            if (!File.Exists(path))
            {
                //探索が許容以下ならやめる
                string[] files = AxisNode.SearchSimilarLocalFiles(path, "." + CultureInfo.CurrentCulture.ToString() + ".csv");

                if (files == null || files.Length == 0)
                {
                    //ない場合はデフォルトのままリターン
                    return lst;
                }
                Array.Sort<string>(files, new FileComparer());

                path = files[0];
            }

            
            StreamReader sr = new StreamReader(path, Encoding.UTF8);

            // The file is read as UTF-8, and every line, including any header line, becomes one
            // ValueAttributeLocalization entry.
            try
            {
                while (sr.Peek() > -1)
                {
                    string str = sr.ReadLine();
                    
                    lst.Add(new ValueAttributeLocalization(str));
                }
            }
            finally
            {
                sr.Close();
            }
            return lst;
        }

        #endregion public メソッド

        #region private メソッド

        /// <summary>
        /// Translations are fitted before anything else. Child nodes are then added in a fixed
        /// order: parameters, monitors, then the graph screens whose view level passes
        /// IsCreateViewLevel. Only after that are the live Parameter and Monitor objects created
        /// from the definitions.
        /// </summary>
        private void Build()
        {
            //パラメータデータがある場合はパラメータコントロール追加
            //モニターデータがある場合はモニターコントロール追加
            List<ValueAttributeLocalization> lst
                = this.OpenLocalizationFile(this.ProfileWordFilePath);

            foreach (ParameterAttribute pa in this.ParameterAttributes)
            {
                pa.FitLocalizationNameList(lst);
            }
            foreach (MonitorAttribute pa in this.MonitorAttributes)
            {
                pa.FitLocalizationNameList(lst);
            }
            foreach (GraphEditerMakeer gem in this.GraphEditerMakeers)
            {
                gem.FitLocalizationNameList(lst);
            }
            
            if (this.ParameterAttributes.Count != 0)
            {
                this.Nodes.Add(new PrameterEditNode(this));
            }

            if (this.MonitorAttributes.Count != 0)
            {
                this.Nodes.Add(new MonitorNode(this));
            }

            foreach (GraphEditerMakeer gem in this.GraphEditerMakeers)
            {
                if (this.IsCreateViewLevel(gem.ViewLevel))
                {
                    this.Nodes.Add(new GraphNode(this, gem));
                }
            }

            foreach (ParameterAttribute item in this.ParameterAttributes)
            {
                Parameter par = new Parameter(item);
                // Each parameter's change event goes through p_ChangedValue, so a listener
                // subscribes once to ParameterUpdate on the axis instead of to every parameter.
                par.ChangedValue += new Action<DriverData.ChangedEventArgs>(this.p_ChangedValue);
                this.Parameters.Add(par);
            }

            foreach (MonitorAttribute item in this.MonitorAttributes)
            {
                Monitor moni = new Monitor(item);
                this.Monitors.Add(moni);
            }

            // The header combines the model segment, the one-based axis name and the version
            // segment, so the ID needs all four segments.
            this.Header = string.Format("{0}:{1:X2} {2}",
                this.Model, this.AddressName, this.Version);

        }
        /// <summary>
        /// 表示レベルが対応する
        /// </summary>
        /// <param name="vl"></param>
        /// <returns>vl >= view</returns>
        private bool IsCreateViewLevel(ViewLevel vl)
        {
            // Same rule as Parameter.RowVisibility: a graph screen is built when its level is at
            // or above the configured view level.
            return vl >= StepGo.Properties.Settings.Default.ViewLevel;
        }

        #endregion private メソッド
        internal string GetData(uint p)
        {
            // Returns the value of the first parameter with the given ID as a decimal string; when
            // none matches, a plain Exception is thrown.
            foreach (Parameter item in this.Parameters)
            {
                if (item.ID == p)
                {
                    return item.Value.ToString();
                }
            }
            throw new Exception();
        }

        internal DriverData GetData(string code)
        {
            System.Collections.IList list;
            // The first character selects the list, matching the Code prefixes "m" and "p", and
            // the rest must parse as an unsigned number; "p12" finds parameter 12. An unknown ID
            // returns a NullDriverData instead of throwing, while any other prefix, including "g",
            // throws.
            switch (code[0])
            {
                case 'm':
                    list = this.Monitors;
                    break;
                case 'p':
                    list = this.Parameters;
                    break;
                default:
                    throw new Exception("no code");
            }
            uint id = Convert.ToUInt32(code.Substring(1));
            foreach (DriverData p in list)
            {
                if (p.ID == id)
                {
                    return p;
                }
            }

            return new NullDriverData();
        }

        private void p_ChangedValue(DriverData.ChangedEventArgs obj)
        {
            // Nothing happens when there are no subscribers.
            if (this.ParameterUpdate != null)
            {
                this.ParameterUpdate(new AxisNodeEventArgs(this, obj));
            }
        }
        /// <summary>
        /// Copies the change details out of the parameter's event and pairs them with the axis that
        /// owns the changed parameter.
        /// </summary>
        public class AxisNodeEventArgs
        {
            public AxisNodeEventArgs(AxisNode an, DriverData.ChangedEventArgs a)
            {
                this.AxisNode = an;
                this.DriverData = a.DriverData;
                this.Old = a.Old;
                this.Real = a.Real;

            }
            public AxisNode AxisNode
            {
                get;
                private set;
            }
            public DriverData DriverData
            {
                get;
                private set;
            }
            public int Old
            {
                get;
                private set;
            }
            public int Real
            {
                get;
                private set;
            }
        }
        public string AddressName
        {
            get
            {
                // Address is zero-based, so address 0 is passed to the AxisName resource format as
                // axis 1.
                return string.Format(Properties.Resources.AxisName, this.Address + 1);
            }
        }

        private const string FileExt = ".config";
        


    }
}
