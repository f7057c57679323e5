/*
 * Keeps a stack of undo steps. Undo pops the newest step and reverts it with recording switched
 * off, so a step pushed through InsManeger during the revert is not stored. UndoParameter records
 * one parameter edit and undoes it by writing the old value back to its DriverData.
 */
using System.Collections.Generic;

namespace StepGo
{
    public class UndoManager
    {
        public UndoManager()
        {
            Items = new Stack<UndoItem>();
        }

        Stack<UndoItem> Items;
        bool notRemember = false;

        private void BiginNotRemember()
        {
            notRemember = true;
        }

        private void EndNotRemember()
        {
            notRemember = false;
        }

        public void InsManeger(UndoItem i)
        {
            // Ignored while an undo is running.
            if (notRemember) return;

            Items.Push(i);
        }

        public void Undo()
        {
            BiginNotRemember();

            // Pop throws on an empty stack, so callers check IsUndo first.
            Items.Pop().Undo();

            EndNotRemember();
        }

        public bool IsUndo { get { return Items.Count != 0; } }
    }

    public abstract class UndoItem
    {
        public abstract void Undo();
    }

    public class UndoParameter : UndoItem
    {
        public AxisNode AxisNode { get; private set; }
        public DriverData DriverData { get; private set; }
        public int Old { get; private set; }
        public int Real { get; private set; }

        public UndoParameter(AxisNode.AxisNodeEventArgs obj)
        {
            this.AxisNode = obj.AxisNode;
            this.DriverData = obj.DriverData;
            this.Old = obj.Old;
            this.Real = obj.Real;
        }

        public override void Undo()
        {
            // Only the value is restored; Real and AxisNode are kept but not used here.
            this.DriverData.Value = Old;
        }
    }
}
