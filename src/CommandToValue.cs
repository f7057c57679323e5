/*
 * Builds the byte commands for reading or writing one drive parameter from script text.
 * CommandToValue holds the read and write scripts and where a reply value sits. MakeReadCommand
 * and MakeWriteCommand first pass a script through Pretreatment, which addresses each line. The
 * write path then fills in placeholders, and the CommandProcedure constructor turns the text into
 * byte arrays with MakeCommands. Depending on the direction, the constructor copies the size,
 * offset, line and bind settings.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;
using System.Collections.Generic;

namespace StepGo
{
    public class CommandToValue
    {
        /// <summary>
        /// Both constructors set ReadOffset to 3 and Size to 2, so these are the defaults whenever
        /// a script does not override them.
        /// </summary>
        public CommandToValue()
        {
            ReadOffset = 3;
            Size = 2;
        }

        public CommandToValue(uint cnt)
        {
            ID = cnt;
            ReadOffset = 3;
            Size = 2;
        }

        public uint ID { get; set; }
        /// <summary>
        /// Освновной размер команды (для определения значения регистра в праметра pn)
        /// </summary>
        public byte Size { get; set; }
        /// <summary>
        /// Команда
        /// </summary>
        public string ReadCommand { get; set; }
        /// <summary>
        /// Смещение в результате выполнения комадны
        /// </summary>
        public byte ReadOffset { get; set; }
        /// <summary>
        /// Линетральное выполнение команды
        /// </summary>
        public int ReadLine { get; set; }
        /// <summary>
        /// Является пследнем получаемым параметром
        /// </summary>
        public bool ReadBind { get; set; }

        /// <summary>
        /// Команда записи
        /// </summary>
        public string WriteCommand { get; set; }
        /// <summary>
        /// Является пследней записываемым параметром
        /// </summary>
        public bool WriteBind { get; set; }

        internal CommandProcedure MakeReadCommand(byte address)
        {
            var txt = CommandProcedure.Pretreatment(address, ReadCommand);

            return new CommandProcedure(ID, txt, this, CommandProcedureOption.Read);
        }

        /// <summary>
        /// Pretreatment runs before the placeholders are replaced, so the address prefix is added
        /// to the template and not to the inserted text. With ID 12, &lt;pno&gt; becomes "12" and
        /// &lt;pval&gt; is read from the node under key "p12".
        /// </summary>
        internal CommandProcedure MakeWriteCommand(byte address, AxisNode an)
        {
            var txt = CommandProcedure.Pretreatment(address, WriteCommand);
            txt = txt.Replace("<pno>", ID.ToString());
            var key = string.Format("p{0}", ID);
            var data = an.GetData(key).Value.ToString();
            txt = txt.Replace("<pval>", data);

            return new CommandProcedure(ID, txt, this, CommandProcedureOption.Write);
        }
    }

    public class CommandProcedure
    {
        string cmd;
        public CommandProcedure(uint id, string cmd, CommandToValue cv, CommandProcedureOption op)
        {
            ID = id;
            Size = cv.Size;
            // Only reads copy Offset and Line, so a write procedure keeps both at 0; Size is
            // copied for both directions.
            switch (op)
            {
                case CommandProcedureOption.Read:
                    Offset = cv.ReadOffset;
                    Line = cv.ReadLine;
                    Bind = cv.ReadBind;
                    break;
                case CommandProcedureOption.Write:
                    Bind = cv.WriteBind;
                    break;
            }
            this.cmd = cmd;
            Command = MakeCommands(cmd);            
        }

        /// <summary>
        /// Lines are trimmed, and only those starting with "time" or "send" produce a byte array;
        /// every other line is skipped. The token after the first space is the argument, so a line
        /// without one throws.
        /// </summary>
        public static List<byte[]> MakeCommands(string cmd)
        {
            List<byte[]> lst = new List<byte[]>();

            string[] rpl = { Environment.NewLine, "\n", "\r" };
            string[] txt = cmd.Split(rpl, StringSplitOptions.None);

            try
            {
                foreach (var t in txt)
                {
                    var tt = t.Trim();
                    if (tt.IndexOf("time") == 0)
                    {
                        // The first two bytes are fixed and the last four hold the number low byte
                        // first. For "time 300" (0x12C) that gives 0xff 0x00 0x2C 0x01 0x00 0x00.
                        byte[] tima = new byte[6] { 0xff, 0x00, 0x00, 0x00, 0x00, 0x00 };
                        UInt32 tim = Convert.ToUInt32(tt.Split(' ')[1]);
                        tima[2] = (byte)(tim & 0xff);
                        tima[3] = (byte)((tim >> 8) & 0xff);
                        tima[4] = (byte)((tim >> 16) & 0xff);
                        tima[5] = (byte)((tim >> 24) & 0xff);
                        lst.Add(tima);
                    }
                    else if (tt.IndexOf("send") == 0)
                    {
                        // A parse that yields an empty array adds nothing, so the list can end up
                        // shorter than the number of send lines.
                        byte[] cmdt = AETermCommandParser.Parser(tt.Split(' ')[1]);
                        if (cmdt.Length != 0)
                            lst.Add(cmdt);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is shown to the user and then rethrown, so the caller still gets the
                // exception and no partial list is returned.
                System.Windows.MessageBox.Show(ex.Message, "x", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                throw;
            }
            return lst;
        }

        /// <summary>
        /// Lines that IsExecCommand accepts pass through unchanged. Any other line becomes a send
        /// to the given address, e.g. address 5 and "x" give "send b1(5),x". Every result ends with
        /// a newline.
        /// </summary>
        public static string RestoringOptional(byte a, string cmd)
        {
            if (!AETermCommandParser.IsExecCommand(cmd))
            {
                cmd = "send " + string.Format("b1({0}),", a) + cmd;
            }

            return cmd + Environment.NewLine;
        }


        /// <summary>
        /// Null or whitespace-only text throws. Every split line, blank ones included, goes through
        /// RestoringOptional.
        /// </summary>
        public static string Pretreatment(byte a, string txt)
        {
            if (string.IsNullOrWhiteSpace(txt))
            {
                throw new Exception();
            }

            string[] rpl = { Environment.NewLine, "\n", "\r" };

            var txts = txt.Split(rpl, StringSplitOptions.None);

            string s = "";
            foreach (var txt1 in txts)
            {
                s += RestoringOptional(a, txt1);
            }

            return s;
        }

        public uint ID { get; private set; }
        public List<byte[]> Command { get; set; }
        public List<byte[]> Recv { get; set; }
        public bool Bind { get; set; }
        public byte Offset { get; set; }
        public byte Size { get; set; }
        public int Line { get; set; }

        /// <summary>
        /// cmd is the preprocessed text, with the address prefixes and any substituted values.
        /// </summary>
        public override string ToString()
        {
            return String.Format("script {0}", this.cmd);
        }

        /// <summary>
        /// Folds every byte of every command with multiplier 257, adding bytes when Bind is set and
        /// subtracting them otherwise. With one command {1, 2}, Bind gives 259 and no Bind gives
        /// -259, so the flag changes the hash.
        /// </summary>
        public override int GetHashCode()
        {
            int a = 0;
            foreach (var aa in Command)
            {
                foreach (byte b in aa)
                {
                    if (Bind)
                        a = a * 257 + b;
                    else
                        a = a * 257 - b;
                }
            }

            return a;
        }
    }
}
