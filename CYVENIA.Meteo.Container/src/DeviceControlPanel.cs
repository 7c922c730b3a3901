/*
 * Shows a tree of serial-port connections and saves or restores the whole setup as an XML settings
 * file. When the panel loads at run time, it adds one root LinkTreeElement for each port name the
 * system reports, each opened at 1200 baud. The global location settings are held in static
 * members of DataElement. SetLongLat writes them and recalculates true time, and SaveInXml and
 * LoadFromXml round-trip them through a Settings/Global element. Each port node writes itself as a
 * Connection element. On load, those elements are matched back to the existing nodes by port name,
 * so only ports already in the tree get restored.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.Container
{
    public partial class DeviceControlPanel : UserControl
    {
        /// <summary>
        /// Raised only for a left click on the header image; the subscriber decides how the panel
        /// is actually hidden.
        /// </summary>
        public event EventHandler HideButtonClick;

        public DeviceControlPanel()
        {
            InitializeComponent();
        }

        // прорисовка банеля
        void TreeConnectionControl_Load(object sender, EventArgs e)
        {
            // Keeps the designer from listing and wrapping the real serial ports.
            if (!this.DesignMode)
            {
                foreach (string name in SerialPort.GetPortNames())
                {
                    // LoadFromXml later finds these nodes by their Name against the saved port
                    // name.
                    this.TreeConnectionView.Nodes.Add(new LinkTreeElement(new SerialPort(name, 1200)));
                }
            }
        }

        // скрыть панель
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            if (((MouseEventArgs)e).Button == MouseButtons.Left)
            {
                // Copying the delegate to a local means an unsubscribe between the null check and
                // the call cannot leave a null invoke.
                EventHandler handler = this.HideButtonClick;
                if (handler != null)
                {
                    handler(sender, e);
                }
            }
        }

        private void TreeConnectionView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Selects the node for any mouse button; otherwise a right-click would leave the
            // previous node selected.
            this.TreeConnectionView.SelectedNode = e.Node;
        }

        // задать Logitude & Latitude переменным
        public void SetLongLat(decimal longitude, decimal latitude, bool checkutc, string actind, string country = null)
        {
            DataElement.Longitude = longitude;
            DataElement.Latitude = latitude;
            DataElement.CheckUTC = checkutc;
            // Longitude is set first because this true-time calculation depends on the local
            // longitude.
            DataElement.TrueTimeCalculation(true, DateTime.Now); // расчет истинного времени по местной долготе места
            DataElement.Actindex = actind;
            DataElement.Country = country;
        }

        // записать приложение в XML - файл
        public void SaveInXml(string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Settings> </Settings>");

            XmlElement element = doc.CreateElement("Global");
            // Invariant culture always writes '.' as the decimal point, matching the invariant
            // parse in LoadFromXml.
            element.SetAttribute("longitude", DataElement.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
            element.SetAttribute("latitude", DataElement.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // bool.ToString gives "True" or "False", which bool.Parse reads back.
            element.SetAttribute("utctime", DataElement.CheckUTC.ToString());
            element.SetAttribute("index", DataElement.Actindex);
            element.SetAttribute("country", DataElement.Country);

            doc.DocumentElement.AppendChild(element);
            foreach (LinkTreeElement node in this.TreeConnectionView.Nodes)
            {
                // Ports with nothing assigned return null and are left out of the file.
                XmlElement portElement = node.FillXmlElement(doc.CreateElement("Connection"));
                if (portElement != null)
                {
                    doc.DocumentElement.AppendChild(portElement);
                }
            }

            doc.Save(filename);
        }

        // загрузить приложение из XML-файла
        public void LoadFromXml(string filename)
        {
            if (System.IO.File.Exists(filename)) // External File
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the document does not fetch external DTDs or entities while
                // loading.
                doc.XmlResolver = null;
                doc.Load(filename);

                XmlNode node = doc.SelectSingleNode("Settings/Global");
                // Missing attributes fall back to longitude 27.57, latitude 53.90, UTC true, and a
                // null index and country.
                this.SetLongLat(decimal.Parse(node.Attributes["longitude"] == null ? "27.57" : node.Attributes["longitude"].Value, System.Globalization.CultureInfo.InvariantCulture), // longitude: долгота
                                decimal.Parse(node.Attributes["latitude"] == null ? "53.90" : node.Attributes["latitude"].Value, System.Globalization.CultureInfo.InvariantCulture), // latitude: широта
                                bool.Parse(node.Attributes["utctime"] == null ? "True" : node.Attributes["utctime"].Value), // utctime: время utc
                                node.Attributes["index"] == null ? null : node.Attributes["index"].Value, // index: АМД
                                node.Attributes["country"] == null ? null : node.Attributes["country"].Value); // country: страна
                
                foreach (XmlElement element in doc.GetElementsByTagName("Connection")) // список узлов Connection
                {
                    // The key indexer returns null when no node has this name, for example when a
                    // saved port is no longer present; such entries are skipped.
                    LinkTreeElement portNode = (LinkTreeElement)this.TreeConnectionView.Nodes[element.GetAttribute("name")]; // в дереве получаем узел по Name
                    if (portNode != null)
                    {
                        portNode.LoadFromElement(element);
                    }
                }
            }
        }
    }
}
