/*
 * Observable list of tree nodes that relays ParameterUpdate events from each AxisNode it holds. It
 * subscribes as nodes are added and unsubscribes from those listed as removed or replaced.
 * Equality compares the nodes one by one in order; ParameterFile uses it to tell whether a loaded
 * configuration matches the current one.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using static StepGo.AxisNode;

namespace StepGo
{
    public class StepLines : ObservableCollection<MyTreeNode>
    {
        public StepLines()
        {
            this.CollectionChanged += StepLines_CollectionChanged;
        }

        private void StepLines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // New AxisNode items get the relay handler; other node types are ignored.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (object o in e.NewItems)
                {
                    AxisNode an = o as AxisNode;
                    if (an != null)
                    {
                        an.ParameterUpdate += s_ParameterUpdate;
                    }
                }
            }
            // Removed or replaced nodes stop forwarding their updates.
            if (e.OldItems != null)
            {
                foreach (object o in e.OldItems)
                {
                    AxisNode an = o as AxisNode;
                    if (an != null)
                    {
                        an.ParameterUpdate -= s_ParameterUpdate;
                    }
                }
            }
        }

        public event System.Action<AxisNodeEventArgs> ParameterUpdate;

        /// <summary>
        /// Re-raises the node's event unchanged to the list's own listeners.
        /// </summary>
        private void s_ParameterUpdate(AxisNodeEventArgs obj)
        {
            if (ParameterUpdate != null)
            {
                ParameterUpdate(obj);
            }
        }

        /// <summary>
        /// Equal when both are StepLines of the same length whose nodes are equal pair by pair;
        /// order matters, so the same nodes in a different order compare unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            StepLines sl = obj as StepLines;
            if (sl == null) return false;
            if (this.Count != sl.Count) return false;
            for (int i = 0; i < this.Count; i++)
            {
                if (!this[i].Equals(sl[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Keeps the base reference-based hash, so two lists that compare equal by content can
        /// still give different hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
