/*
 * Init turns each "connection" element into a serial port or TCP client hub and maps titles either
 * to a whole hub or to single channels, keeping an instrument string per channel title; Save
 * writes the same shape back. The string indexer finds a link by title, the integer one a hub by
 * position. Hubs are created but not opened here.
 */
using System;
using System.Xml;
using System.Net;
using System.Collections;
using System.Collections.Generic;

namespace CYVENIA.Communication
{
	// Loads connections from an XML config file into a list & a dictionary of links
	public class ConnectionManager : IEnumerable<Hub>
	{
		List<Hub> connections = new List<Hub>();
		Dictionary<string, ILink> links = new Dictionary<string,ILink>();
		Dictionary<string, string> instruments = new Dictionary<string, string>();

		public ILink this[string title]
		{
			get
			{
				// An empty map throws InvalidOperationException before the lookup; an unknown
				// title throws KeyNotFoundException from the dictionary.
				if (links.Count < 1)
					throw new InvalidOperationException("The Dictionary does not contain any list");
				if (title == null)
					throw new ArgumentNullException("title");
				return links[title];
			}
		}

		public Hub this[int index]
		{
			get
			{
				if (connections.Count < 1)
					throw new InvalidOperationException("The List does not contain any connection");
				if (index < 0 || index > connections.Count)
					throw new ArgumentOutOfRangeException("index");
				return connections[index];
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return connections.GetEnumerator();
		}

		IEnumerator<Hub> IEnumerable<Hub>.GetEnumerator()
		{
			return connections.GetEnumerator();
		}

		// Writes the connections in the form that Init reads.
		public void Save(string xmlfile)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("connections");
			doc.AppendChild(root);
			foreach (Hub hub in connections)
			{
				XmlElement connection = doc.CreateElement("connection");
				SerialPort serial = hub as SerialPort;
				if (serial != null)
				{
					connection.SetAttribute("type", "Serial Port");
					connection.SetAttribute("name", serial.PortName);
					connection.SetAttribute("rate", serial.BaudRate.ToString());
				}
				else
				{
					// TCP hubs are written from ToString's "ip:port" form, split at the last
					// colon.
					string address = hub.ToString();
					connection.SetAttribute("type", "TCP Client");
					connection.SetAttribute("ip", address.Substring(0, address.LastIndexOf(':')));
					connection.SetAttribute("port", address.Substring(address.LastIndexOf(':') + 1));
				}
				// Any title mapped to the hub itself becomes the connection's title attribute;
				// with several, the last one enumerated wins.
				foreach (KeyValuePair<string, ILink> link in links)
					if (link.Value == hub)
						connection.SetAttribute("title", link.Key);
				foreach (Channel channel in hub.Channels)
				{
					XmlElement channelElement = null;
					// A channel element is made only for channels that some title points to, and
					// each such title becomes a device carrying its stored instrument.
					foreach (KeyValuePair<string, ILink> link in links)
						if (link.Value == channel)
						{
							if (channelElement == null)
							{
								channelElement = doc.CreateElement("channel");
								channelElement.SetAttribute("index", channel.Index.ToString());
								connection.AppendChild(channelElement);
							}
							XmlElement device = doc.CreateElement("device");
							device.SetAttribute("title", link.Key);
							device.SetAttribute("instrument", instruments[link.Key]);
							channelElement.AppendChild(device);
						}
				}
				root.AppendChild(connection);
			}
			doc.Save(xmlfile);
		}

		public void Init(string xmlfile)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities named in the file are not fetched.
			doc.XmlResolver = null;
			doc.Load(xmlfile);

			foreach (XmlNode node in doc.GetElementsByTagName("connection"))
			{
				Hub p = ConnectionManager.Parse(node);
				if (p != null)
				{
					// A titled connection is linked as a whole and its channel elements are not
					// read; otherwise each device under each channel is linked to that channel.
					if (node.Attributes["title"] != null)
						links.Add(node.Attributes["title"].Value, p);
					else
						foreach (XmlNode Channel in node.SelectNodes("channel"))
						{
							string index = Channel.Attributes["index"].Value;
							foreach (XmlNode Device in Channel.SelectNodes("device"))
							{
								string title = Device.Attributes["title"].Value;
								string instrument = Device.Attributes["instrument"].Value;
								// The index goes to the 1-based ChannelList indexer, so values
								// outside 1 to 32 throw; a repeated title makes Dictionary.Add
								// throw ArgumentException.
								links.Add(title, p.Channels[Int32.Parse(index)]);
								instruments.Add(title, instrument);
							}
						}
					connections.Add(p);
				}
			}
		}

		private static Hub Parse(XmlNode connection)
		{
			XmlAttributeCollection attributes = connection.Attributes;
			// Returns null for a node with no attributes, no type, or a type other than "Serial
			// Port" or "TCP Client", and Init then skips it.
			if (attributes.Count > 0)
			{
				if (attributes["type"] != null)
				{
					string type = attributes["type"].Value;
					switch (type)
					{
						case "Serial Port":
							string name = attributes["name"].Value;
							string rate = attributes["rate"].Value;
							return new SerialPort(name, Int32.Parse(rate));
						case "TCP Client":
							string ip = attributes["ip"].Value;
							string port = attributes["port"].Value;
							return new TCPClient(IPAddress.Parse(ip), Int32.Parse(port));
					}
				}
			}
			return null;
		}
	}
}
