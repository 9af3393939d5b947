/*
 * Builds a tree of named menu entries in which each item knows its parent, its children and a path
 * of child indexes from the root. BuildMenu attaches the children and stamps these paths. Equals
 * compares only the paths, so an item's identity is its position in the tree, not its name or
 * command. ExecuteAction hands the item itself to its optional callback, and Tag carries arbitrary
 * caller data along.
 */
using System;
using System.Collections.Generic;

namespace NoRA.Model
{
    public class TextMenuItem
    {
        private List<TextMenuItem> _subitems = new List<TextMenuItem>();
        private List<int> _path = new List<int>();
        private string _name;
        private bool _showNumber;
        Action<TextMenuItem> _command;
        private TextMenuItem _parent = null;
        private object _tag = null;

        public TextMenuItem() : this ("", null, null){}
        public TextMenuItem(string name) : this(name, null, null) { }
        public TextMenuItem(string name, System.Action<TextMenuItem> command) : this(name, command, null) { }
        public TextMenuItem(string name, System.Action<TextMenuItem> command, object tag)
        {
            _name = name;
            _command = command;
            _tag = tag;
            // Every constructor ends here, so a new item shows its number by default until a
            // caller turns that off.
            ShowNumber = true;
        }

        public List<TextMenuItem> Subitems
        {
            get
            {
                return _subitems;
            }
            set
            {
                _subitems = value;
            }
        }

        /// <summary>
        /// Only BuildMenu fills this list, so an item added straight to Subitems keeps an empty
        /// path and a null Parent.
        /// </summary>
        public List<int> Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public bool ShowNumber
        {
            get
            {
                return _showNumber;
            }
            set 
            {
                _showNumber = value;
            }
        }

        public Action<TextMenuItem> Command
        {
            get
            {
                return _command;
            }
            set
            {
                _command = value;
            }
        }

        public TextMenuItem Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }

        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }
        /// <summary>
        /// returns the subitem with the name "name" or throws an exception
        /// </summary>
        public TextMenuItem SubItem(string name)
        {
            // Linear search on an exact, case-sensitive name. When names repeat, the first one
            // added wins. A missing name throws rather than returning null.
            foreach (TextMenuItem item in _subitems)
            {
                if (item._name == name)
                    return item;
            }
            throw new ArgumentException("can'f find subitem" + name);
        }

        public void ExecuteAction()
        {
            // Passes the item itself, so one shared callback can tell which entry fired. An item
            // without a command does nothing.
            _command?.Invoke(this);
        }

        public override bool Equals(Object obj)
        {
            TextMenuItem item = obj as TextMenuItem;
            if (item != null)
            {
                // Two unattached items, or two separate roots, both have empty paths and therefore
                // compare equal.
                return Comparer(_path, item._path);
            }
            return false;
        }
        
        private bool Comparer(List<int> left, List<int> right)
        {
            if (left.Count != right.Count)
            {
                return false;
            }
            for (int index = 0; index < left.Count; index++)
            {
                if (left[index] != right[index])
                {
                    return false;
                }
            }

            return true;
        }

      

        /// <summary>
        /// adds multiple new TextMenuItems as subitems to parent.
        /// </summary>
        /// <param name="parent">the parentitem</param>
        /// <param name="items">the items of the submenu</param>
        public static void BuildMenu(TextMenuItem parent, params TextMenuItem[] items)
        {
            foreach (TextMenuItem item in items)
            {
                // The path is a fresh copy of the parent's, so later changes to the parent's list
                // don't reach the child. The index is read before the Add below, so it equals the
                // child's position in Subitems. For example, BuildMenu(root, a, b) gives a [0] and
                // b [1], and BuildMenu(a, "x") then gives x [0, 0].
                item._path = new List<int>(parent._path);
                item._path.Add(parent._subitems.Count);
                item._parent = parent;
                parent.Subitems.Add(item);
            }
        }

        public static void BuildMenu(TextMenuItem parent, params string[] names)
        {
            // Wraps each name in an item with no command and delegates to the other overload.
            // These entries get paths and parents the same way, but do nothing until a Command is
            // assigned.
            TextMenuItem[] items = new TextMenuItem[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                TextMenuItem item = new TextMenuItem();
                item._name = names[i];
                items[i] = item;
            }
            BuildMenu(parent, items);
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
