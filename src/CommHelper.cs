/*
 * Drives the serial link for one axis node at a time. It scans addresses to discover nodes, reads
 * parameters into their values, compares stored values with the device, writes parameters, polls
 * monitors, and sends the node's write and init scripts. The read, compare, write and monitor
 * paths share one pattern: BindCommunication builds commands for every value,
 * SerialProcCtrler.ExecCommands runs them, and a decode helper matches each response to its value
 * by ID. The bit 0x02 of byte 2 in a reply marks a device-side failure wherever it is checked.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace StepGo
{
    public class CommHelper
    {
        #region 自動認識

        /// <summary>
        /// Addresses 0 to 3 are probed.
        /// </summary>
        private const int MAX_SCAN_ADDRESS = 4;

        /// <summary>
        /// MAX_SCAN_ADDRESS までのアドレスを走査してノードを作成し、
        /// 取得できた物をコントローラの結果へ設定する
        /// </summary>
        public static void DecisionModels(SerialProcCtrler ctrl)
        {
            // Error notification is suppressed and stream mode entered for the whole scan, and the
            // finally block undoes them in reverse order even if a probe throws. Progress goes 0,
            // 25, 50, 75, and the Result is assigned only after the scan completes.
            StepLines result = new StepLines();
            ctrl.BeginCommErrorNoNotification();
            ctrl.BeginStreamComm();
            try
            {
                for (byte addr = 0; addr < MAX_SCAN_ADDRESS; addr++)
                {
                    System.Threading.Thread.Sleep(200);
                    MyTreeNode node = MakeNode(ctrl, addr);
                    ctrl.ReportProgress(100 * addr / MAX_SCAN_ADDRESS);
                    if (node != null) result.Add(node);
                }
            }
            finally
            {
                ctrl.EndStreamComm();
                ctrl.EndCommErrorNoNotification();
            }
            ctrl.Result = result;
        }

        private static MyTreeNode MakeNode(SerialProcCtrler ctrl, byte i)
        {
            byte[] buff;
            // The short 100 ms read timeout makes an empty address fail fast, and the caller's
            // timeout is restored in the finally block.
            int timeout = CommAdapter.Current.ReadTimeout;
            CommAdapter.Current.ReadTimeout = 100;
            try
            {
                // The probe frame is the address followed by 0x04. Any send failure means no node
                // is at that address.
                buff = ctrl.Send(new byte[] { i, 0x04 }, true, true);
            }
            catch
            {
                return null;
            }
            finally { CommAdapter.Current.ReadTimeout = timeout; }

            if (buff == null) return null;

            // The model text starts at byte 3 and is buff[0] - 4 bytes long. Carriage returns are
            // turned into backslashes before AxisNode.Load parses it.
            return AxisNode.Load(Encoding.ASCII.GetString(buff, 3, buff[0] - 4).Replace("\r", "\\"), i);
        }
        #endregion 自動認識

        #region 読み取りコマンド

        private static void DecodeDiffHelper(SortedList<int, List<CommandProcedure>> result, DriverData p)
        {
            try
            {
                // Sets the mark to Same when the device value equals the stored Value and to No
                // otherwise, without changing Value. If several commands carry the ID, the last
                // one decides, and a value with no matching command keeps its old mark.
                foreach (List<CommandProcedure> lcp in result.Values)
                {
                    foreach (CommandProcedure cp in lcp)
                    {
                        if (cp.ID == p.ID)
                        {
                            int val;
                            switch (p.Attribute.SignedType)
                            {
                                case SignedType.Signed:
                                    val = AELinkParser.GetValueS(cp.Recv[cp.Line], cp.Offset, cp.Size);
                                    break;
                                case SignedType.Unsigned:
                                    val = AELinkParser.GetValueU(cp.Recv[cp.Line], cp.Offset, cp.Size);
                                    break;
                                default:
                                    // An unknown SignedType, like a decode error, lands in the
                                    // catch and marks the value as Error.
                                    throw new Exception();
                            }
                            if (val == p.Value)
                            {
                                p.Mark = DriverData.MarkType.Same;
                            }
                            else
                            {
                                p.Mark = DriverData.MarkType.No;
                            }
                        }
                    }
                }
            }
            catch { p.Mark = DriverData.MarkType.Error; }
        }

        public static void DiffParameter(SerialProcCtrler ctrl, AxisNode an)
        {
            BindCommunication bc = new BindCommunication();
            foreach (Parameter p in an.Parameters)
            {
                bc.MakeCommands(an, p, BindCommunicationMakeType.Read);
            }
            SortedList<int, List<CommandProcedure>> result = ctrl.ExecCommands(bc, true);
            foreach (Parameter p in an.Parameters)
            {
                DecodeDiffHelper(result, p);
            }
        }
        /// <summary>
        /// 読み取りコマンドからパラメータへ代入
        /// </summary>
        private static void DecodeReadHelper(SortedList<int, List<CommandProcedure>> result, DriverData p)
        {
            // Decoding happens before the status check, so a malformed reply also ends in the
            // catch as Error.
            try
            {
                foreach (List<CommandProcedure> lcp in result.Values)
                {
                    foreach (CommandProcedure cp in lcp)
                    {
                        if (cp.ID == p.ID)
                        {
                            int val;
                            switch (p.Attribute.SignedType)
                            {
                                case SignedType.Signed:
                                    val = AELinkParser.GetValueS(cp.Recv[cp.Line], cp.Offset, cp.Size);
                                    break;
                                case SignedType.Unsigned:
                                    val = AELinkParser.GetValueU(cp.Recv[cp.Line], cp.Offset, cp.Size);
                                    break;
                                default:
                                    throw new Exception();
                            }
                            // Value is overwritten only when the reply's status bit 0x02 is clear.
                            if (((cp.Recv[cp.Line][2]) & 0x02) == 0)
                            {
                                p.Value = val;
                                p.Mark = DriverData.MarkType.Same;
                            }
                            else
                            {
                                p.Mark = DriverData.MarkType.Error;
                            }
                        }
                    }
                }
            }
            catch { p.Mark = DriverData.MarkType.Error; }
        }

        /// <summary>
        ///  BindCommunication で作成したコマンドを送ってパラメータを更新
        /// </summary>
        /// <param name="ctrl">送信コントローラー</param>
        /// <param name="an">ノード</param>
        public static void ReadParameter(SerialProcCtrler ctrl, AxisNode an)
        {
            // All parameters are requested in one ExecCommands batch, and only then is each
            // parameter decoded from the combined result.
            BindCommunication bc = new BindCommunication();
            foreach (Parameter p in an.Parameters)
            {
                bc.MakeCommands(an, p, BindCommunicationMakeType.Read);
            }
            SortedList<int, List<CommandProcedure>> result = ctrl.ExecCommands(bc, true);
            foreach (Parameter p in an.Parameters)
            {
                DecodeReadHelper(result, p);
            }
        }
        #endregion 読み取りコマンド

        #region 書き込みコマンド

        /// <summary>
        /// 取得したパラメータのデータから、書き込みコマンドを実行する
        /// 各ノードに対して作成されたパラメータのコマンドはハッシュで管理される
        /// 同じ書き込んだコマンドは除かれて実行される
        /// </summary>
        /// <param name="ctrl">送信コントローラー</param>
        /// <param name="an">ノード</param>
        public static void WriteParameter(SerialProcCtrler ctrl, AxisNode an)
        {
            // Every parameter is range-checked before any command runs, so one out-of-range value
            // throws with a localized message and nothing is written.
            BindCommunication bc = new BindCommunication();
            foreach (Parameter p in an.Parameters)
            {
                if (p.IsRange != Parameter.ValueRange.Normal)
                {
                    ParameterAttribute pa = p.ParameterAttribute;
                    string range = p.IsRange == Parameter.ValueRange.LowerLimit ? StepGo.Properties.Resources.Lower : StepGo.Properties.Resources.Upper;

                    throw new Exception(string.Format(StepGo.Properties.Resources.SettingLimitedMessage, pa.LocalizationName, range, an.AddressName));
                }
                bc.MakeCommands(an, p, BindCommunicationMakeType.Write);
            }
            ctrl.ExecCommands(bc, true);
            /* マーカー更新 */
            foreach (Parameter p in an.Parameters)
            {
                // Marks are reset only after ExecCommands returns; if it throws, they keep their
                // earlier state.
                p.Mark = DriverData.MarkType.Same;
            }
        }
        #endregion 書き込みコマンド

        #region モニタ処理
        /// <summary>
        /// モニタ更新
        /// </summary>
        /// <param name="ctrl">送信コントローラー</param>
        /// <param name="an">ノード</param>
        public static void ReadMoniter(SerialProcCtrler ctrl, AxisNode an, DateTime dt)
        {
            // This uses the same read decoding as ReadParameter, but passes false to ExecCommands.
            // The node's timestamp is set to the caller's tick time, not the time the replies
            // arrived.
            BindCommunication bc = new BindCommunication();
            foreach (Monitor m in an.Monitors)
            {
                bc.MakeCommands(an, m, BindCommunicationMakeType.Monitor);
            }
            SortedList<int, List<CommandProcedure>> result = ctrl.ExecCommands(bc, false);
            foreach (Monitor m in an.Monitors)
            {
                DecodeReadHelper(result, m);
            }
            an.LastUpdateParameters = dt;
        }
        #endregion モニタ処理

        #region 特殊処理
        internal static void ParamaterWrite(SerialProcCtrler c, AxisNode an)
        {
            SendSingleCommand(c, an, an.WriteCommand);
        }

        /// <summary>
        /// WriteCommand と InitCommand 用のコマンドを複数行対応で作成し、送信する
        /// </summary>
        private static void SendSingleCommand(SerialProcCtrler c, AxisNode an, string cmds)
        {
            // Pretreatment prepares the script for the node's address, and MakeCommands splits it
            // into frames that are sent one by one. The first missing reply, or reply with bit
            // 0x02 set, throws and skips the remaining frames. The 10 ms pause separates
            // consecutive frames.
            foreach (byte[] buff in CommandProcedure.MakeCommands(CommandProcedure.Pretreatment(an.Address, cmds)))
            {
                byte[] ret = c.Send(buff, true, true);
                if (ret == null || (ret[2] & 0x02) != 0) throw new Exception(StepGo.Properties.Resources.NoExecComm);
                System.Threading.Thread.Sleep(10);
            }
        }

        internal static void ParamaterInit(SerialProcCtrler c, AxisNode an)
        {
            SendSingleCommand(c, an, an.InitCommand);
        }
        #endregion
    }
}
