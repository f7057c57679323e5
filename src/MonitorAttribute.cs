/*
 * Definition of one monitored drive value, with a display range, view type, text format and scale
 * factor.
 */
namespace StepGo
{
    public class MonitorAttribute : ValueAttribute
    {
        public MonitorAttribute()
            : base()
        {
            Init();
        }
        public MonitorAttribute(uint p)
            : base()
        {
            this.ID = p;
            Init();
        }
        /// <summary>
        /// Both constructors run this, giving a 0 to 255 range, the Real view, a plain "{0}" format
        /// and a scale of 1.0 until deserialized profile values are set over them.
        /// </summary>
        public void Init()
        {
            Min = 0;
            Max = 255;
            ViewType = MonitorViewType.Real;
            TextFormat = "{0}";
            UnitCalc = 1.0;
        }

        #region public プロパティー
        public MonitorViewType ViewType
        {
            get;
            set;
        }
        public int Max
        {
            get;
            set;
        }
        public int Min
        {
            get;
            set;
        }
        #endregion public プロパティー

        internal override string Code
        {
            get { return "m"; }
        }

        public string TextFormat { get; set; }

        public double UnitCalc { get; set; }
    }
}
