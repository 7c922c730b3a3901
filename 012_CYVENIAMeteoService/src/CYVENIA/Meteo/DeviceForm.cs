using System;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo
{
    /// <summary>Общая основа окон датчиков: IHandler передаёт всё своему презентеру.</summary>
    public class DeviceForm : Form, IHandler
    {
        private DevicePresenter presenter;

        protected DevicePresenter Presenter
        {
            get { return presenter; }
            set
            {
                presenter = value;
                Text = presenter.Text;
            }
        }

        string IHandler.Name
        {
            get { return presenter.Name; }
            set
            {
                presenter.Name = value;
                Text = presenter.Text;
            }
        }

        public XmlElement FillXmlElement(XmlElement xmlElement)
        {
            return presenter.FillXmlElement(xmlElement);
        }

        public void LoadFromElement(XmlElement xmlElement)
        {
            presenter.LoadFromElement(xmlElement);
        }

        public event EventHandler<StormEventArgs> Storm
        {
            add { presenter.Storm += value; }
            remove { presenter.Storm -= value; }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            presenter.Close();
            base.OnFormClosed(e);
        }

        /// <summary>Выполняет действие в потоке окна; данные приходят из потока связи.</summary>
        protected void Display(Action action)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }
    }
}
