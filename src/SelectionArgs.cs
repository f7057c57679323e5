/*
 * Holds the ISelectView given at construction, which cannot be replaced afterwards, and a
 * SelectRebbon that any holder of the object may set or replace.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace StepGo
{
    public class SelectionArgs
    {
        public SelectionArgs(ISelectView sv)
        {
            this.View = sv;
        }
        public ISelectView View
        {
            get;
            private set;
        }
        public SelectRebbon SelectRebbon
        {
            get;
            set;
        }
    }

}
