/*
 * Holds one drive parameter's current value together with its definition, and turns the two into
 * display state for a WPF grid. That state covers which editor to show, the localized default and
 * selection text, and whether the value is above or below its allowed range. Every view property
 * is worked out on demand from Value and the attached ParameterAttribute, so nothing is cached.
 * InsiteChangedValue raises PropertyChanged for the dependent properties so bindings read them
 * again. Apart from ToString, the getters dereference ParameterAttribute, so they need an instance
 * created from an attribute.
 */
using System;
using System.Linq;
using System.Windows.Media;

namespace StepGo
{
    /// <summary>
    /// パラメータを管理する
    /// </summary>
    
    
    public class Parameter : DriverData, System.ComponentModel.INotifyPropertyChanged
    {
        public Parameter()
        {

        }
        /// <summary>
        /// Starts the value at the definition's default and copies its unit from the definition.
        /// </summary>
        public Parameter(ParameterAttribute pa) :
            base(pa)
        {
            this.Value = pa.Default;
            Unit = pa.Unit;
        }
        /// <summary>
        /// Hands the value back unchanged in both branches. An out-of-range entry is therefore kept
        /// as given and only flagged through IsRange, NGValueBrush and the limit markers.
        /// </summary>
        protected override int ValueVerification(int value)
        {
            ParameterAttribute pa = this.ParameterAttribute;
            if (pa == null)
            {
                return value;
            }
            else
            {
                return value;
            }
        }
        /// <summary>
        /// Raises PropertyChanged for each derived view property. They have no setters of their
        /// own, so without this the bindings would keep showing their old results.
        /// </summary>
        protected override void InsiteChangedValue()
        {
            NotifyPropertyChanged("MaximumLimitVisibility");
            NotifyPropertyChanged("MinimumLimitVisibility");
            NotifyPropertyChanged("NGValueBrush");
            NotifyPropertyChanged("TextBoxVisibility");
            NotifyPropertyChanged("TextBlockVisibility");
            NotifyPropertyChanged("RangeViewVisibility");
            NotifyPropertyChanged("HelpVisibility");
        }

        #region public プロパティー

        [System.Xml.Serialization.XmlIgnore]
        public ParameterAttribute ParameterAttribute
        {
            get
            {
                // Casts the base Attribute, so a null attribute comes back as null and any other
                // attribute type throws InvalidCastException.
                return (ParameterAttribute)this.Attribute;
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public System.Windows.Visibility TextBoxVisibility
        {
            get
            {
                // TextEdit parameters get a text box and Selecter parameters get the text block
                // below; any other view type collapses both.
                if (this.ParameterAttribute.ViewType == ParameterViewType.TextEdit)
                {
                    return System.Windows.Visibility.Visible;
                }
                return System.Windows.Visibility.Collapsed; ;
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public System.Windows.Visibility TextBlockVisibility
        {
            get
            {
                if (this.ParameterAttribute.ViewType == ParameterViewType.Selecter)
                {
                    return System.Windows.Visibility.Visible;
                }
                return System.Windows.Visibility.Collapsed;
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public System.Windows.Visibility MaximumLimitVisibility
        {
            get
            {
                // Shown only when three tests pass in order: a range exists, the parameter is not
                // a selector, and the value is above Max. Example: Min 0, Max 100 and Value 150
                // give UpperLimit, so this marker turns Visible.
                if (this.RangeViewVisibility == System.Windows.Visibility.Collapsed)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                if(this.TextBlockVisibility == System.Windows.Visibility.Visible)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                if (this.IsRange == ValueRange.UpperLimit)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public System.Windows.Visibility MinimumLimitVisibility
        {
            get
            {
                // Mirrors MaximumLimitVisibility for values below Min. With Min 0, Max 100 and
                // Value -5, IsRange is LowerLimit and this marker shows.
                if (this.RangeViewVisibility == System.Windows.Visibility.Collapsed)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                if (this.TextBlockVisibility == System.Windows.Visibility.Visible)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                if (this.IsRange == ValueRange.LowerLimit)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public System.Windows.Visibility RangeViewVisibility
        {
            get
            {
                // Selectors never show a range. Min and Max here are the string properties, which
                // are equal exactly when the integer limits are equal. Equal limits mean no range
                // is defined, which matches IsRange returning Normal in that case.
                if(this.TextBlockVisibility == System.Windows.Visibility.Visible)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                if(this.Min == this.Max)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                return System.Windows.Visibility.Visible;
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public System.Windows.Visibility HelpVisibility
        {
            get
            {
                // Hidden when the attribute's localized help is null or empty.
                if(string.IsNullOrEmpty(this.ParameterAttribute.LocalizationHelp))
                {
                    return System.Windows.Visibility.Collapsed;
                }
                return System.Windows.Visibility.Visible;
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public override string ValueSelect
        {
            get
            {
                string v;
                // TextEdit parameters have no selection text, and group-bonded selectors also return
                // an empty string.
                if (this.ParameterAttribute.ViewType == ParameterViewType.TextEdit)
                {
                    return "";
                }
                if(this.ParameterAttribute.Bond == ParameterSelectBond.SingleSelect)
                {
                    int no;
                    // Converts the raw value with the first select list's MakeAreaValue and uses
                    // the result as a node index to get that node's localized name. Any exception,
                    // such as an empty select list or an index past the node list, turns into a
                    // question mark.
                    try
                    {
                        //値からテキストを出すときはリスト0番のみ適用する
                        no = this.ParameterAttribute.SelectList[0].MakeAreaValue(this.Value);
                        v = this.ParameterAttribute.SelectList[0].Nodes[no].LocalizationName;
                    }
                    catch
                    {
                        v = "?";
                    }
                }
                else
                {
                    return "";
                }
                
                return v;
            }
        }
        #endregion public プロパティー
        public override string ToString()
        {
            string str = "";
            // Unlike the other members, this copes with a missing attribute and prints question
            // marks for ID and name, e.g. "? ? 42". With an attribute the text is ID, name and
            // value separated by spaces.
            if(this.ParameterAttribute != null){
                str = string.Format("{0} {1} ", this.ParameterAttribute.ID, this.ParameterAttribute.Name);
            }
            else{
                str = "? ? ";
            }
            return str + this.Value.ToString();
        }

        #region public プロパティー


        [System.Xml.Serialization.XmlIgnore]
        public string Default
        {
            get
            {
                ParameterAttribute pa = this.ParameterAttribute;

                // TextEdit parameters show the default number. Selectors show the localized name of
                // the node that the default maps to in the first select list, or an empty string
                // when that node index is missing. Other view types give an empty string.
                switch (pa.ViewType)
                {
                    case ParameterViewType.TextEdit:
                        return pa.Default.ToString();
                    case ParameterViewType.Selecter:
                        int n = pa.SelectList[0].MakeAreaValue(pa.Default);
                        try
                        {
                            return pa.SelectList[0].Nodes[n].LocalizationName;
                        }
                        catch { return ""; }
                    default:
                        break;
                }
                return "";
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Help
        {
            get
            {
                return this.ParameterAttribute.LocalizationHelp;
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Max
        {
            get
            {
                return this.ParameterAttribute.Max.ToString(); ;
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Min
        {
            get
            {
                return this.ParameterAttribute.Min.ToString(); ;
            }
        }
        public ValueRange IsRange
        {
            get
            {
                ParameterAttribute pa = this.ParameterAttribute;
                // Equal limits switch the range check off, so every value counts as Normal.
                // Otherwise a value below Min is LowerLimit and a value above Max is UpperLimit.
                // Both bounds are inclusive, so Value 100 with Max 100 is Normal.
                if (pa.Min == pa.Max)
                {
                    return ValueRange.Normal;
                }
                int later = this.Value;
                if (pa.Min > later)
                {
                    return ValueRange.LowerLimit;
                }
                else if (pa.Max < later)
                {
                    return ValueRange.UpperLimit;
                }
                else
                {
                    return ValueRange.Normal;
                }
            }
        }
        /// <summary>
        /// Declared inside Parameter, so other code refers to it as Parameter.ValueRange.
        /// </summary>
        public enum ValueRange { UpperLimit, Normal, LowerLimit }
        public System.Windows.Media.Brush NGValueBrush
        {
            get
            {
                // Any out-of-range value gets a half-transparent red background (alpha 128 of
                // 255), and an in-range value gets a transparent one.
                if (this.IsRange == ValueRange.Normal)
                {
                    return Brushes.Transparent;
                }
                else
                {
                    return new SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 255, 0, 0));
                }
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public System.Windows.Visibility RowVisibility
        {
            get
            {
                ParameterAttribute pa = this.ParameterAttribute;
                // Rows appear when the application's configured view level is at or below the
                // parameter's own level. This is the same test AxisNode uses when deciding which
                // graph nodes to create.
                if (StepGo.Properties.Settings.Default.ViewLevel <= pa.ViewLevel)
                {
                    return System.Windows.Visibility.Visible;
                }
                return System.Windows.Visibility.Collapsed;
            }
        }
        #endregion public プロパティー

    }
}
