/*
 * Runs a communication job synchronously on a CommAdapter and reports its outcome through events.
 * SerialProcWork.Start wraps the adapter in a SerialProcCtrler, calls the DoWork handler with it,
 * then raises RunWorkerCompleted with either the controller's Result or the exception the handler
 * threw. The controller gives the handler the adapter's send and bracketing calls, forwards
 * progress, and can run a batch of command procedures. SerialProcWorkArgs carries a progress
 * value, a result or an exception.
 */
using System;
using System.Collections.Generic;

namespace StepGo
{
    public class NullDriverData : DriverData
    {
        public NullDriverData()
        {
            Value = 0;
        }
    }

    public class SerialProcWorkArgs
    {
        public int Progress { get; set; }
        public object Result { get; private set; }
        public Exception Exception { get; private set; }

        /// <summary>
        /// Completion with an error: progress is 100 and there is no result.
        /// </summary>
        public SerialProcWorkArgs(Exception e)
        {
            Progress = 100;
            Result = null;
            Exception = e;
        }

        /// <summary>
        /// Completion with a result, which may be null.
        /// </summary>
        public SerialProcWorkArgs(object e)
        {
            Progress = 100;
            Result = e;
            Exception = null;
        }

        /// <summary>
        /// Progress-only update with no result or error.
        /// </summary>
        public SerialProcWorkArgs(int e)
        {
            Progress = e;
            Result = null;
            Exception = null;
        }
    }

    public class SerialProcCtrler
    {
        CommAdapter com;
        SerialProcWork serialProcWork;

        public SerialProcCtrler(CommAdapter com, SerialProcWork serialProcWork)
        {
            this.com = com;
            this.serialProcWork = serialProcWork;
        }

        public void BeginStreamComm()
        {
            com.BeginStreamComm();
        }

        public void EndStreamComm()
        {
            com.EndStreamComm();
        }

        public void BeginCommErrorNoNotification()
        {
            com.BeginCommErrorNoNotification();
        }

        public void EndCommErrorNoNotification()
        {
            com.EndCommErrorNoNotification();
        }

        public void ReportProgress(int p)
        {
            serialProcWork.ReportProgress(p);
        }

        public byte[] Send(byte[] sd, bool msg = true,bool st = true)
        {
            return com.Send(sd, msg, st);
        }

        /// <summary>
        /// Set by the DoWork handler and passed to RunWorkerCompleted when the handler returns
        /// normally.
        /// </summary>
        public object Result { get; set; }

        /// <summary>
        /// Sends each procedure's commands in order and stores their replies in its Recv.
        /// Procedures with equal hash codes share one reply list, so only the first is sent. For
        /// example, if two procedures both hash to 7, the second is not sent and gets the same list
        /// object. The cache lasts only for this call.
        /// </summary>
        internal BindCommunication ExecCommands(BindCommunication bc,bool streem = true)
        {
            SortedList<int, List<byte[]>> sll = new SortedList<int, List<byte[]>>();

            for (int i = 0; i < bc.Count; i++)
            {
                foreach (CommandProcedure cp in bc.Values[i])
                {
                    int command = cp.GetHashCode();
                    if (sll.ContainsKey(command))
                    {
                        cp.Recv = sll[command];
                    }
                    else
                    {
                        List<byte[]> l = new List<byte[]>();
                        foreach (byte[] bl in cp.Command)
                        {
                            // msg is always true here; streem is passed as the adapter's st flag.
                            l.Add(Send(bl, true, streem));
                        }

                        cp.Recv = l;
                        sll.Add(command, l);
                    }
                }
            }

            return bc;
        }
    }

    public class SerialProcWork
    {
        public event Action<SerialProcCtrler> DoWork;
        public event Action<SerialProcWorkArgs> ProgressChanged;
        public event Action<SerialProcWorkArgs> RunWorkerCompleted;

        /// <summary>
        /// Without a completion handler, both results and exceptions from the work are discarded.
        /// </summary>
        public SerialProcWork(Action<SerialProcCtrler> wk)
        {
            DoWork += wk;
        }

        public SerialProcWork(Action<SerialProcCtrler> wk, Action<SerialProcWorkArgs> comp)
        {
            DoWork += wk;
            RunWorkerCompleted = comp;
        }

        public SerialProcWork(Action<SerialProcCtrler> wk, Action<SerialProcWorkArgs> prog, Action<SerialProcWorkArgs> comp)
        {
            DoWork += wk;
            ProgressChanged += prog;
            RunWorkerCompleted = comp;
        }

        /// <summary>
        /// Runs the work on the calling thread; nothing here moves it to another thread or
        /// dispatcher.
        /// </summary>
        public void Start(CommAdapter com)
        {
            SerialProcCtrler spc = new SerialProcCtrler(com, this);

            try
            {
                // Any exception thrown inside the work, including one from the adapter, becomes
                // the completion argument instead of a result.
                DoWork(spc);
            }
            catch (Exception ex)
            {
                WorkerComplete(ex);
                return;
            }

            // The overload is chosen at compile time, so a Result that happens to be an Exception
            // still arrives as Result, not as Exception.
            WorkerComplete(spc.Result);
        }

        public void ReportProgress(int p)
        {
            // Does nothing when no progress handler is attached.
            if (ProgressChanged != null)
            {
                ProgressChanged(new SerialProcWorkArgs(p));
            }
        }

        public void WorkerComplete(object o)
        {
            if (RunWorkerCompleted != null)
            {
                RunWorkerCompleted(new SerialProcWorkArgs(o));
            }
        }

        public void WorkerComplete(Exception ex)
        {
            if (RunWorkerCompleted != null)
            {
                RunWorkerCompleted(new SerialProcWorkArgs(ex));
            }
        }
    }
}
