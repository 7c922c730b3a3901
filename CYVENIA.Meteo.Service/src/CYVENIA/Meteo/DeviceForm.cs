/*
 * Base window for a device: a two-column table of caption and value rows docked at the top, a menu
 * bar once a command is added, and a status strip at the bottom. Subclass constructors add their
 * rows and commands and assign Presenter. The IHandler members, the Storm event and closing all
 * forward to that presenter without a null check, so it must be set before any of them is used.
 * Every change to a control goes through Display, which runs it on the window's thread and drops
 * it once the window is disposed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo
{
    /// <summary>Общая основа окон датчиков: IHandler передаёт всё своему презентеру.</summary>
    public class DeviceForm : Form, IHandler
    {
        /// <summary>
        /// Assigned once by a subclass through the Presenter setter; every forwarding member below
        /// dereferences it directly.
        /// </summary>
        private DevicePresenter presenter;
        private readonly TableLayoutPanel values = new TableLayoutPanel();
        private readonly StatusStrip statusStrip = new StatusStrip();
        private readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel();
        private MenuStrip menu;
        /// <summary>
        /// Fixed client width. AddValue also uses it to cap plain labels at 320 px (520 − 200) so
        /// their text wraps.
        /// </summary>
        private const int ClientWidth = 520;

        public DeviceForm()
        {
            values.Dock = DockStyle.Top;
            values.ColumnCount = 2;
            values.AutoSize = true;
            values.Padding = new Padding(6);
            statusLabel.Spring = true;
            statusLabel.TextAlign = ContentAlignment.MiddleLeft;
            statusStrip.Items.Add(statusLabel);
            // The strip keeps a fixed height of 22 so OnLayout can add it to the table's bottom
            // when working out the needed height.
            statusStrip.AutoSize = false;
            statusStrip.Height = 22;
            Controls.Add(values);
            Controls.Add(statusStrip);
            ClientSize = new Size(ClientWidth, 240);
        }

        // Окно растёт, когда перенесённый текст состояния не помещается над строкой состояния.
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Example: a table ending at 250 px plus the 22 px strip needs 272. With a client
            // height of 240 the window grows to 272 and lays out a second time so the strip sits
            // below the last row.
            int height = values.Bottom + statusStrip.Height;
            if (height > ClientSize.Height)
            {
                ClientSize = new Size(ClientSize.Width, height);
                base.OnLayout(e);
            }
        }

        protected DevicePresenter Presenter
        {
            set
            {
                presenter = value;
                // The title follows the presenter's text, as it does after a rename through
                // IHandler.Name.
                Text = presenter.Text;
            }
        }

        /// <summary>Строка состояния.</summary>
        public string Status
        {
            set { Display(() => statusLabel.Text = value); }
        }

        /// <summary>Добавляет строку «подпись: значение».</summary>
        protected T AddValue<T>(string caption, string name, T label) where T : Control
        {
            label.Name = name;
            // Only an empty label gets the "----" placeholder; text already set by the caller is
            // kept.
            if (label.Text.Length == 0)
                label.Text = "----";
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Left;
            // This is an exact type test. Only a plain Label, such as the state row, wraps at 320
            // px. Any other type, including one derived from Label, gets bold 12-point text
            // instead.
            if (label.GetType() == typeof(Label))
                label.MaximumSize = new Size(ClientWidth - 200, 0);
            else
                label.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
            values.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            values.Controls.Add(label);
            // Each row holds two controls, so Count / 2 is the row count: after nine rows the
            // client height becomes 80 + 9 × 24 = 296. Each call also resets the width to
            // ClientWidth.
            ClientSize = new Size(ClientWidth, 80 + values.Controls.Count / 2 * 24);
            return label;
        }

        /// <summary>Добавляет команду в меню окна.</summary>
        protected void AddCommand(string text, Action action)
        {
            // The menu is created on the first command only, so a window without commands has no
            // menu bar.
            if (menu == null)
            {
                menu = new MenuStrip();
                Controls.Add(menu);
                MainMenuStrip = menu;
            }
            menu.Items.Add(new ToolStripMenuItem(text, null, (s, e) =>
            {
                // An exception from a command does not leave the click handler; its message is
                // shown in the status line instead.
                try { action(); }
                catch (Exception ex) { Status = ex.Message; }
            }));
        }

        protected static string Format(DateTime? time)
        {
            // Only the time of day is shown; the date part is dropped.
            return time.HasValue ? time.Value.ToString("HH:mm:ss") : "----";
        }

        protected static string Format(TimeSpan? duration)
        {
            // Hours come from TotalHours, so durations past a day keep counting: 1 day 2 h 3 min 4
            // s is shown as 26:03:04.
            return duration.HasValue ? string.Format("{0:00}:{1:mm\\:ss}", (int)duration.Value.TotalHours, duration.Value) : "----";
        }

        string IHandler.Name
        {
            get { return presenter.Name; }
            set
            {
                // The presenter may rename its data path here; the title is refreshed afterwards
                // from its new text.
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
            // Closing the presenter unsubscribes it from the link's packets before the window goes
            // away.
            presenter.Close();
            base.OnFormClosed(e);
        }

        /// <summary>Выполняет действие в потоке окна; данные приходят из потока связи.</summary>
        protected void Display(Action action)
        {
            // Updates that arrive after disposal are dropped, since BeginInvoke on a disposed
            // control throws.
            if (IsDisposed)
                return;
            if (InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }
    }
}
