/*
 * Represents one device on a network diagram, holding its name, network name, IP address, position
 * and enabled flag, along with a list of testers and message processors. It draws itself and saves
 * to and loads from XML. State is folded from the testers' states, and it picks the icon drawn and
 * the text of GetStateName. Testers call back into TestIsDone and NetworkTesterStateChanged; the
 * latter forwards an alive or dead message to matching processors and then raises StateChanged.
 * Setting NetName or a non-empty Ip restarts every tester. The static constructor fills the shared
 * image lists once, in the order Draw's index arithmetic expects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using AlroVex.NetworkLibrary.Designer.Common;
using AlroVex.NetworkLibrary.Designer.Processors;

namespace AlroVex.NetworkLibrary.Designer
{
    //the component which can be any kind of device
    public class NetworkItem
    {
        //icons size in pixels
        private const int ITEM_SIZE = 32;
        /// <summary>
        /// Half the icon size, used to centre the name label under the icon and as the edge length
        /// of the small images.
        /// </summary>
        private const int ITEM_HALFSIZE = 16;

        //images list
        public static ImageList ComponentsImages;
        /// <summary>
        /// Both lists are shared by all items and hold two images per kind, in kind order.
        /// </summary>
        public static ImageList SmallComponentsImages;

        //events
        public event NetworkTesterStateChangedEventHandler StateChanged;
        /// <summary>
        /// StateChanged is raised from NetworkTesterStateChanged after the processors have run;
        /// AfterTest is raised from TestIsDone on every finished test, whether or not the state
        /// changed.
        /// </summary>
        public event NetworkTesterStateChangedEventHandler AfterTest;

        //class constructor
        static NetworkItem()
        {
            //initializes the images
            ComponentsImages = new ImageList();
            SmallComponentsImages = new ImageList();
            // Runs once before the first use of the class, so the lists are full before any item
            // is drawn.
            InitImages();
        }

        //net name property
        private string netName = "";
        //ip address property
        private IPAddress ipAddress = null;
        //tests list
        private List<NetworkTester> testers = new List<NetworkTester>();
        //message processors list
        private List<MessageProcessor> messageProcessors = new List<MessageProcessor>();
        //item location
        private Point location = new Point(0, 0);
        //item size
        private Size size = new Size(ITEM_SIZE, ITEM_SIZE);

        //the component constructor
        public NetworkItem(ComponentKind kind)
        {
            // NetName starts as "", which equals the field's initial value, so the setter returns
            // early and no testers are restarted here.
            NetName = "";
            Name = "";
            Kind = kind;
            Selected = false;
            Group = "";
            Enabled = true;

            // The border drawn in Draw follows Size, while the hover marks and the label position
            // always use the fixed ITEM_SIZE.
            Size = new Size(ITEM_SIZE, ITEM_SIZE);
        }

        //name property
        public string Name
        {
            get;
            set;
        }
        //kind of this item
        public ComponentKind Kind
        {
            get;
            set;
        }
        //true if this item is enabled
        public bool Enabled
        {
            get;
            set;
        }

        //net name property
        public string NetName 
        {
            get
            {
                return netName;
            }
            set
            {
                // Setting the same name or null is ignored. Any other value is stored and makes
                // every tester restart so it checks the new name.
                if (netName == value) return;

                if (value == null) return;

                netName = value;
                RestartMonitoring();
            }
        }

        //1 - if at least one test has fired an error
        //0 - if at least one test is OK and none has fired an error
        //-1 - otherwise
        public int State
        {
            get
            {
                // An empty tester list therefore yields STATUS_UNCHECKED.
                int result = NetworkTester.STATUS_UNCHECKED;

                foreach (NetworkTester item in testers)
                {
                    if (item.State == NetworkTester.STATUS_OK) result = item.State;

                    // The first tester in error ends the loop at once, so error outranks OK, and
                    // OK outranks unchecked.
                    if (item.State == NetworkTester.STATUS_ERROR) return item.State;
                }

                return result;
            }
        }

        //collect the description from all testers that have error state 
        //if there is no such a tester return OK
        public string StateDescription
        {
            get
            {
                string result = "";

                foreach (NetworkTester item in testers)
                {
                    // Each failing tester adds its text and a separator, e.g. two failures give
                    // "timeout; refused; ", with the trailing separator kept.
                    if (item.State == NetworkTester.STATUS_ERROR) result += item.StatusDesc + "; ";
                }

                if (result == "") return "OK"; else return result;
            }
        }

        //ip address property
        public string Ip
        {
            get
            {
                return ipAddress == null ? "" : ipAddress.ToString();
            }
            set
            {
                // An empty string clears the address without restarting testers.
                if (value != "")
                {
                    try
                    {
                        // If parsing fails, the old address is kept and a message box is shown,
                        // but the testers are still restarted below.
                        ipAddress = IPAddress.Parse(value);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Can't understand the IP address entered you set");
                    }

                    RestartMonitoring();
                }
                else
                    ipAddress = null;
            }
        }

        //ip address object
        public IPAddress IpAddress
        {
            get
            {
                return ipAddress;
            }
            set
            {
                // Unlike Ip, this setter does not restart monitoring.
                ipAddress = value;
            }
        }

        //tests list
        public List<NetworkTester> Testers
        {
            get
            {
                return testers;
            }
            set
            {
                testers = value;
            }
        }

        //message processors list
        public List<MessageProcessor> MessageProcessors
        {
            get
            {
                return messageProcessors;
            }
            set
            {
                messageProcessors = value;
            }
        }

        //true if it is selected
        public bool Selected 
        {
            get;
            set;
        }

        //group name
        public string Group
        {
            get;
            set;
        }

        //location
        public Point Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }

        //size
        public Size Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        //return name for structure presentation
        [System.ComponentModel.Description("Return a name for the representation")]
        public string GetPrintName()
        {
            // Falls back from display name to network name to the IP text, which is "" when no
            // address is set.
            if (Name != "") return Name;
            else if (NetName != "") return NetName;
            else return Ip;
        }

        //return address for ping and telnet test
        [System.ComponentModel.Description("Return an address string")]
        public string GetAddress()
        {
            // The network name is preferred over the IP so that tests go through name resolution
            // when a name is given.
            if (NetName == "") return Ip; else return NetName;
        }

        //return IP address object
        [System.ComponentModel.Description("Get IPAddress object")]
        public IPAddress GetIpAddress()
        {
            // A stored address wins; otherwise the network name is resolved by DNS, and any
            // exception from resolution reaches the caller because nothing here catches it.
            if (ipAddress != null) return ipAddress;
            else
                if (NetName == null || NetName == "") return null;
                else
                {
                    IPHostEntry host = Dns.GetHostEntry(NetName);

                    // When the host has several addresses, the last one in the list is returned.
                    if (host.AddressList.Length > 0) return host.AddressList[host.AddressList.Length - 1];
                    else return null;
                }
        }

        //draw an item in the location provided
        [System.ComponentModel.Description("Draw the item")]
        public void Draw(Graphics g, Font font, Point offset, bool hovered)
        {
            // Absolute values are subtracted, so an offset of (-20, 10) or (20, 10) moves an item
            // at (100, 50) to (80, 40) either way.
            Point loc = new Point(location.X - Math.Abs(offset.X), location.Y - Math.Abs(offset.Y));

            //draw single/double icon
            g.DrawImage(ComponentsImages.Images[(int)Kind * 2 + Math.Max(0, State)], loc);

            //draw a border if need
            if (Selected) g.DrawRectangle(SystemPens.Highlight, new Rectangle(loc, Size));
            else g.DrawRectangle(SystemPens.Window, new Rectangle(loc, Size));

            //add red curves if this item is hovered
            if (hovered)
            {
                // Each pair of lines draws a two-pixel corner mark at one of the icon's four
                // corners.
                Pen penHovered = new Pen(Color.Red);
                g.DrawLine(penHovered, loc.X, loc.Y, loc.X + 2, loc.Y);
                g.DrawLine(penHovered, loc.X, loc.Y, loc.X, loc.Y + 2);
                g.DrawLine(penHovered, loc.X + ITEM_SIZE - 2, loc.Y, loc.X + ITEM_SIZE, loc.Y);
                g.DrawLine(penHovered, loc.X + ITEM_SIZE, loc.Y, loc.X + ITEM_SIZE, loc.Y + 2);
                g.DrawLine(penHovered, loc.X + ITEM_SIZE - 2, loc.Y + ITEM_SIZE, loc.X + ITEM_SIZE, loc.Y + ITEM_SIZE);
                g.DrawLine(penHovered, loc.X + ITEM_SIZE, loc.Y + ITEM_SIZE - 2, loc.X + ITEM_SIZE, loc.Y + ITEM_SIZE);
                g.DrawLine(penHovered, loc.X, loc.Y + ITEM_SIZE - 2, loc.X, loc.Y + ITEM_SIZE);
                g.DrawLine(penHovered, loc.X, loc.Y + ITEM_SIZE, loc.X + 2, loc.Y + ITEM_SIZE);
            }

            //print the name
            string printName = GetPrintName();
            SizeF sz = g.MeasureString(printName, font);
            // The label is centred on the icon's middle, ITEM_HALFSIZE from its left edge, and
            // placed just below it.
            g.DrawString(printName, font, SystemBrushes.WindowText, new PointF(loc.X + ITEM_HALFSIZE - sz.Width / 2, loc.Y + ITEM_SIZE));
        }

        //save the selected item to the file
        [System.ComponentModel.Description("Save the properties to the file")]
        public void SaveToFile(XmlTextWriter xmlOut)
        {
            // Name must stay the first attribute written, because LoadFromFile reads it by
            // position 0 rather than by name.
            xmlOut.WriteStartElement("NetworkItem");

            xmlOut.WriteAttributeString("Name", Name);
            xmlOut.WriteAttributeString("NetName", NetName);
            xmlOut.WriteAttributeString("Ip", Ip);
            xmlOut.WriteAttributeString("Kind", ((int)Kind).ToString());
            xmlOut.WriteAttributeString("LocationX", location.X.ToString());
            xmlOut.WriteAttributeString("LocationY", location.Y.ToString());
            xmlOut.WriteAttributeString("Group", Group);
            xmlOut.WriteAttributeString("Enabled", Enabled.ToString());

            // Testers and processors each write their own child elements, which LoadFromFile later
            // tells apart by element name.
            foreach (NetworkTester item in testers) item.SaveToFile(xmlOut); //creates its subnodes

            foreach (MessageProcessor item in messageProcessors) item.SaveToFile(xmlOut); //creates its subnodes

            xmlOut.WriteEndElement();
        }

        //load the selected item from the file
        [System.ComponentModel.Description("Load the properties")]
        public void LoadFromFile(XmlTextReader xmlIn)
        {
            try
            {
                // Reads the first attribute by index, which matches the order SaveToFile writes.
                Name = xmlIn.GetAttribute(0);
                NetName = xmlIn.GetAttribute("NetName");
                // Goes through the property setters, so a non-empty NetName or Ip restarts any
                // testers already in the list.
                Ip = xmlIn.GetAttribute("Ip");
                Kind = (ComponentKind)CommonHelper.StrToIntDef(xmlIn.GetAttribute("Kind"), 0);
                location = new Point(CommonHelper.StrToIntDef(xmlIn.GetAttribute("LocationX"), 0), CommonHelper.StrToIntDef(xmlIn.GetAttribute("LocationY"), 0));
                Group = xmlIn.GetAttribute("Group");
                Enabled = CommonHelper.StrToBoolDef(xmlIn.GetAttribute("Enabled"), true);

                // An item with no testers and no processors is saved as an empty element, which
                // has no end tag to read up to.
                if (xmlIn.IsEmptyElement) return;

                //readin through subnodes
                do //search for needed tags
                {
                    // A failed read throws, which the catch below swallows, so loading simply
                    // stops with whatever was set so far.
                    if (!xmlIn.Read()) throw new ArgumentException("An element was expected but could not be read in");

                    // Reaching this item's own end tag finishes loading; end tags of child
                    // elements are skipped.
                    if ((xmlIn.NodeType == XmlNodeType.EndElement) && (xmlIn.Name == "NetworkItem")) return;
                    if (xmlIn.NodeType == XmlNodeType.EndElement) continue;

                    if (xmlIn.Name == "NetworkTester")
                    {
                        // A missing or unreadable tester kind falls back to 30; the tester is
                        // created with this item as owner and reads its own subnodes.
                        int id = CommonHelper.StrToIntDef(xmlIn.GetAttribute("Kind"), 30);
                        NetworkTester tester = NetworkTester.CreateNetworkTesterByID(id, this);
                        tester.LoadFromFile(xmlIn);
                    }

                    if (xmlIn.Name == "MessageProcessor")
                    {
                        int id = CommonHelper.StrToIntDef(xmlIn.GetAttribute("Kind"), 0);
                        MessageProcessor processor = MessageProcessor.CreateProcessorByID(id);
                        // An unknown processor kind gives null and is skipped. A known one is
                        // given its owner and added only after it has loaded.
                        if (processor != null) 
                        {
                            processor.LoadFromFile(xmlIn);
                            processor.NetworkItem = this;
                            MessageProcessors.Add(processor);
                        }
                    }
                }
                while (!xmlIn.EOF);
            }
            catch (Exception)
            {
            }
        }

        //return the name of the state
        public string GetStateName()
        {
            // Any state value outside the three known codes is reported as UNKNOWN.
            switch (State)
            {
                case NetworkTester.STATUS_OK: return "OK";
                case NetworkTester.STATUS_ERROR: return "ERROR";
                case NetworkTester.STATUS_UNCHECKED: return "UNCHECKED";
                default: return "UNKNOWN";
            }
        }

        //true if a network item is of device type (computer, notebook, server) so we can test it's presence
        public bool IsHost()
        {
            // Only computers, notebooks and servers count as hosts; the other kinds are not
            // treated as devices whose presence can be tested.
            if ((Kind == ComponentKind.Computer) || (Kind == ComponentKind.Notebook) || (Kind == ComponentKind.Server)) return true;
            else return false;
        }

        //function is called up when a test is done
        public void TestIsDone(NetworkTester tester)
        {
            if (AfterTest != null) AfterTest(this, new NetworkTesterEventArgs(tester));
        }

        //function is called up when the test reports the state is changed
        public void NetworkTesterStateChanged(NetworkTester tester)
        {
            //let's notify all observers about a changed state
            // Each processor acts only on the changes it hooks.
            MessageKind kind = tester.State == NetworkTester.STATUS_OK ? MessageKind.Alive : MessageKind.Dead;
            // Only an OK state counts as alive; error or unchecked both send Dead and match
            // HostDisappear.
            ProcessMessages hook = kind == MessageKind.Alive ? ProcessMessages.HostAppear : ProcessMessages.HostDisappear;
            // Processors run before the StateChanged event is raised, so listeners see the
            // processors' effects first.
            foreach (MessageProcessor proc in messageProcessors)
                if (proc.HookMessages == hook || proc.HookMessages == ProcessMessages.All) proc.ProcessMessage(kind);
            
            //inform a parent class
            if (StateChanged != null) StateChanged(this, new NetworkTesterEventArgs(tester));
        }

        //restart all monitoring
        public void RestartMonitoring()
        {
            // These four methods forward to every tester in list order, and do nothing when the
            // list is empty.
            foreach (NetworkTester item in testers) item.Restart();
        }

        //stop all monitoring
        public void StopMonitoring()
        {
            foreach (NetworkTester item in testers) item.Stop();
        }

        //start all monitoring
        public void StartMonitoring()
        {
            foreach (NetworkTester item in testers) item.Start();
        }

        //check the state
        public void CheckState()
        {
            foreach (NetworkTester item in testers) item.Execute();
        }

        //returns the description of the first tester with error state
        public string GetFirstErrorDescription()
        {
            // Only the first failing tester is reported, unlike StateDescription, which joins them
            // all.
            foreach (NetworkTester item in testers) if (item.State == NetworkTester.STATUS_ERROR) return item.StatusDesc;
            return "There is no error";
        }
            
        //loads all images
        private static void InitImages()
        {
            // The images must be added in the same order as the ComponentKind values, each plain
            // image followed by its "r" partner, because Draw computes the index as Kind*2 plus
            // the clamped state.
            ComponentsImages.ImageSize = new Size(ITEM_SIZE, ITEM_SIZE);
            ComponentsImages.ColorDepth = ColorDepth.Depth32Bit;

            //big images
            ComponentsImages.Images.Add(Properties.Resources.group32);
            ComponentsImages.Images.Add(Properties.Resources.group32r);
            ComponentsImages.Images.Add(Properties.Resources.notebook32);
            ComponentsImages.Images.Add(Properties.Resources.notebook32r);
            ComponentsImages.Images.Add(Properties.Resources.computer32);
            ComponentsImages.Images.Add(Properties.Resources.computer32r);
            ComponentsImages.Images.Add(Properties.Resources.server32);
            ComponentsImages.Images.Add(Properties.Resources.server32r);
            ComponentsImages.Images.Add(Properties.Resources.printer32);
            ComponentsImages.Images.Add(Properties.Resources.printer32r);
            ComponentsImages.Images.Add(Properties.Resources.hub32);
            ComponentsImages.Images.Add(Properties.Resources.hub32r);
            ComponentsImages.Images.Add(Properties.Resources.router32);
            ComponentsImages.Images.Add(Properties.Resources.router32r);
            ComponentsImages.Images.Add(Properties.Resources.wifi32);
            ComponentsImages.Images.Add(Properties.Resources.wifi32r);
            ComponentsImages.Images.Add(Properties.Resources.explorer32);
            ComponentsImages.Images.Add(Properties.Resources.explorer32r);

            // The small list repeats the same order at half size, so both lists can be indexed the
            // same way.
            SmallComponentsImages.ImageSize = new Size(ITEM_HALFSIZE, ITEM_HALFSIZE);
            SmallComponentsImages.ColorDepth = ColorDepth.Depth32Bit;

            //small images
            SmallComponentsImages.Images.Add(Properties.Resources.group);
            SmallComponentsImages.Images.Add(Properties.Resources.groupr);
            SmallComponentsImages.Images.Add(Properties.Resources.notebook);
            SmallComponentsImages.Images.Add(Properties.Resources.notebookr);
            SmallComponentsImages.Images.Add(Properties.Resources.computer);
            SmallComponentsImages.Images.Add(Properties.Resources.computerr);
            SmallComponentsImages.Images.Add(Properties.Resources.server);
            SmallComponentsImages.Images.Add(Properties.Resources.serverr);
            SmallComponentsImages.Images.Add(Properties.Resources.printer);
            SmallComponentsImages.Images.Add(Properties.Resources.printerr);
            SmallComponentsImages.Images.Add(Properties.Resources.hub);
            SmallComponentsImages.Images.Add(Properties.Resources.hubr);
            SmallComponentsImages.Images.Add(Properties.Resources.router);
            SmallComponentsImages.Images.Add(Properties.Resources.routerr);
            SmallComponentsImages.Images.Add(Properties.Resources.wifi);
            SmallComponentsImages.Images.Add(Properties.Resources.wifir);
            SmallComponentsImages.Images.Add(Properties.Resources.explorer);
            SmallComponentsImages.Images.Add(Properties.Resources.explorerr);
        }
    }
}
