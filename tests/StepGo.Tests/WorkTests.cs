/*
 * Checks SerialProcWork, which runs a work delegate and passes its reported progress and its final
 * result or exception to callbacks, and UndoManager, which undoes inserted UndoItems last first.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace StepGo.Tests
{
    // The serial work items and the undo of edits.
    public class WorkTests
    {
        [Fact]
        public void WorkHandsOnProgressAndResult()
        {
            var progress = new List<int>();
            SerialProcWorkArgs done = null;
            var work = new SerialProcWork(c =>
            {
                c.ReportProgress(40);
                c.Result = "lines";
            }, a => progress.Add(a.Progress), a => done = a);

            // The asserts right after Start show the callbacks have run by the time it returns
            // here.
            work.Start(null);

            Assert.Equal(new[] { 40 }, progress);
            Assert.Equal("lines", done.Result);
            Assert.Null(done.Exception);
            // Completion reports 100 although the work last reported 40.
            Assert.Equal(100, done.Progress);
        }

        [Fact]
        public void ThrownExceptionReachesCompletion()
        {
            SerialProcWorkArgs done = null;
            // The exception thrown by the work is caught and handed to completion, with no result.
            var work = new SerialProcWork(c => { throw new InvalidOperationException("out of range"); }, a => done = a);

            work.Start(null);

            Assert.Equal("out of range", done.Exception.Message);
            Assert.Null(done.Result);
        }

        private class UndoValue : UndoItem
        {
            public Parameter Parameter;
            public int Old;
            public override void Undo()
            {
                Parameter.Value = Old;
            }
        }

        [Fact]
        public void UndoRestoresTheLastEditWithoutRecordingItself()
        {
            var undo = new UndoManager();
            var p = new Parameter(new ParameterAttribute(1) { Default = 1 });
            p.ChangedValue += e => undo.InsManeger(new UndoValue { Parameter = p, Old = e.Old });
            p.Value = 2;
            p.Value = 3;

            // Each Undo sets an old value, which raises ChangedValue again; the asserts show
            // UndoManager does not record that insert, so undoing goes to 2, then 1, and IsUndo is
            // then false.
            undo.Undo();
            Assert.Equal(2, p.Value);
            undo.Undo();
            Assert.Equal(1, p.Value);
            Assert.False(undo.IsUndo);
        }
    }
}
