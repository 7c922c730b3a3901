using System;
using System.IO;
using System.Windows.Forms;

namespace CYVENIA.Meteo.Container
{
    /// <summary>
    /// Главное окно: MDI-контейнер окон датчиков с панелью управления датчиками слева.
    /// </summary>
    public class Container : Form
    {
        private readonly DeviceControlPanel panel = new DeviceControlPanel();

        private static string SettingsFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Container.xml"); }
        }

        public Container()
        {
            Text = "Метеостанция";
            IsMdiContainer = true;
            ClientSize = new System.Drawing.Size(1000, 700);

            MenuStrip menu = new MenuStrip();
            menu.Items.Add("Панель датчиков").Click += (s, e) => panel.Show();
            MainMenuStrip = menu;

            panel.Dock = DockStyle.Left;
            panel.Width = 320;
            panel.HideButtonClick += (s, e) => panel.Hide();

            Controls.Add(panel);
            Controls.Add(menu);

            // The panel fills its tree of ports when it is created, so the settings are read after
            // the window is shown.
            Shown += (s, e) => panel.LoadFromXml(SettingsFile);
            FormClosing += (s, e) => panel.SaveInXml(SettingsFile);
        }
    }
}
