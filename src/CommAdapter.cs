/*
 * Owns the serial port and a background thread that takes queued work items one at a time and runs
 * them against this adapter. Send frames a request as a length byte, the payload and a checksum,
 * reads a reply framed the same way and checks its sum. Two counters shape its behaviour: one
 * suppresses error notifications and one drives IsComming and ChangeComming. A leading 0xff byte
 * in a request is handled locally as a delay.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Threading;
using StepGo.Properties;
using System.Windows;

namespace StepGo
{
	/// <summary>
	/// Comm adapter.
	/// </summary>
	public class CommAdapter
	{
		#region Class AdapterCommEventArgs
		/// <summary>
		/// Class AdapterCommEventArgs
		/// </summary>
		public class AdapterCommEventArgs{
			/// <summary>
			/// 送信した生データを取得
			/// </summary>
			/// <value>The send.</value>
			public byte[] Send {get;private set;}
			/// <summary>
			/// 受信生データを取得
			/// </summary>
			/// <value>The recv.</value>
			public byte[] Recv {get;private set;}
			/// <summary>
			/// 発生した例外を取得
			/// </summary>
			/// <value>The exception.</value>
			public Exception Exception{get;private set;}
			public string Text{get;private set;}
			/// <summary>
			/// 送信したものを16進文字列で取得
			/// </summary>
			/// <value>The send text.</value>
			public string SendText{
				get{ 
					if (Send == null) {
						return "";
					}
					return ChgBin2String (Send);
				}
			}
			/// <summary>
			/// 受信したものを16進文字列で取得
			/// </summary>
			/// <value>The recv text.</value>
			public string RecvText{
				get{ 
					if (Recv == null) {
						return "";
					}
					return ChgBin2String (Recv);
				}
			}

			public AdapterCommEventArgs(){
			}
			public AdapterCommEventArgs(string t){
				Text = t;
			}
			public AdapterCommEventArgs(Exception ex){
				Exception = ex;
			}
			public AdapterCommEventArgs(byte[] sd, byte[] ret){
				Send = sd;
				Recv = ret;
			}
			/// <summary>
			/// Each byte becomes two uppercase hex digits followed by a space, e.g. {0x04,0xAB}
			/// gives "04 AB ".
			/// </summary>
			protected string ChgBin2String(byte[] bin){
				string ret = "";
				if (bin == null) {
					return ret;
				}
				string xx;
				foreach (byte b in bin) {
					xx = Convert.ToString (b, 16);
					xx = xx.ToUpper ();
					if (xx.Length == 1) {
						xx = "0" + xx;
					}
					ret = ret + xx+" ";
				}
				return ret;
			}
		}
		#endregion

		public static CommAdapter Current{ get; private set;}
		/// <summary>
		/// 通信イベント
		/// 呼ばれるスレッドに注意！
		/// </summary>
		public event Action<AdapterCommEventArgs> Comming;
		SerialPort serialPort;
		Thread serialThread;

		public ConcurrentQueue<SerialProcWork> Works{get;set;}
		bool serialProcRunning = true;

		/// <summary>
		/// Nesting counter; SendL raises its error notifications only while this is zero.
		/// </summary>
		int noNotification = 0;
		int streamComm = 0;

		/// <summary>
		/// Starts signaled so the first Send proceeds; each Send waits on it and sets it again in
		/// finally, so requests never overlap on the port.
		/// </summary>
		AutoResetEvent sendEvent = new AutoResetEvent (true);

		/// <summary>
		/// Initializes a new instance of the <see cref="CommAdapter"/> class.
		/// </summary>
		public CommAdapter ()
		{
			Works = new ConcurrentQueue<SerialProcWork>();
			serialThread = new Thread(SerialProc);
			Application.Current.Exit += Current_Exit;
			serialThread.Start ();
		}

		void Current_Exit (object sender, System.Windows.ExitEventArgs e)
		{
			// Clearing the flag lets the loop end at its next check; the 100 ms pause covers its
			// 50 ms idle sleep before the thread is aborted.
			serialProcRunning = false;
			Thread.Sleep (100);
			serialThread.Abort ();
		}

		/// <summary>
		/// Polls every 50 ms while the queue is empty and pauses 10 ms after each item, so Comming
		/// handlers raised by work items run on this thread.
		/// </summary>
		void SerialProc(){
			SerialProcWork work;
			while(serialProcRunning){
				if (!Works.TryDequeue (out work)) {
					Thread.Sleep (50);
				} else {
					work.Start (this);
					Thread.Sleep (10);
				}
			}
		}

		/// <summary>
		/// OPEN
		/// </summary>
		/// <param name="name">Name.</param>
		public void Open(string name){
			// Opens at 38400 baud with even parity and a 1000 ms read timeout; a failure is
			// reported through Comming rather than thrown.
			try{
				streamComm = 0;
				serialPort = new SerialPort (name, 38400);
				serialPort.ReadTimeout = 1000;
				serialPort.Parity = Parity.Even;
				serialPort.Open();
				Current = this;
			}catch(Exception ex){
				if (Comming != null) {
					Comming.Invoke(new AdapterCommEventArgs(ex));
				}
			}
		}
		public bool IsOpen{
			get{ 
				if (serialPort == null) {
					return false;
				} else {
					return serialPort.IsOpen;
				}
			}
		}
		/// <summary>
		/// CLOSE
		/// </summary>
		public void Close(){
			// Before any Open, serialPort is null, and the resulting exception is reported through
			// Comming like any other close failure.
			try{
				serialPort.Close ();
			}catch(Exception ex){
				if (Comming != null) {
					Comming.Invoke(new AdapterCommEventArgs(ex));
				}
			}
		}

		public void BeginCommErrorNoNotification(){
			noNotification++;
		}
		/// <summary>
		/// Decrements only while above zero, so an unmatched End call cannot make the count
		/// negative.
		/// </summary>
		public void EndCommErrorNoNotification(){
			if (!IsCommErrorNotification) {
				noNotification--;
			}
		}
		bool IsCommErrorNotification{
			get{ 
				return noNotification == 0;
			}
		}

		/// <summary>
		/// ChangeComming fires only when the count moves between zero and nonzero, not on nested
		/// calls.
		/// </summary>
		public void BeginStreamComm(){
			bool b = IsComming;
			streamComm++;
			if (b != IsComming) {
				if (ChangeComming != null) {
					ChangeComming.Invoke (IsComming);
				}
			}
		}
		public void EndStreamComm(){
			bool b = IsComming;
			if (IsComming) {
				streamComm--;
			}
			if (b != IsComming) {
				if (ChangeComming != null) {
					ChangeComming.Invoke (IsComming);
				}
			}
		}

		/// <summary>
		/// IsComming
		/// </summary>
		/// <value><c>true</c> if this instance is comming; otherwise, <c>false</c>.</value>
		public bool IsComming{
			get{ return streamComm != 0;}
		}

		public event Action<bool> ChangeComming;

		/// <summary>
		/// STEP GOに送信
		/// </summary>
		/// <returns>The send.</returns>
		/// <param name="sd">Sd.</param>
		/// <param name="msg">If set to <c>true</c> message.</param>
		public byte[] Send(byte[] sd , bool msg = true, bool stream = true){
			byte[] ret;
			// With 0x00 next, bytes 2 to 5 are a little-endian delay in ms, e.g. FF 00 E8 03 00 00
			// sleeps 1000 ms. The port is never touched, and the fixed reply carries a valid sum:
			// 4+0xFF+0 = 0x103, low byte 0x03.
			if (sd [0] == 0xff) {
				if (sd [1] == 0) {
					uint tm = 0;
					tm |= sd [2];
					tm |= (uint)sd [3] << 8;
					tm |= (uint)sd [4] << 16;
					tm |= (uint)sd [5] << 24;
					if (Comming != null) {
						Comming.Invoke (new CommAdapter.AdapterCommEventArgs (string.Format (Resources.Wait, tm)));
					}
					Thread.Sleep ((int)tm);
				}
				return new byte[] {0x04,0xff,0x00,0x03};
			}
			sendEvent.WaitOne ();
			if (stream) {
				BeginStreamComm ();
			}
			try{
				ret = SendL (sd, stream);
				if (msg && Comming != null) {
					Comming.Invoke(new AdapterCommEventArgs(sd , ret));
				}
			}catch(Exception ex){
				if (msg && Comming != null) {
					Comming.Invoke(new AdapterCommEventArgs(ex));
				}
				throw ex;
			}finally{
				sendEvent.Set ();
				EndStreamComm ();
			}

			return ret;
		}

		/// <summary>
		/// Returns null instead of throwing when writing or reading fails or the reply checksum
		/// does not match.
		/// </summary>
		protected byte[] SendL(byte[] sd, bool stream = true){
			byte[] ret = null;

			if (stream) {
				BeginStreamComm ();
			}
			try{
				serialPort.DiscardInBuffer ();
				serialPort.DiscardOutBuffer ();
				Write(sd);
				ret = Read();
			}catch(Exception ex){
				if (IsCommErrorNotification && Comming != null) {
					Comming.Invoke (new AdapterCommEventArgs (ex));
				}
				return null;
			}finally{
				EndStreamComm ();
			}

			if (MakeSum (ret) != ret [ret.Length - 1]) {
				if (IsCommErrorNotification && Comming != null) {
					Comming.Invoke (new AdapterCommEventArgs (new Exception (Resources.CommAbnormalPacketChecksum)));
				}
				return null;
			}
			return ret;
		}

		/// <summary>
		/// Adds every byte except the last and keeps the low 8 bits, the same sum Write appends.
		/// </summary>
		private byte MakeSum(byte[] recv){
			uint ret = 0;
			for (int i = 0; i < recv.Length - 1; i++) {
				ret += recv [i];
			}
			return (byte)(ret & 0xff);
		}
		private void Write(byte[] sd){
			// Frame is the total length, the payload, then the byte sum of all earlier bytes;
			// payload 10 20 becomes 04 10 20 34, since 4+0x10+0x20 = 0x34.
			byte[] wk = new byte[2 + sd.Length];
			wk [0] = (byte)(2 + sd.Length);
			byte sum = wk [0];
			for (int n = 1; n < sd.Length + 1; n++) {
				wk [n] = sd [n - 1];
				sum += sd [n - 1];
			}
			wk [wk.Length - 1] = sum;
			serialPort.Write(wk , 0 , wk.Length);
		}

		/// <summary>
		/// The first byte, read under ReadTimeout, is the total length and must be at least 4; then
		/// up to 100 waits of 20 ms, about 2 s, for the remaining length-1 bytes.
		/// </summary>
		private byte[] Read(){
			byte[] xx = new byte[1];
			serialPort.Read(xx , 0 , 1);
			if(xx[0] < 4)
				throw new Exception ();
			
			byte[] recv = new byte[xx[0]];
			recv[0] = xx [0];
			int cnt = 0;
			while(serialPort.BytesToRead < recv [0] - 1){
				Thread.Sleep(20);
				cnt++;
				if(cnt > 100)
					throw new Exception();
			}
			serialPort.Read(recv, 1, recv[0]-1);
			return recv;
		}

		public int PollingTime {
			get;set;
		}

		/// <summary>
		/// Gets or sets the read timeout.
		/// </summary>
		/// <value>The read timeout.</value>
		public int ReadTimeout {
			get{ return serialPort.ReadTimeout;}
			set{ serialPort.ReadTimeout = value;}
		}



	}
}
