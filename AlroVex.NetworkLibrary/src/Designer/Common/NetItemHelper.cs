/*
 * Removes a network item from a project together with every link that touches it. For a named
 * group, after asking the user, it can also remove every item that belongs to that group.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AlroVex.NetworkLibrary.Designer.Common
{
    public class NetItemHelper
    {
        static public void DeleteNetItem(ProjectData projectData, NetworkItem deleteItem)
        {
            // The index advances only when nothing was removed, because RemoveAt shifts the next
            // link into slot i.
            for (int i = 0; i < projectData.NetLinks.Count;)
            {
                if (projectData.NetLinks[i].Item1.Equals(deleteItem) || projectData.NetLinks[i].Item2.Equals(deleteItem))
                    projectData.NetLinks.RemoveAt(i);
                else
                    i++;
            }
            if (deleteItem.Kind == ComponentKind.Group)
                if (deleteItem.Name != "")
                    if (MessageBox.Show("You are deleting group. Do you want to delete items from the group?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        for (int i = 0; i < projectData.NetItems.Count; )
                        {
                            if (projectData.NetItems[i].Group == deleteItem.Name)
                                DeleteNetItem(projectData, projectData.NetItems[i]);
                            else
                                i++;
                        }
            projectData.NetItems.Remove(deleteItem);
        }
    }
}
