/*
 * Collects the protocol commands needed for a set of driver values and groups them by each
 * command's hash code. Each value's ID is matched against the node's command table to build either
 * read or write commands for the node's address. Commands whose hash codes match share one list,
 * so callers can execute the whole collection as one batch and then look up each value's result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace StepGo
{
    public class BindCommunication : SortedList<int, List<CommandProcedure>>
    {
        /// <summary>
        /// パラメータ用を作成
        /// </summary>
        internal void MakeCommands(AxisNode an, DriverData p, BindCommunicationMakeType t)
        {
            /* 
             * p.ID とコマンドの紐付けをして、対応するコマンドを作成する
             */
            IEnumerable<CommandToValue> query = an.CommandToParameters.Where(b => b.ID == p.ID);
            // Every entry in CommandToParameters with the value's ID produces one command, and an
            // ID with no entry adds nothing. Monitor uses the same read command as Read, and only
            // Write also passes the node.
            CommandProcedure cp = null;
            foreach (CommandToValue ctvx in query)
            {
                switch (t)
                {
                    case BindCommunicationMakeType.Read:
                        cp = ctvx.MakeReadCommand(an.Address);
                        break;
                    case BindCommunicationMakeType.Write:
                        cp = ctvx.MakeWriteCommand(an.Address, an);
                        break;
                    case BindCommunicationMakeType.Monitor:
                        cp = ctvx.MakeReadCommand(an.Address);
                        break;
                }
                if (cp == null) throw new Exception();
                int hash = cp.GetHashCode();
                // Commands that hash equal are appended to the existing list rather than replacing
                // it.
                if (ContainsKey(hash))
                {
                    this[hash].Add(cp);
                }
                else
                {
                    this.Add(hash, new List<CommandProcedure>(new CommandProcedure[] { cp }));
                }
            }
        }
    }
}
