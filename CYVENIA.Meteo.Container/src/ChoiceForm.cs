/*
 * Modal dialog offering a device type list, a baud rate list, or both, depending on the subclass.
 * Rows are stacked from the top, each adding 32 pixels, with the OK and Cancel row last. Device
 * types are gathered by reflection, kept in the order of a dictionary sorted by full name, and
 * added to the types list and the combo box in step. The selection is then read through TakenType
 * and UsedSpeed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.Container
{
    /// <summary>
    /// Диалог выбора датчика и (или) скорости с кнопками OK и Отмена.
    /// </summary>
    public class ChoiceForm : Form
    {
        /// <summary>
        /// Baud rates offered. 9600 must stay in this array, since it is preselected by value.
        /// </summary>
        private static readonly int[] Speeds = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
        private readonly ComboBox devices = new ComboBox { Name = "devices", DropDownStyle = ComboBoxStyle.DropDownList, Left = 110, Width = 260 };
        private readonly ComboBox speeds = new ComboBox { Name = "speeds", DropDownStyle = ComboBoxStyle.DropDownList, Left = 110, Width = 120 };
        /// <summary>
        /// Parallel to devices.Items: combo index i is types[i], and TakenType depends on this.
        /// </summary>
        private readonly List<Type> types = new List<Type>();

        protected ChoiceForm(string title, bool chooseDevice, bool chooseSpeed)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            // Running vertical position of the next row.
            int top = 12;
            if (chooseDevice)
            {
                foreach (Type type in DeviceTypes())
                {
                    types.Add(type);
                    devices.Items.Add(new Descriptor(type).ToString());
                }
                // With no matching types found, nothing is selected and TakenType returns null.
                if (devices.Items.Count > 0)
                    devices.SelectedIndex = 0;
                devices.Top = top;
                Controls.Add(new Label { Text = "Датчик:", Left = 12, Top = top + 3, AutoSize = true });
                Controls.Add(devices);
                top += 32;
            }
            if (chooseSpeed)
            {
                foreach (int speed in Speeds)
                    speeds.Items.Add(speed);
                // Selection by value works because the boxed int 9600 equals the stored item;
                // without a match nothing is selected.
                speeds.SelectedItem = 9600;
                speeds.Top = top;
                Controls.Add(new Label { Text = "Скорость:", Left = 12, Top = top + 3, AutoSize = true });
                Controls.Add(speeds);
                top += 32;
            }
            Button ok = new Button { Name = "ok", Text = "OK", DialogResult = DialogResult.OK, Left = 110, Top = top };
            Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Left = 200, Top = top };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            // Height is the button row plus 36: with both rows, top goes 12, 44, 76, so the client
            // area is 390x112.
            ClientSize = new System.Drawing.Size(390, top + 36);
        }

        public Type TakenType
        {
            // SelectedIndex is -1 when nothing is selected.
            get { return devices.SelectedIndex < 0 ? null : types[devices.SelectedIndex]; }
        }

        public int UsedSpeed
        {
            // Unboxing a null SelectedItem throws, so this is read only on dialogs built with
            // chooseSpeed, where 9600 is preselected.
            get { return (int)speeds.SelectedItem; }
        }

        /// <summary>
        /// Типы окон и узлов датчиков: с атрибутом Descriptor, реализующие IHandler, из загруженных
        /// сборок и библиотек в папке программы.
        /// </summary>
        private static IEnumerable<Type> DeviceTypes()
        {
            // Folder DLLs are loaded on every call, and a failure on one file skips only that
            // file.
            List<Assembly> assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                try { assemblies.Add(Assembly.LoadFrom(file)); }
                catch (Exception) { }
            }
            // Keyed by FullName, so a type met in several assemblies appears once and the list
            // comes out sorted by full name, not by the displayed Descriptor text.
            SortedDictionary<string, Type> found = new SortedDictionary<string, Type>();
            foreach (Assembly assembly in assemblies)
            {
                Type[] list;
                try { list = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { list = ex.Types; }
                catch (Exception) { continue; }
                foreach (Type type in list)
                {
                    // A type qualifies only with the Descriptor attribute, an IHandler
                    // implementation, and a base of Form or TreeNode.
                    if (type != null && Attribute.IsDefined(type, typeof(Descriptor)) && typeof(IHandler).IsAssignableFrom(type)
                        && (typeof(Form).IsAssignableFrom(type) || typeof(TreeNode).IsAssignableFrom(type)))
                        found[type.FullName] = type;
                }
            }
            return found.Values;
        }
    }

    public class ChoiceDeviceAndSpeedForm : ChoiceForm
    {
        /// <summary>
        /// Device and speed; the title includes the link's name.
        /// </summary>
        public ChoiceDeviceAndSpeedForm(CYVENIA.Communication.ILink link) : base("Назначить датчик: " + link.Name, true, true) { }
    }

    public class ChoiceDeviceForm : ChoiceForm
    {
        /// <summary>
        /// Device only, so UsedSpeed must not be read.
        /// </summary>
        public ChoiceDeviceForm(CYVENIA.Communication.ILink link) : base("Назначить датчик: " + link.Name, true, false) { }
    }

    public class ChoiceBlockSpeedForm : ChoiceForm
    {
        /// <summary>
        /// Speed only, so TakenType returns null.
        /// </summary>
        public ChoiceBlockSpeedForm() : base("Блок сопряжения", false, true) { }
    }
}
