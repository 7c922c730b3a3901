using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Tests
{
	// Device windows run in a temporary working folder, so their DATA folder is the test's own.
	public abstract class WindowTest : IDisposable
	{
		private readonly string previous = Environment.CurrentDirectory;
		protected readonly string Folder = Path.Combine(Path.GetTempPath(), "cyvenia-" + Guid.NewGuid().ToString("N"));

		protected WindowTest()
		{
			Directory.CreateDirectory(Folder);
			Environment.CurrentDirectory = Folder;
		}

		public void Dispose()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				form.Close();
			Application.DoEvents();
			Environment.CurrentDirectory = previous;
		}

		protected static byte[] P(string text)
		{
			return Encoding.ASCII.GetBytes(text);
		}

		// Parameters whose storm criteria hold the same thresholds day and night.
		protected static XmlElement AllDay(string thresholds)
		{
			var doc = new XmlDocument();
			var criteria = new H24StormsCriteria(new TimeOfDayCriteria(TimeSpan.Zero, thresholds), new TimeOfDayCriteria(TimeSpan.Zero, thresholds));
			XmlElement parameters = doc.CreateElement("Parameters");
			parameters.AppendChild(criteria.FillXmlElement(doc.CreateElement("Criteria")));
			return parameters;
		}

		// A CRC8 frame as a device sends it at 1200 baud, without a channel digit.
		protected static byte[] Frame(byte[] data)
		{
			int crc = Custom.CRC08(data);
			return Custom.Concat(P(" "), data, new[] { (byte)(crc >> 4 | 0x40), (byte)(crc & 0x0F | 0x40) }, P("\r"));
		}

		protected static void Until(Func<bool> condition)
		{
			var watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.ElapsedMilliseconds > 5000)
					throw new TimeoutException("the window did not show it in time");
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		protected static string Value(Control form, string name)
		{
			return form.Controls.Find(name, true).Single().Text;
		}

		protected static string Status(Form form)
		{
			return form.Controls.OfType<StatusStrip>().Single().Items[0].Text;
		}

		// Clicks a menu command whose dialog is modal; answer runs on that dialog once it shows.
		protected static void Command<T>(Form form, string text, Action<T> answer) where T : Form
		{
			Answer(answer);
			form.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == text).PerformClick();
		}

		// Answers the next modal dialog of type T.
		protected static void Answer<T>(Action<T> answer) where T : Form
		{
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
				if (dialog == null)
					return;
				timer.Stop();
				answer(dialog);
				dialog.Close();
			};
			timer.Start();
		}

		protected static object Field(object target, string name)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				var field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
				if (field != null)
					return field.GetValue(target);
			}
			throw new MissingFieldException(name);
		}

		protected static Control Find(Control form, string name)
		{
			return form.Controls.Find(name, true).Single();
		}

		// A window made as the container makes it, on an emulator that sends one packet.
		protected static T Open<T>(Func<ILink, T> create, Emulator link, string shown) where T : Form
		{
			T form = create(link);
			form.Show();
			link.Open();
			Until(() => Value(form, "state") == shown);
			return form;
		}

		protected static void TimeOut(Emulator link)
		{
			link.Close();
			link.SetTimeoutInterval(200);
		}

		protected string[] Lines()
		{
			string day = Directory.GetFiles(Path.Combine(Folder, "DATA"), "*.YML", SearchOption.AllDirectories).Single();
			return File.ReadAllLines(day);
		}

		protected static readonly string TimeoutMessage = new ReceiveTimeoutException().Message;
	}
}
