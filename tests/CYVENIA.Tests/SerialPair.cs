/*
 * Gives each test its own pair of linked pseudo-terminals under a fresh temporary folder, plus
 * methods to read and write the far end. The far stream is opened on first use and closed in
 * Dispose, which also stops socat, waits for it to exit and deletes both links.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using CYVENIA.Communication;

namespace CYVENIA.Tests
{
	// A socat pair of terminals (stubs/serial): the port under test opens Near, the test talks
	// through Far. Mono never raises DataReceived, so Deliver calls the port's own handler.
	public sealed class SerialPair : IDisposable
	{
		private readonly Process socat;
		public readonly string Near;
		public readonly string Far;
		private FileStream far;

		/// <summary>
		/// A fixed near path makes the terminal appear under a chosen device name, as the port-list
		/// test needs.
		/// </summary>
		public SerialPair(string near = null)
		{
			string folder = Path.Combine(Path.GetTempPath(), "cyvenia-tty-" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(folder);
			Near = near ?? Path.Combine(folder, "ttyNear");
			Far = Path.Combine(folder, "ttyFar");
			socat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", Near, Far)) { UseShellExecute = false });
			// The links appear only after socat starts, so the constructor polls for both for at
			// most 100 × 50 ms = 5 s, and it returns either way.
			for (int i = 0; i < 100 && !(File.Exists(Near) && File.Exists(Far)); i++)
				Thread.Sleep(50);
		}

		private FileStream FarStream
		{
			get { return far ?? (far = new FileStream(Far, FileMode.Open, FileAccess.ReadWrite)); }
		}

		public void Send(byte[] data)
		{
			FarStream.Write(data, 0, data.Length);
			FarStream.Flush();
			// The pause gives the bytes time to reach the near end before the caller delivers
			// them.
			Thread.Sleep(100);
		}

		public byte[] Receive(int count)
		{
			byte[] data = new byte[count];
			int offset = 0;
			// Read may return fewer bytes than asked for, so the loop reads until count bytes have
			// arrived; it blocks while none are available.
			while (offset < count)
				offset += FarStream.Read(data, offset, count - offset);
			return data;
		}

		public static void Deliver(SerialPort port)
		{
			// SerialDataReceivedEventArgs has no public constructor, so it is built by reflection
			// with SerialData.Chars. The port's private DataReceived handler is then invoked as
			// the event would invoke it.
			var args = (System.IO.Ports.SerialDataReceivedEventArgs)Activator.CreateInstance(typeof(System.IO.Ports.SerialDataReceivedEventArgs),
				BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { System.IO.Ports.SerialData.Chars }, null);
			typeof(SerialPort).GetMethod("DataReceived", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(port, new object[] { null, args });
		}

		public void Dispose()
		{
			if (far != null)
				far.Dispose();
			if (!socat.HasExited)
				socat.Kill();
			socat.WaitForExit();
			File.Delete(Near);
			File.Delete(Far);
		}
	}
}
