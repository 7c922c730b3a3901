/*
 * Named handler contract covering XML save and load, closing, and a Storm event.
 */
using System;
using System.Xml;

namespace CYVENIA.Meteo.Service {
	public interface IHandler {
		string Name { get; set; }

		void Close();
		XmlElement FillXmlElement(XmlElement xmlElement);
		void LoadFromElement(XmlElement xmlElement);

		event EventHandler<StormEventArgs> Storm;
	}
}
