/*
 * Shared base of device presenters. At construction it subscribes to the link's PacketReceived and
 * creates a DataRecorder whose path is derived from the link and the descriptive text. It applies
 * optional storm criteria and saves or loads them as a Criteria child element. Subclasses supply
 * the packet handling and the storage of the criteria. Close undoes the subscription.
 */
using System;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo
{
    /// <summary>Общая часть презентеров датчиков: связь, запись данных и штормовые критерии.</summary>
    public abstract class DevicePresenter
    {
        protected ILink iLink;
        protected Descriptor descriptor;
        protected DataRecorder recorder;
        protected string text;
        private string name;

        public DevicePresenter(string name, ILink iLink, Descriptor descriptor)
        {
            this.name = name;
            this.iLink = iLink;
            this.descriptor = descriptor;
            // This text is used both as the window title and as part of the data path.
            this.text = descriptor.ToString(name);
            this.recorder = new DataRecorder(GetPath(text));
            iLink.PacketReceived += PacketReceived;
        }

        private string GetPath(string descriptiveName)
        {
            // Colons are removed from the whole name. For a link that prints as A:1 and the text
            // B, the path is the folder DATA joined with "A1 - B".
            return System.IO.Path.Combine("DATA", string.Format("{0} - {1}", iLink, descriptiveName).Replace(":", ""));
        }

        public string Name
        {
            get { return name; }
            set
            {
                string newText = descriptor.ToString(value);
                string path = GetPath(newText);
                // The recorder is renamed only when the derived path changes. Name and text are
                // updated after the rename, so a rename that throws leaves them as they were.
                if (path != recorder.Path)
                    recorder.Rename(path);
                name = value;
                text = newText;
            }
        }

        public string Text { get { return text; } }

        protected abstract H24StormsCriteria Criteria { get; set; }

        protected abstract void PacketReceived(object sender, ReceiveEventArgs e);

        public event EventHandler<StormEventArgs> Storm;

        /// <summary>Применяет критерии к значению и сообщает результат событием Storm.</summary>
        public double? CheckStorm(double value, bool up)
        {
            // Without criteria, no event is raised and null is returned.
            if (Criteria == null)
                return null;
            double? result = Criteria.Apply(value, up);
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot leave it null.
            EventHandler<StormEventArgs> handler = Storm;
            if (handler != null)
                handler(this, new StormEventArgs(result, up));
            return result;
        }

        public virtual void LoadFromElement(XmlElement parameters)
        {
            // A null element, or one without a Criteria child, leaves the current criteria
            // unchanged.
            XmlElement element = parameters == null ? null : (XmlElement)parameters.SelectSingleNode("Criteria");
            if (element != null)
                Criteria = new H24StormsCriteria(element);
        }

        public virtual XmlElement FillXmlElement(XmlElement parameters)
        {
            // With no criteria, parameters is returned unchanged.
            if (Criteria != null)
                parameters.AppendChild(Criteria.FillXmlElement(parameters.OwnerDocument.CreateElement("Criteria")));
            return parameters;
        }

        public virtual void Close()
        {
            iLink.PacketReceived -= PacketReceived;
        }
    }
}
