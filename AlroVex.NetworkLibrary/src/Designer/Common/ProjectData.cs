using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;


namespace AlroVex.NetworkLibrary.Designer.Common
{

    public delegate void StatusMessage(object sender, string status);

    /// <summary>
    /// Класс отвечающий за проектовочные данные
    /// </summary>
    public class ProjectData
    {
        /// <summary>
        /// Событие очистки данных проекта
        /// </summary>
        public event EventHandler FileCleared;
        /// <summary>
        /// Событие загрузки данных проекта
        /// </summary>
        public event EventHandler FileOpened;
        /// <summary>
        /// Событие сохранения данных проекта
        /// </summary>
        public event EventHandler FileSaved;
        /// <summary>
        /// Событие сохранения под новым именем
        /// </summary>
        public event EventHandler FileSavedAs;

        /// <summary>
        /// Сетевые устройства
        /// </summary>
        private List<NetworkItem> netItems = new List<NetworkItem>();
        /// <summary>
        /// Сетевые взаимосвязи
        /// </summary>
        private List<NetworkLink> netLinks = new List<NetworkLink>();

        /// <summary>
        /// Был ли проект изменён
        /// </summary>
        private bool modified = false;
        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }

        /// <summary>
        /// Файл
        /// </summary>
        private string filename = "";
        public string Filename
        {
            get { return filename; }
        }

        public List<NetworkItem> NetItems
        {
            get { return netItems; }
        }

        public List<NetworkLink> NetLinks
        {
            get { return netLinks; }
        }



        /// <summary>
        /// Очистка проектовых данных
        /// </summary>
        public void ClearProject()
        {

            netLinks.Clear();
            netItems.Clear();
            modified = false;
            filename = "";
            if (FileCleared != null)
                FileCleared(this, new EventArgs());
        }

        /// <summary>
        /// Сохранить под новым именем
        /// </summary>
        public bool SaveProjectAs()
        {
            SaveFileDialog SaveDialog = new SaveFileDialog();
            SaveDialog.DefaultExt = "cnnd";
            SaveDialog.Filter = "Designer files|*.cnnd";
            if (SaveDialog.ShowDialog() != DialogResult.OK)
                return false;

            // The name is set before saving, so it stays even if the save below throws.
            filename = SaveDialog.FileName;
            if (FileSavedAs != null)
                FileSavedAs(this, new EventArgs());
            return SaveProject();
        }

        /// <summary>
        /// Закрыть проект
        /// </summary>
        public System.Windows.Forms.DialogResult CloseProject()
        {
            if (modified)
            {
                DialogResult res = MessageBox.Show("The project has changed. Do you want to save changes?",
                    "Warning!!!", MessageBoxButtons.YesNoCancel);
                switch (res)
                {
                    case DialogResult.Yes:
                        {
                            // A save whose dialog was cancelled keeps the project open, as Cancel
                            // does.
                            if (!SaveProject())
                                return DialogResult.Cancel;
                            break;
                        }
                    case DialogResult.Cancel:
                        {
                            return res;
                        }
                    case DialogResult.No:
                        {
                            break;
                        }
                }
            }

            ClearProject();

            if (FileSaved != null)
                FileSaved(this, new EventArgs());
            // Yes is returned for both the Yes and No answers; only Cancel keeps the project open.
            return DialogResult.Yes;
        }

        /// <summary>
        /// Открыть файл
        /// </summary>        
        public bool OpenProject()
        {
            OpenFileDialog OpenDialog = new OpenFileDialog();
            OpenDialog.DefaultExt = "cnnd";
            OpenDialog.Filter = "Designer files|*.cnnd";
            if (OpenDialog.ShowDialog() != DialogResult.OK)
                return false;

            return OpenProject(OpenDialog.FileName);
        }

        /// <summary>
        /// Открыть файл
        /// </summary>        
        public bool OpenProject(string newFileName)
        {
            // Closing first may prompt the user to save; Cancel aborts the open, and any other
            // answer clears the current items and links before loading.
            if (CloseProject() == DialogResult.Cancel)
                return false;

            FileStream stream;
            try
            {
                stream = new FileStream(newFileName, FileMode.Open);
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show("The file not found. Sorry.");
                return false;
            }
            catch (Exception)
            {
                MessageBox.Show("Can't open file");
                return false;
            }

            XmlTextReader reader = new XmlTextReader(stream);
            // Внешние сущности не загружаются
            reader.XmlResolver = null;
            // Эту опцию выставляю, чтобы отбросить проблемы с пробелами
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.MoveToContent();
            // The root element must be SelsaViaNetworkMap; any other root throws instead of
            // returning false, and the stream opened above is left unclosed.
            if (reader.Name != "SelsaViaNetworkMap")
                throw (new System.ArgumentException("Incorrect file format."));
            string Version = reader.GetAttribute(0);
            // A map with no items is saved as an empty root element, which has nothing to read.
            if (!reader.IsEmptyElement)
            do
            {
                if (!reader.Read())
                    throw (new System.ArgumentException("An element was expected but could not be read in"));
                if (reader.NodeType == XmlNodeType.EndElement &&
                        reader.Name == "SelsaViaNetworkMap")
                {
                    // Мы дошли до конца.
                    break;
                }
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    // Закрывающий тег, пропускаем
                    continue;
                }

                // Дочерние элементы
                if (reader.Name == "NetworkItem")
                {
                    // The item is added to the list before it reads its own data, so a link's
                    // index refers to the position in which its item appeared in the file.
                    NetworkItem Item = new NetworkItem(ComponentKind.Computer);
                    netItems.Add(Item);
                    Item.LoadFromFile(reader);
                }
                if (reader.Name == "NetworkLink")
                {
                    // A missing or unparsable index defaults to Count + 1, which always fails the
                    // range check below, so the link is skipped instead of throwing.
                    int Item1 = CommonHelper.StrToIntDef(reader.GetAttribute("Item1"), netItems.Count + 1);
                    int Item2 = CommonHelper.StrToIntDef(reader.GetAttribute("Item2"), netItems.Count + 1);
                    // Links can only point at items read earlier in the file; an index of an item
                    // that comes later, or the -1 saved for an endpoint not in the list, fails here.
                    if (Item1 >= 0 && Item2 >= 0 && Item1 < netItems.Count && Item2 < netItems.Count)
                        netLinks.Add(new NetworkLink(netItems[Item1], netItems[Item2]));
                }
            }
            while (!reader.EOF);
            reader.Close();
            stream.Close();
            filename = newFileName;
            if (FileOpened != null)
                FileOpened(this, new EventArgs());
            return true;
        }

        /// <summary>
        /// Сохранить данные в файл
        /// </summary>
        public bool SaveProject()
        {
            // With no file name yet, saving goes through the dialog, and SaveProjectAs then calls
            // back here with the chosen name.
            if (filename == "")
                return SaveProjectAs();

            // Create truncates an existing file, so a failure partway through leaves a partial
            // map.
            FileStream stream = new FileStream(filename, FileMode.Create);
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.Unicode);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            writer.WriteComment("SelsaVia Software Labs - SelsaVia Network Utilities (www.netutils.example)");
            writer.WriteComment("Be carifully to edit the file manually");

            writer.WriteStartElement("SelsaViaNetworkMap");
            writer.WriteAttributeString("Version", "1");

            // сохраняем
            foreach (NetworkItem Item in netItems)
                Item.SaveToFile(writer);

            // Links are written after all items and by their index in netItems, which the loader
            // depends on; an endpoint not in the list is written as -1.
            foreach (NetworkLink link in netLinks)
            {
                writer.WriteStartElement("NetworkLink");
                writer.WriteAttributeString("Item1", netItems.IndexOf(link.Item1).ToString());
                writer.WriteAttributeString("Item2", netItems.IndexOf(link.Item2).ToString());
                writer.WriteEndElement();
            }

            writer.WriteEndElement();

            writer.WriteEndDocument();
            writer.Close();
            stream.Close();
            modified = false;
            if (FileSaved != null)
                FileSaved(this, new EventArgs());
            return true;

        }
    }
}
