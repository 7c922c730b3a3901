/*
 * Shows a communication link as a tree view node whose text is the link name plus an optional
 * title and status, and marks the node online when the link delivers a packet. The constructor
 * stores the link and subscribes to its PacketReceived event. Packet events are moved onto the
 * TreeView's UI thread, where State is set. Title, State and Error all rebuild the text through
 * UpdateText; State and Error write the same state field and differ only in colour. Close
 * unsubscribes, closes any handler and closes the link if it is a Hub.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.Container
{
    /// <summary>
    /// Узел дерева устройств
    /// </summary>
    internal abstract class LinkTreeNode : TreeNode
    {
        protected ILink link;
        protected IHandler iHandler;

        /// <summary>
        /// Обновить текст узла дерева устройств
        /// </summary>
        void UpdateText() 
        {
            try
            {
                // Text is rebuilt from scratch on each call. For example, name "COM1", title
                // "Станция" and state "Онлайн" give "COM1: Станция: Онлайн". An empty part is
                // skipped along with its separator.
                Text = link.Name;
                Text += title.Length > 0 ? string.Format(": {0}", title) : ""; 
                Text += state.Length > 0 ? string.Format(": {0}", state) : ""; 
            } 
            catch (Exception ex) { throw new Exception(ex.Message + " -> Ошибка Container.LinkTreeNode.UpdateText"); } 
        }

        /// <summary>
        /// Заголовок узла дерева устройств
        /// </summary>
        protected string Title 
        {
            set 
            {
                try
                {
                    title = value;
                    UpdateText();
                }
                catch (Exception ex) { throw new Exception(ex.Message + " -> Ошибка Container.LinkTreeNode.Title"); } 
            }
        }
        protected string title = "";

        /// <summary>
        /// Состояние узла дерева устройств
        /// </summary>
        protected string State
        {
            set
            {
                try
                {
                    // Equal values are ignored. Because Error writes the same field, a State equal
                    // to the current error text changes nothing, colour included.
                    if (value != state)
                    {
                        state = value;
                        ForeColor = Color.Black;
                        UpdateText();
                    }
                }
                catch (Exception ex) { throw new Exception(ex.Message + " -> Ошибка Container.LinkTreeNode.State"); }
            }
        }
        protected string state = "";

        /// <summary>
        /// Состояние ошибки
        /// </summary>
        protected string Error
        {
            set
            {
                try
                {
                    if (value != state)
                    {
                        state = value;
                        ForeColor = Color.Red;
                        UpdateText();
                    }
                }
                catch (Exception ex) { throw new Exception(ex.Message + " -> Ошибка Container.LinkTreeNode.Error"); }
            }
        }

        /// <summary>
        /// конструктор узла дерева устройств
        /// </summary>
        public LinkTreeNode(ILink link)
          : base()
        {
            try
            {
                string text;
                // Text and Name both start as the link name. Name serves as the node's key in
                // TreeNodeCollection lookups.
                this.Text = text = (this.link = link).Name;
                this.Name = text;
                
                // обработчики событий связи

                this.link.PacketReceived += new EventHandler<ReceiveEventArgs>(PacketReceived);
            }
            catch (Exception ex) { throw new Exception(ex.Message + " -> Ошибка Container.LinkTreeNode.LinkTreeNode"); }
        }

        /// <summary>
        /// закрыть узел
        /// </summary>
        public void Close()
        {
            try
            {
                // обработчики событий связи

                link.PacketReceived -= new EventHandler<ReceiveEventArgs>(PacketReceived);

                // обработчики объекта станции

                if (iHandler != null)
                {
                    // The field is cleared after closing, so a second Close skips the handler.
                    iHandler.Close();
                    iHandler = null;
                }

                // закрываем связь

                if (link is Hub) { ((Hub)link).Close(); }
            }
            catch (Exception ex) { throw new Exception(ex.Message + " -> Ошибка Container.LinkTreeNode.Close"); }
        }

        /// <summary>
        /// обработчик получения сообщения
        /// </summary>
        private void PacketReceived(object sender, ReceiveEventArgs e)
        {
            try
            {

                // The event may arrive on another thread. BeginInvoke queues the update on the UI
                // thread without blocking the sender. The node must already be in a TreeView:
                // otherwise TreeView is null, and the exception is rethrown with context.
                TreeView.BeginInvoke(new MethodInvoker(delegate()
                {
                    // Errors inside the queued callback cannot reach the receiving thread, so they
                    // are shown as red node text instead.
                    try
                    {
                        if (e.Packet != null) 
                        {
                            State = "Онлайн"; 
                        }
                    }
                    catch (Exception ex) { Error = ex.Message; }
                }));

            }
            catch (Exception ex) { throw new Exception(ex.Message + " -> Ошибка Container.LinkTreeNode.PacketReceived"); }
        }
    }
}
