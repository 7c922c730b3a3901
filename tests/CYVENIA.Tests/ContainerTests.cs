/*
 * Drives the Container main window: a device or an interface block is assigned to a serial port
 * through the tree node's context menu, renamed, saved to Container.xml on close, restored on the
 * next start and removed. Dialogs are answered with Answer before the menu click that opens them.
 * Container.xml is deleted around the tests so each starts without saved setup; the storm test
 * builds a tree element alone through reflection and reads its threshold field.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.Container;
using CYVENIA.Meteo.D6253;
using CYVENIA.Meteo.D6446;
using CYVENIA.Meteo.Service;
using Xunit;

namespace CYVENIA.Tests
{
	public class ContainerTests : WindowTest
	{
		/// <summary>
		/// Container.xml sits beside the test binaries, the file the container writes on close.
		/// </summary>
		private static readonly string Settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Container.xml");

		private static TreeNode Start(out Container container, string port)
		{
			container = new Container();
			container.Show();
			var tree = (TreeView)Find(container, "TreeConnectionView");
			// The port node is added after the window shows, so Start waits for it by name.
			Until(() => tree.Nodes.ContainsKey(port));
			return tree.Nodes[port];
		}

		private static void Choose(ChoiceForm dialog, string device, int speed)
		{
			if (device != null)
			{
				var devices = (ComboBox)Find(dialog, "devices");
				// Single makes the test fail unless exactly one item has that name.
				devices.SelectedItem = devices.Items.Cast<string>().Single(d => d == device);
			}
			if (speed > 0)
				((ComboBox)Find(dialog, "speeds")).SelectedItem = speed;
			dialog.DialogResult = DialogResult.OK;
		}

		private static SerialPort Port(TreeNode node)
		{
			return (SerialPort)Field(node, "link");
		}

		private static bool IsOpen(SerialPort port)
		{
			return ((System.IO.Ports.SerialPort)Field(port, "serialPort")).IsOpen;
		}

		private static void Send(SerialPair pair, SerialPort port, string text)
		{
			// The line is a space, the text, CRC16 of the text as four upper-case hex digits and
			// CR, like the line in the D6440 CRC test.
			string crc = Custom.CRC16(P(text)).ToString("X4");
			pair.Send(P(" " + text + crc + "\r"));
			SerialPair.Deliver(port);
		}

		[Fact]
		public void DevicesAreAssignedRenamedKeptAcrossStartsAndRemoved()
		{
			File.Delete(Settings);
			try
			{
				using (var pair = new SerialPair("/dev/ttyUSB58"))
				{
					Container container;
					TreeNode node = Start(out container, "/dev/ttyUSB58");
					Answer<ChoiceDeviceAndSpeedForm>(d => Choose(d, "Осадкомер (D6446)", 9600));
					node.ContextMenuStrip.Items[0].PerformClick();
					var window = (D6446Form)container.MdiChildren.Single();
					Assert.Equal(9600, Port(node).BaudRate);
					Assert.True(IsOpen(Port(node)));
					Assert.Equal("/dev/ttyUSB58: Осадкомер (D6446)", node.Text);
					pair.Send(Frame(P("a0+235004000")));
					SerialPair.Deliver(Port(node));
					Until(() => Value(window, "t1") == "23.5");

					Answer<RenameDialogForm>(d => { d.Value = "Север"; d.DialogResult = DialogResult.OK; });
					node.ContextMenuStrip.Items[0].PerformClick();
					Assert.Equal("Осадкомер (Север)", window.Text);
					// After a reading has arrived the node also shows ": Онлайн".
					Assert.Equal("/dev/ttyUSB58: Осадкомер (Север): Онлайн", node.Text);
					// OK with no new value keeps the name.
					Answer<RenameDialogForm>(d => d.DialogResult = DialogResult.OK);
					node.ContextMenuStrip.Items[0].PerformClick();
					Assert.Equal("Осадкомер (Север)", window.Text);
					window.Location = new System.Drawing.Point(40, 30);
					// Country is set only for the close so it is saved; it is cleared again so the
					// restart must read it back from the file.
					DataElement.Country = "RU";
					container.Close();
					DataElement.Country = null;

					var settings = new XmlDocument();
					settings.Load(Settings);
					Assert.Equal("RU", settings.SelectSingleNode("Settings/Global/@country").Value);
					Assert.Equal("27.57", settings.SelectSingleNode("Settings/Global/@longitude").Value);
					var handler = (XmlElement)settings.SelectSingleNode("Settings/Connection[@name='/dev/ttyUSB58']/Handler");
					Assert.Equal("D6446Form", handler.GetAttribute("type"));
					Assert.Equal("Север", handler.GetAttribute("name"));
					// The x attribute comes from the window's Location set above.
					Assert.Equal("40", handler.GetAttribute("x"));
					Assert.NotNull(handler.SelectSingleNode("Parameters"));

					node = Start(out container, "/dev/ttyUSB58");
					Until(() => container.MdiChildren.Length == 1);
					window = (D6446Form)container.MdiChildren.Single();
					Assert.Equal("Осадкомер (Север)", window.Text);
					Assert.Equal(new System.Drawing.Point(40, 30), window.Location);
					Assert.Equal(9600, Port(node).BaudRate);
					Assert.Equal("RU", DataElement.Country);

					node.ContextMenuStrip.Items[2].PerformClick();
					// DoEvents lets the removed window finish disposing before it is checked.
					Application.DoEvents();
					Assert.True(window.IsDisposed);
					Assert.Empty(container.MdiChildren);
					Assert.False(IsOpen(Port(node)));

					// The same name again, while the old folder stays: the move fails and the name stays.
					Answer<ChoiceDeviceAndSpeedForm>(d => Choose(d, "Осадкомер (D6446)", 9600));
					node.ContextMenuStrip.Items[0].PerformClick();
					window = (D6446Form)container.MdiChildren.Single();
					pair.Send(Frame(P("a0+235004000")));
					SerialPair.Deliver(Port(node));
					Until(() => Value(window, "t1") == "23.5");
					Answer<RenameDialogForm>(d => { d.Value = "Север"; d.DialogResult = DialogResult.OK; });
					// The rename throws, and the name and title stay those of the new window.
					Assert.Throws<Exception>(() => node.ContextMenuStrip.Items[0].PerformClick());
					Assert.Equal("D6446", ((IHandler)window).Name);
					Assert.Equal("Осадкомер (D6446)", window.Text);
					container.Close();
				}
			}
			finally
			{
				DataElement.Country = null;
				File.Delete(Settings);
			}
		}

		[Fact]
		public void InterfaceBlockGivesChannelsAndIsTakenAway()
		{
			File.Delete(Settings);
			using (var pair = new SerialPair("/dev/ttyUSB59"))
			{
				Container container;
				TreeNode node = Start(out container, "/dev/ttyUSB59");
				Answer<ChoiceBlockSpeedForm>(d => Choose(d, null, 19200));
				node.ContextMenuStrip.Items[1].PerformClick();
				// An interface block gives the port 32 channel nodes.
				Assert.Equal(32, node.Nodes.Count);
				Assert.Equal(19200, Port(node).BaudRate);
				Assert.True(IsOpen(Port(node)));

				Answer<ChoiceDeviceForm>(d => Choose(d, "Яркомер (D6253)", 0));
				node.Nodes[2].ContextMenuStrip.Items[0].PerformClick();
				var window = (D6253Form)container.MdiChildren.Single();
				Send(pair, Port(node), "34001234xx");
				Until(() => Value(window, "luminance") == "1234");

				// The same item again takes the block away: channels gone, port closed, rate back
				// to 1200 and channel windows disposed.
				node.ContextMenuStrip.Items[1].PerformClick();
				Application.DoEvents();
				Assert.Empty(node.Nodes);
				Assert.False(IsOpen(Port(node)));
				Assert.Equal(1200, Port(node).BaudRate);
				Assert.True(window.IsDisposed);
				container.Close();
				File.Delete(Settings);
			}
		}

		[Fact]
		public void PanelHidesAndTheMenuShowsItAgain()
		{
			var container = new Container();
			container.Show();
			var panel = container.Controls.OfType<DeviceControlPanel>().Single();
			// The click handler is private, so it is called through reflection.
			typeof(DeviceControlPanel).GetMethod("pictureBox1_Click", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(panel, new object[] { null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
			Assert.False(panel.Visible);
			container.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Панель датчиков").PerformClick();
			Assert.True(panel.Visible);
			container.Close();
			File.Delete(Settings);
		}

		[Fact]
		public void StormAlertFollowsOnlyMoreSevereThresholds()
		{
			// LinkTreeElement is not public, so it is built through reflection around an emulator.
			var node = (TreeNode)Activator.CreateInstance(typeof(Container).Assembly.GetType("CYVENIA.Meteo.Container.LinkTreeElement"), new Emulator(P("1"), 1000));
			MethodInfo storm = node.GetType().GetMethod("iHandler_Storm", BindingFlags.Instance | BindingFlags.NonPublic);
			Action<double?, bool> raise = (c, up) => storm.Invoke(node, new object[] { null, new StormEventArgs(c, up) });
			raise(1000, false);
			Assert.Equal(1000.0, Field(node, "threshold"));
			// 500 replaces 1000; sending 500 again leaves it, and null clears the threshold.
			raise(500, false);
			raise(500, false);
			Assert.Equal(500.0, Field(node, "threshold"));
			raise(null, false);
			Assert.Null(Field(node, "threshold"));
		}
	}
}
