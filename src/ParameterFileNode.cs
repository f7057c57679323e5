/*
 * XML-serializable snapshot of one axis (product ID, address, note and parameter collection) that
 * ParameterFile uses to save and reload axes.
 */
using System.Collections.ObjectModel;

namespace StepGo
{
    public class ParameterFileNode
    {
        /// <summary>
        /// XmlSerializer requires a parameterless constructor.
        /// </summary>
        public ParameterFileNode() { }

        public ParameterFileNode(AxisNode an)
        {
            OriginalProductID = an.OriginalProductID;
            Address = an.Address;
            // The axis's collection is shared, not copied, so serialization reads the current
            // values.
            Parameters = an.Parameters;
            Note = an.Note;
        }

        public string OriginalProductID { get; set; }
        public byte Address { get; set; }
        public string Note { get; set; }
        public ObservableCollection<Parameter> Parameters { get; set; }
    }
}
