/*
 * Holds one device value together with its attribute metadata and raises property-change
 * notifications for a WPF binding. Mark records whether the value matches the device, and
 * MarkBrush turns that mark into a background colour. The Value setter runs an overridable
 * verification hook, reduces bit monitors to a single bit, and sign-extends signed 1- and 2-byte
 * values. It then raises ChangedValue and the property notifications. Value16 shows and accepts
 * the same number in hex, trimmed to the attribute's byte size.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Serialization;

namespace StepGo
{
    public class DriverData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public enum MarkType
        {
            Same, No, Error
        }

        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public DriverData()
        {
            Init();
        }

        public DriverData(ValueAttribute va)
        {
            Attribute = va;
            Init();
        }

        private void Init()
        {
            // New instances start as Same, which shows the plain white background.
            Mark = MarkType.Same;
        }

        /// <summary>
        /// 変更された時に呼ばれる（主にモニタに依存）
        /// </summary>
        protected virtual void InsiteChangedValue() { }

        #region XML 出力

        public class ChangedEventArgs
        {
            public ChangedEventArgs(DriverData dd, int old, int real)
            {
                this.DriverData = dd;
                this.Old = old;
                this.Real = real;
            }

            public DriverData DriverData { get; private set; }
            public int Old { get; private set; }
            public int Real { get; private set; }
        }

        [XmlIgnore]
        public ValueAttribute Attribute { get; private set; }

        public string Name
        {
            get
            {
                // Without an attribute the name is empty. Developer and SE levels get a suffix so
                // those rows can be told apart.
                if (this.Attribute == null) return "";
                switch (Attribute.ViewLevel)
                {
                    case ViewLevel.User: return Attribute.LocalizationName;
                    case ViewLevel.Developer: return string.Format("{0}<dev>", Attribute.LocalizationName);
                    case ViewLevel.SE: return string.Format("{0}<se>", Attribute.LocalizationName);
                }
                return Attribute.LocalizationName;
            }
        }

        public UInt32 ID
        {
            get { return Attribute == null ? 0 : Attribute.ID; }
            /* XMLシリアライズのために必要､基本的に使用しない */
            set { }
        }

        [XmlIgnore]
        public string Unit { get; set; }

        #endregion XML 出力

        #region アプリ用変数とイベント

        /// <summary>
        /// テキストボックスの状態を表します
        /// </summary>
        [XmlIgnore]
        public MarkType Mark
        {
            // Setting Mark also notifies MarkBrush because the brush is derived from the mark.
            get
            {
                return mark;
            }
            set
            {
                mark = value;
                NotifyPropertyChanged("Mark");
                NotifyPropertyChanged("MarkBrush");
            }
        }
        private MarkType mark;

        [XmlIgnore]
        public Brush MarkBrush
        {
            // Same gives half-transparent white and No gives half-transparent khaki. Error gives
            // solid red, and any other value falls back to Wheat.
            get
            {
                switch (Mark)
                {
                    case MarkType.Same: return new SolidColorBrush(Color.FromArgb(0x80, Brushes.White.Color.R, Brushes.White.Color.G, Brushes.White.Color.B));
                    case MarkType.No: return new SolidColorBrush(Color.FromArgb(0x80, Brushes.Khaki.Color.R, Brushes.Khaki.Color.G, Brushes.Khaki.Color.B));
                    case MarkType.Error: return Brushes.Red;
                }
                return Brushes.Wheat;
            }
        }

        private int value;

        public int Value
        {
            get
            {
                return value;
            }
            set
            {
                // For a Bit monitor, only the bit at position UnitCalc is kept, so the stored
                // value is 0 or 1. This path returns early without raising ChangedValue.
                int newValue = ValueVerification(value);
                MonitorAttribute ma = Attribute as MonitorAttribute;
                if (ma != null && ma.ViewType == MonitorViewType.Bit)
                {
                    this.value = (newValue >> (int)ma.UnitCalc) & 1;
                    NotifyPropertyChanged("Value");
                    NotifyPropertyChanged("Value16");
                    NotifyPropertyChanged("ValueSelect");
                    InsiteChangedValue();
                    return;
                }
                // A signed 1-byte value of 0xFF becomes -1, and a signed 2-byte value of 0x8000
                // becomes -32768. Other sizes pass through unchanged.
                if (Attribute != null && Attribute.SignedType == SignedType.Signed)
                {
                    switch (Attribute.Size)
                    {
                        case 1: newValue = unchecked((sbyte)newValue); break;
                        case 2: newValue = unchecked((short)newValue); break;
                    }
                }
                // ChangedValue fires only when the value actually differs, and it fires before the
                // field is updated, so handlers see the old and new values together.
                if (ChangedValue != null && this.value != newValue) ChangedValue(new ChangedEventArgs(this, this.value, newValue));
                this.value = newValue;
                NotifyPropertyChanged("Value");
                NotifyPropertyChanged("Value16");
                NotifyPropertyChanged("ValueSelect");
                InsiteChangedValue();
            }
        }

        virtual protected int ValueVerification(int value) { return value; }

        public event Action<ChangedEventArgs> ChangedValue;



        [XmlIgnore]
        public string Value16
        {
            get
            {
                // The value is formatted as eight hex digits and the last Size*2 of them are kept.
                // For example, -1 with Size 2 gives "FFFFFFFF" and then "FFFF".
                string s = string.Format("{0:X8}", value);
                return s.Substring(s.Length - (Attribute.Size * 2), Attribute.Size * 2);
            }
            set
            {
                try
                {
                    // Hex input passes through the Value setter. Text that cannot be parsed is
                    // ignored and the value stays as it was.
                    Value = Convert.ToInt32(value, 16);
                }
                catch { }
            }
        }

        [XmlIgnore]
        virtual public string ValueSelect { get { return this.value.ToString(); } }
        #endregion アプリ用変数とイベント
        #region 各種処理
        public override string ToString()
        {
            return string.Format("{0} {1} {2}", ID, Name, Value);
        }
        #endregion 各種処理
    }
}
