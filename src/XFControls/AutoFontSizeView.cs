/*
 * Lets descendant controls share one font size per named group, where every control in a group
 * gets the smallest preferred size any member reports. A control finds its nearest
 * AutoFontSizeView ancestor through AddControlToAutoSizeView, which registers it under its group
 * name, and then reports size changes through UpdatePreferredSize. Adding or removing a member
 * only marks the group as changed, and the new size is applied on the next UpdatePreferredSize
 * call for that group. All group state sits in one dictionary guarded by a lock on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using XFControls;

namespace XFControls
{
    public class AutoFontSizeView : ContentView
    {
        /// <summary>
        /// Maps each group name to its members and current minimum; a group is created on first add
        /// and dropped when its last member leaves.
        /// </summary>
        Dictionary<string, AutoFontSize> autoSizeGroup = new Dictionary<string, AutoFontSize>();

        public void RemoveFromAutoSizeGroup(IAutoFontSizeControl autoSizeControl)
        {
            string agName = autoSizeControl.AutoSizeGroup;
            // An empty group name means the control never joined a group, so there is nothing to
            // remove.
            if (agName.Length > 0)
            {
                lock (autoSizeGroup)
                {
                    AutoFontSize groupInfo;
                    if (autoSizeGroup.TryGetValue(agName, out groupInfo))
                    {
                        groupInfo.List.RemoveAll(
                            item => item == autoSizeControl);
                        // The smallest control is gone: the smallest of the others sets the size.
                        if (groupInfo.SmallestCtrl == autoSizeControl && groupInfo.List.Count > 0)
                        {
                            // E.g. removing B (10) from a group with A (12) and C (14) makes A the
                            // smallest at 12.
                            groupInfo.SmallestCtrl = groupInfo.List.OrderBy(item => item.PreferredFontSize).First();
                            groupInfo.PreferredFontSize = groupInfo.SmallestCtrl.PreferredFontSize;
                        }
                        groupInfo.Change = true;
                        if (groupInfo.List.Count == 0)
                        {
                            autoSizeGroup.Remove(agName);
                        }
                    }
                }
            }
        }

        public static AutoFontSizeView AddControlToAutoSizeView(IAutoFontSizeControl control)
        {
            // Walks up the visual tree and registers with the nearest enclosing AutoFontSizeView;
            // returns null if there is none, leaving the control ungrouped.
            for (var parent = control.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is AutoFontSizeView)
                {
                    (parent as AutoFontSizeView).AddToAutoSizeGroup(control);
                    return parent as AutoFontSizeView;
                }
            }
            return null;
        }

        public void AddToAutoSizeGroup(IAutoFontSizeControl autoSizeControl)
        {
            string agName = autoSizeControl.AutoSizeGroup;
            if (agName.Length > 0)
            {
                lock (autoSizeGroup)
                {
                    AutoFontSize groupInfo;
                    if (!autoSizeGroup.TryGetValue(agName, out groupInfo))
                    {
                        groupInfo = new AutoFontSize();
                        autoSizeGroup[agName] = groupInfo;
                    }

                    // Adding the same control twice is ignored and does not mark the group
                    // changed.
                    if (!groupInfo.List.Contains(autoSizeControl))
                    {
                        groupInfo.List.Add(autoSizeControl);
                        groupInfo.Change = true;
                    }
                }
            }
        }

        public void UpdatePreferredSize(IAutoFontSizeControl control)
        {
            lock (autoSizeGroup)
            {
                bool change = false;
                // Test if group exists
                AutoFontSize groupInfo;
                // Controls with an empty group name also end up here, because no group is ever
                // created for that key.
                if (!autoSizeGroup.TryGetValue(control.AutoSizeGroup, out groupInfo))
                {
                    // No group -> use preferred size
                    double psize = control.PreferredFontSize;
                    if (!Double.IsNaN(psize))
                    {
                        System.Console.Write("Hier------------ ");
                        control.FontSize = psize;
                    }
                    return;
                }

                // Check if control was smallest and got an increased font size
                if (groupInfo.SmallestCtrl == control && groupInfo.PreferredFontSize < control.PreferredFontSize)
                {
                    // Find new smallest font size in group
                    groupInfo.PreferredFontSize = Double.MaxValue;
                    // E.g. A 12, B 10 and C 14 share 10; if B now prefers 16, this scan picks A
                    // and all three get 12.
                    foreach (IAutoFontSizeControl elem in groupInfo.List)
                    {
                        if (elem.PreferredFontSize < groupInfo.PreferredFontSize ||
                            Double.IsNaN(groupInfo.PreferredFontSize))
                        {
                            groupInfo.PreferredFontSize = elem.PreferredFontSize;
                            groupInfo.SmallestCtrl = elem;
                        }
                    }
                    // Update size for all controls in group
                    change = true;
                }
                else if (control.PreferredFontSize < groupInfo.PreferredFontSize ||
                    Double.IsNaN(groupInfo.PreferredFontSize))
                {   // The new font size is smaller as the current font size
                    groupInfo.PreferredFontSize = control.PreferredFontSize;
                    groupInfo.SmallestCtrl = control;
                    // Update size for all controls in group
                    change = true;
                }
                else if (groupInfo.Change)
                {   // A control in the group was previously added or removed
                    // -> Update size for all controls in group
                    change = true;
                }
                if (change)
                {
                    foreach (IAutoFontSizeControl elem in groupInfo.List)
                    {
                        if (!Double.IsNaN(groupInfo.PreferredFontSize))
                        {
                            System.Console.Write("Hier------------ ");
                            elem.FontSize = (groupInfo.PreferredFontSize);
                        }
                    }
                    // Cleared only after sizes are applied, so a pending add or remove still
                    // forces a later update.
                    groupInfo.Change = false;
                }
            }
        }

        private class AutoFontSize
        {
            public bool Change = false;
            /// <summary>
            /// NaN until a member reports a size; while it is NaN, no font size is applied to the
            /// group.
            /// </summary>
            public double PreferredFontSize = Double.NaN;
            public IAutoFontSizeControl SmallestCtrl = null;
            public List<IAutoFontSizeControl> List = new List<IAutoFontSizeControl>();
        }
    }
}
