// Stand-in for heaparessential.Controls, third-party page and bevel controls: a page manager that
// shows one page at a time (with a strip of page titles when ShowTabs is on), its pages, and a
// bevel line. Only the members that ScanNetworkWizardForm uses are here.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace heaparessential.Controls
{
    /// <summary>
    /// Pages are kept in a plain list and become child controls only when SelectedPage is set,
    /// which then shows that one index alone; an unknown SelectedPageName gives index -1 and hides
    /// every page. With ShowTabs on, the manager pads its top by TabsPanelSize.Height and paints
    /// one title cell per page, each TabsPanelSize.Width divided by the page count wide.
    /// </summary>
    public enum TabPositionKind { Top }

    public enum BevelShape { BottomLine }

    public class Page : Panel
    {
        public string Title { get; set; }
        public Color ActiveColor { get; set; }
        public bool DrawBorder { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (DrawBorder)
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, ActiveColor, ButtonBorderStyle.Solid);
        }
    }

    public class PageManager : Panel
    {
        private int selectedPage = -1;
        private bool showTabs;

        public PageManager()
        {
            Pages = new List<Page>();
            TabsPanelSize = new Size(0, 18);
        }

        public List<Page> Pages { get; private set; }
        public TabPositionKind TabPosition { get; set; }
        public Size TabsPanelSize { get; set; }
        public Color ActiveColor { get; set; }
        public bool AllowPageClosing { get; set; }
        public bool DrawBorder { get; set; }

        public bool ShowTabs
        {
            get { return showTabs; }
            set
            {
                showTabs = value;
                Padding = new Padding(0, value ? TabsPanelSize.Height : 0, 0, 0);
                Invalidate();
            }
        }

        /// <summary>
        /// Shows the page of that index alone.
        /// </summary>
        public int SelectedPage
        {
            get { return selectedPage; }
            set
            {
                selectedPage = value;
                for (int i = 0; i < Pages.Count; i++)
                {
                    if (!Controls.Contains(Pages[i]))
                        Controls.Add(Pages[i]);
                    Pages[i].Visible = i == value;
                }
                Invalidate();
            }
        }

        public string SelectedPageName
        {
            get { return selectedPage >= 0 && selectedPage < Pages.Count ? Pages[selectedPage].Name : ""; }
            set { SelectedPage = Pages.FindIndex(p => p.Name == value); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!showTabs)
                return;
            int width = Pages.Count > 0 ? TabsPanelSize.Width / Pages.Count : 0;
            for (int i = 0; i < Pages.Count; i++)
            {
                Rectangle tab = new Rectangle(i * width, 0, width, TabsPanelSize.Height);
                if (i == selectedPage)
                    using (Brush brush = new SolidBrush(ActiveColor))
                        e.Graphics.FillRectangle(brush, tab);
                TextRenderer.DrawText(e.Graphics, Pages[i].Title, Font, tab, ForeColor);
            }
            if (DrawBorder)
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, ActiveColor, ButtonBorderStyle.Solid);
        }
    }

    public class Bevel : Control
    {
        public BevelShape Shape { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // BottomLine: an etched line along the bottom edge.
            int y = Height - 2;
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, y, Width, y);
            e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, y + 1, Width, y + 1);
        }
    }
}
