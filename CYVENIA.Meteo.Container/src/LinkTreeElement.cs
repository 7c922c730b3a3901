/*
 * Tree node that wraps one link (a port, a hub or a hub channel) and lets the user attach a device
 * handler or, for a hub, an interface block of channel nodes. A handler is either a Form shown as
 * an MDI child, or a TreeNode added as a child. Either way it is kept in iHandler, and the node
 * swaps from LaunchMenu to DeviceMenu. Interface-block mode instead adds one child LinkTreeElement
 * per hub channel, and each child can host its own handler. FillXmlElement and LoadFromElement
 * mirror each other recursively over Connection/Channel/Handler/Parameters. Storm events from the
 * handler trigger a beep when the criterion first appears or moves in the flagged direction.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.Container
{
    class LinkTreeElement : LinkTreeNode
    {
      
        /// <summary>
        /// Shown while no device is assigned: item 0 is "assign device", and item 1 exists only for
        /// hubs, which AddInterfaceBlock relies on when it indexes Items[1].
        /// </summary>
        private ContextMenuStrip LaunchMenu = new ContextMenuStrip();
        /// <summary>
        /// Item 0 is rename, item 1 a separator, item 2 remove; rename is enabled for form handlers
        /// and disabled for tree-node handlers.
        /// </summary>
        private ContextMenuStrip DeviceMenu = new ContextMenuStrip();
        /// <summary>
        /// Last criterion seen from the handler; null means none has been received yet or the last
        /// one was cleared.
        /// </summary>
        private double? threshold; // данные для сигнала о ШОВ

        public LinkTreeElement(ILink link) : base(link)
        {
            try
            {
                this.LaunchMenu.Items.Add("Назначить датчик").Click += this.AddDeviceMenuItemClick;

                if (this.link is Hub) // "Использовать блок сопряжения"
                {
                    this.LaunchMenu.Items.Add("Использовать блок сопряжения").Click += this.UseInterfaceBlockMenuItemClick;
                }

                this.DeviceMenu.Items.Add("Переименовать").Click += this.RenameDeviceMenuItemClick;
                this.DeviceMenu.Items.Add(new ToolStripSeparator());
                this.DeviceMenu.Items.Add("Удалить").Click += this.RemoveDeviceMenuItemClick;

                this.ContextMenuStrip = this.LaunchMenu;
            }
            catch (Exception error)
            {
                // Each method rethrows with its own name appended to the message, so an exception
                // passing through nested calls carries a trail of method names.
                throw new Exception(error.Message + " -> Ошибка Container.LinkTreeElement.LinkTreeElement");
            }
        }


        // назначить датчик
        void AddDeviceMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // Level 0 is a root port node, where the baud rate is also chosen; deeper nodes
                // are hub channels, which only need a device type.
                if (this.Level == 0) // уровень порта
                {
                    // форма выбор датчика и скорости соединения
                    ChoiceDeviceAndSpeedForm ds = new ChoiceDeviceAndSpeedForm(this.link);
                    if (ds.ShowDialog() == DialogResult.OK)
                    {
                        ((SerialPort)this.link).BaudRate = ds.UsedSpeed;
                        // A fresh device has no name, so AddDevice uses the descriptor label, and
                        // no saved XML, so it starts without parameters.
                        this.AddDevice(ds.TakenType, null, null);
                    }
                }
                else // уровень канала порта
                {
                    // форма выбора датчика
                    ChoiceDeviceForm d = new ChoiceDeviceForm(this.link);
                    if (d.ShowDialog() == DialogResult.OK)
                    {
                        this.AddDevice(d.TakenType, null, null);
                    }
                }
            }
            catch (Exception error)
            {
                throw new Exception(error.Message + " -> Ошибка Container.LinkTreeElement.AddDeviceMenuItemClick");
            }
        }

        // Датчик
        private void AddDevice(Type type, string name, XmlElement xmlElement)
        {
            try
            {
                // The handler type decides the hosting: Form types become MDI windows, and
                // TreeNode types become child nodes.
                if (typeof(Form).IsAssignableFrom(type)) // форма
                {
                    string title = new Descriptor(type).Label; // label
                    string iname = name != null ? name : title; // Имя
                    // Form handlers are constructed with (string, ILink, XmlNode); the node is the
                    // saved Handler/Parameters element, or null for a newly assigned device.
                    this.iHandler = Activator.CreateInstance(type, new object[] { iname, this.link, xmlElement != null ? xmlElement.SelectSingleNode("Handler/Parameters") : null }) as IHandler; // конструктор с параметрами string, ILink и XmlNode
                    Form view = this.iHandler as Form;
                    view.ControlBox = false;
                    view.MaximizeBox = false;
                    // Assumes the tree's parent is the UserControl and that its parent form is the
                    // MDI container.
                    view.MdiParent = ((UserControl)this.TreeView.Parent).ParentForm;
                    view.Show();

                    // регистрация обработчиков события положения и размеров формы
                    view.Move += new EventHandler(view_Move);
                    view.Resize += new EventHandler(view_Resize);

                    // регистрация обработчиков события ШОВ
                    this.iHandler.Storm += new EventHandler<StormEventArgs>(this.iHandler_Storm);

                    // значение свойства
                    this.DeviceMenu.Items[0].Enabled = true;

                    // The saved position and size are applied only when both numbers of a pair
                    // parse; missing attributes read as empty strings, TryParse fails, and the
                    // form keeps its default.
                    if (xmlElement != null) // загрузка состояния формы
                    {
                        XmlElement handlerElement = (XmlElement)xmlElement.SelectSingleNode("Handler");
                        if (handlerElement != null)
                        {
                            int x, y;
                            if (int.TryParse(handlerElement.GetAttribute("x"), out x) && int.TryParse(handlerElement.GetAttribute("y"), out y))
                            {
                                view.Location = new Point(x, y);
                            }

                            int width, height;
                            if (int.TryParse(handlerElement.GetAttribute("width"), out width) && int.TryParse(handlerElement.GetAttribute("height"), out height))
                            {
                                view.Size = new Size(width, height);
                            }
                        }
                    }
                }
                else if (typeof(TreeNode).IsAssignableFrom(type)) // узел дерева
                {
                    // Tree-node handlers take only the link and receive their saved state through
                    // LoadFromElement below.
                    this.iHandler = Activator.CreateInstance(type, this.link) as IHandler;
                    TreeNode node = this.iHandler as TreeNode;
                    this.Nodes.Add(node);
                    this.iHandler.LoadFromElement(xmlElement);
                    // Rename is turned off for tree-node handlers.
                    this.DeviceMenu.Items[0].Enabled = false;

                }

                // On a fresh add the name is null, and the descriptor builds the title from it.
                this.Title = new Descriptor(type).ToString(name); // добавить к названию узла
                this.ContextMenuStrip = this.DeviceMenu; // сменить конткстное меню
                this.State = ""; // состояние

                // The hub is opened only after the handler is attached and the menu has been
                // switched.
                if (this.link is Hub)
                {
                    ((Hub)this.link).Open();
                }
            }
            catch (Exception error)
            {
                throw new Exception(error.Message + " -> Ошибка Container.LinkTreeElement.AddDevice");
            }
        }


        // обработчик события ШОВ
        void iHandler_Storm(object sender, StormEventArgs e)
        {
            try
            {
                // Lifted comparison: a change between null and a value also counts as a change.
                // Trace with Up true: threshold 3, criterion 5 → beep, threshold 5; criterion 4 →
                // no beep, threshold 4; criterion null → no beep, threshold null; next non-null
                // value → beep.
                if (this.threshold != e.Criterion)
                {
                    if (e.Criterion != null)
                    {
                        if (this.threshold != null)
                        {
                            if ((e.Up && (e.Criterion > this.threshold)) || ((!e.Up) && (e.Criterion < this.threshold)))
                            {
                                Custom.Beep();
                            }
                        }
                        else
                        {
                            Custom.Beep();
                        }
                    }

                    this.threshold = e.Criterion;
                }
            }
            catch (Exception error)
            {
                throw new Exception(error.Message + " -> Ошибка Container.LinkTreeElement.iHandler_Storm");
            }
        }

        // контроль изменения размеров формы
        void view_Resize(object sender, EventArgs e)
        {
            try
            {

                if (Control.ModifierKeys == Keys.Control) // если нажат Ctrl
                {
                    Form window = (Form)sender;
                    // Ctrl-resize snaps down to a multiple of 5: a width of 203 becomes 5 × 40 =
                    // 200.
                    int x = 5 * (window.Size.Width / 5);
                    int y = 5 * (window.Size.Height / 5);
                    window.Size = new Size(x, y);
                }
            }
            catch (Exception error)
            {
                throw new Exception(error.Message + " -> Ошибка Container.LinkTreeElement.view_Resize");
            }
        }

        // контроль положения формы в окне
        void view_Move(object sender, EventArgs e)
        {
            try
            {
                if (Control.ModifierKeys == Keys.Control)
                {
                    Form window = (Form)sender;
                    // Integer division truncates toward zero, so X 17 becomes 15 and X -7 becomes
                    // -5.
                    int x = 5 * (window.Location.X / 5);
                    int y = 5 * (window.Location.Y / 5);
                    window.Location = new Point(x, y);
                }
            }
            catch (Exception error)
            {
                throw new Exception(error.Message + " -> Ошибка Container.LinkTreeElement.view_Move");
            }
        }

        // "Переименовать" датчик
        private void RenameDeviceMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // The dialog receives the node text and the handler's current name.
                RenameDialogForm d = new RenameDialogForm(this.Text, this.iHandler.Name);
                if (d.ShowDialog() == DialogResult.OK)
                {
                    this.iHandler.Name = d.Value;
                    // The title is rebuilt from the handler type's descriptor with the new name,
                    // as AddDevice does.
                    this.Title = new Descriptor(this.iHandler.GetType()).ToString(this.iHandler.Name);
                }
            }
            catch (Exception error)
            {
                throw new Exception(error.Message + " -> Ошибка Container.LinkTreeElement.RenameDeviceMenuItemClick");
            }
        }

        // "Удалить" датчик
        private void RemoveDeviceMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // Back to the launch menu so a new device can be assigned.
                this.ContextMenuStrip = this.LaunchMenu; // сменить конткстное меню
                this.Title = ""; // отчистить название узла
                this.State = ""; // отчистить состояние 
                // закрыть датчик
                if (this.iHandler != null)
                {
                    // The handler is closed and dropped before the hub closes; FillXmlElement
                    // treats a null iHandler as "no device", and a tree-node handler leaves the tree.
                    if (this.iHandler is TreeNode)
                        this.Nodes.Remove((TreeNode)this.iHandler);
                    this.iHandler.Close();
                    this.iHandler = null;
                }

                // The hub is closed only after its handler has been closed.
                if (this.link is Hub)
                {
                    ((Hub)this.link).Close();
                }
            }
            catch (Exception error)
            {
                throw new Exception(error.Message + " -> Ошибка Container.LinkTreeElement.RemoveDeviceMenuItemClick");
            }
        }

        private void AddInterfaceBlock()
        {
            Hub hub = (Hub)this.link;

            try
            {
                // LoadFromElement maps saved channel index n to child n-1, so this order must
                // match channel indices counting from 1.
                foreach (Channel channel in hub.Channels)
                {
                    this.Nodes.Add(new LinkTreeElement(channel));
                }

                this.Title = "Блок сопряжения"; // назодание узла
                this.State = ""; // состояние
                // Items[1] is the interface-block item, which exists only for hubs.
                this.LaunchMenu.Items[0].Visible = false; // скрыть "Назначить датчик"
                ((ToolStripMenuItem)this.LaunchMenu.Items[1]).Checked = true; // Check "Использовать блок сопряжения"
             
                hub.Open(); // отыкрыть Hub
            }
            catch (Exception error)
            {
                throw new Exception(error.Message + " -> Ошибка Container.LinkTreeElement.AddInterfaceBlock");
            }
        }


        
        private void UseInterfaceBlockMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                Hub hub = (Hub)this.link; // получить объект к типу Hub      

                // The item's current Checked state decides the action: unchecked adds the block,
                // checked removes it.
                if (!((ToolStripMenuItem)sender).Checked) // добавить блок сопряжения
                {
                    ChoiceBlockSpeedForm d = new ChoiceBlockSpeedForm();
                    if (d.ShowDialog() == DialogResult.OK)
                    {
                        ((SerialPort)this.link).BaudRate = d.UsedSpeed;
                        this.AddInterfaceBlock();
                    }
                }
                else // удалить блок сопряжения
                {
                    try
                    {
                        // Each channel node is closed before the children are cleared and the hub
                        // closed.
                        foreach (LinkTreeNode node in this.Nodes)
                        {
                            node.Close();
                        }

                        this.Nodes.Clear();
                        hub.Close();
                        ((SerialPort)this.link).BaudRate = 1200;
                        this.Title = "";
                        this.State = "";
                        ((ToolStripMenuItem)sender).Checked = false;
                        // At this point the node is still showing LaunchMenu, so item 0 is "assign
                        // device" again.
                        this.ContextMenuStrip.Items[0].Visible = true;
                    }
                    catch (Exception error)
                    {
                        // Failures while removing the block are reported on the node's Error and
                        // do not reach the outer rethrow.
                        this.Error = error.Message;
                    }                    
                }
            }
            catch (Exception error)
            {
                throw new Exception(error.Message + " -> Ошибка Container.LinkTreeElement.UseInterfaceBlockMenuItemClick");
            }
        }

        // добавить информацию о Device в xml-элемент / добавить информацию о Port в xml-элемент
        public XmlElement FillXmlElement(XmlElement xmlElement)
        {
            try
            {
                // Port elements record the link type and, for serial ports, the port name and baud
                // rate that LoadFromElement reads back.
                if (this.link is Hub) // порт
                {
                    xmlElement.SetAttribute("type", this.link.GetType().Name); // добави в xml-элемент тип данных в виде строки 
                    if (this.link is SerialPort)
                    {
                        xmlElement.SetAttribute("name", ((SerialPort)this.link).PortName);
                        xmlElement.SetAttribute("rate", ((SerialPort)this.link).BaudRate.ToString());
                    }

                    // запись каналов и датчиков в xml-файл (LinkTreeElement[] this.Nodes - каналы)
                    if (this.Nodes.Count > 0 && this.iHandler == null)
                    {
                        // In interface-block mode, each channel writes a Channel element; channels
                        // without a device return null and are left out.
                        foreach (LinkTreeElement element in this.Nodes)
                        {
                            XmlElement xmlChannel = element.FillXmlElement(xmlElement.OwnerDocument.CreateElement("Channel")); // создаем xml-элемент + добавляем данные о канале в xml-файл
                            if (xmlChannel != null)
                            {
                                xmlElement.AppendChild(xmlChannel);
                            }
                        }

                        // Attributes do not count as child nodes, so a block whose channels have
                        // no devices falls through and returns null, and nothing is saved for that
                        // port.
                        if (xmlElement.ChildNodes.Count > 0)
                        {
                            return xmlElement;
                        }
                    }
                }
                else if (this.link is Channel)
                {
                    // Saved channel indices count from 1, which LoadFromElement relies on.
                    xmlElement.SetAttribute("index", ((Channel)this.link).Index.ToString()); // добавление индекса канала
                }

                if (this.iHandler != null) // сохранение информации о подключаемом девайосе (датчике)
                {
                    XmlElement xmlhandler = xmlElement.OwnerDocument.CreateElement("Handler");
                    // Only the short type name is stored; LoadFromElement resolves it through
                    // Custom.GetType.
                    xmlhandler.SetAttribute("type", this.iHandler.GetType().Name); // запись типа датчика
                    if (this.iHandler is Form)
                    {
                        Form window = (Form)this.iHandler;
                        xmlhandler.SetAttribute("name", this.iHandler.Name); // запись имени датчика
                        xmlhandler.SetAttribute("x", window.Location.X.ToString());
                        xmlhandler.SetAttribute("y", window.Location.Y.ToString());
                        xmlhandler.SetAttribute("width", window.Size.Width.ToString());
                        xmlhandler.SetAttribute("height", window.Size.Height.ToString());
                    }

                    //  запись конфигураций датчика в приложение в xml-файл
                    XmlElement xmlParameters = this.iHandler.FillXmlElement(xmlhandler.OwnerDocument.CreateElement("Parameters"));
                    // The handler returns null when it has no parameters to save.
                    if (xmlParameters != null)
                    {
                        xmlhandler.AppendChild(xmlParameters);
                    }

                    xmlElement.AppendChild(xmlhandler); // запись

                    return xmlElement; // возвращаем элемент с узлом Handler
                }

                // Null tells the caller there is nothing to save for this node.
                return null;
            }
            catch (Exception error)
            {
                throw new Exception(error.Message + " -> Ошибка Container.LinkTreeElement.FillXmlElement");
            }
        }

        // загрузка дерева
        public void LoadFromElement(XmlElement xmlElement) // xmlElement - ссылка на TreeConnection (пример: Connection/Channel/Handler/Parameters либо Connection/Handler/Parameters)
        { 
            try
            {
                // Only port elements carry a rate, so channel elements never reach the SerialPort
                // cast.
                if (xmlElement.GetAttribute("rate").Length > 0)
                {
                    ((SerialPort)this.link).BaudRate = int.Parse(xmlElement.GetAttribute("rate"));
                }

                // Looks only for a direct Handler child, so a port element made of channels takes
                // the else branch.
                XmlElement handlerElement = (XmlElement)xmlElement.SelectSingleNode("Handler"); // узел Handler
                if (handlerElement != null)
                {
                    string handlerType = handlerElement.GetAttribute("type");
                    string handlerName = handlerElement.GetAttribute("name");
                    if (handlerType.Length > 0)
                    { 
                        // An unknown type name gives null, and that device is skipped.
                        Type type = Custom.GetType(handlerType);
                        if (type != null)
                        {
                            // The whole element is passed so that AddDevice can read
                            // Handler/Parameters and the saved geometry.
                            this.AddDevice(type, handlerName, xmlElement);
                        }
                    }
                }
                else // "Use Interface Block"
                {
                    XmlNodeList channelElements = xmlElement.GetElementsByTagName("Channel");
                    if (channelElements.Count > 0)
                    {
                        // The channel children must exist before they are indexed below.
                        this.AddInterfaceBlock(); // добавка блока сопряжения
                        int index;
                        foreach (XmlElement channelElement in channelElements)
                        {
                            // A saved index of 2 loads into Nodes[1]; non-numeric indices are
                            // skipped.
                            if (int.TryParse(channelElement.GetAttribute("index"), out index))
                            {
                                ((LinkTreeElement)this.Nodes[index - 1]).LoadFromElement(channelElement); // рекурсивный вызов [index - 1]
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                throw new Exception(error.Message + " -> Ошибка Container.LinkTreeElement.LoadFromElement");
            }
        }
    }
}
