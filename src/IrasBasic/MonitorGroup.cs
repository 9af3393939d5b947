/*
 * Holds a named group with a layer ID, its list of events and the index of the selected event. The
 * list getter creates an empty list on first use, and assigning a list resets the selected index
 * to 0 when the index no longer fits. Assigning SelectedEventIndex directly is not checked.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Newtonsoft.Json;
using IrasBasic.Api;
using IrasBasic;
using Environment = System.Environment;

namespace IrasBasic
{
   internal sealed class MonitorGroup
    {
        #region Constructor
        internal MonitorGroup(string name, int layerID)
        {
            Name = name;
            LayerId = layerID;
            SelectedEventIndex = 0;
        }

        #endregion

        #region Properties

        private List<EventInfo> _eventList;

        internal string Name
        {
            get;
            set;
        }

        internal int LayerId
        {
            get;
            private set;
        }

        internal int SelectedEventIndex
        {
            get;
            set;
        }

        internal List<EventInfo> eventList
        {
            set
            {
                _eventList = value;
                // The assigned list must not be null, because Count is read. For example, an index
                // of 5 with a new three-item list becomes 0, and an empty list also gives 0.
                if (SelectedEventIndex >= _eventList.Count || SelectedEventIndex < 0)
                {
                    SelectedEventIndex = 0;
                }
            }
            get
            {
                if (_eventList == null)
                {
                    _eventList = new List<EventInfo>();
                }
                return _eventList;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Goes through the property setter, so the same index check applies.
        /// </summary>
        internal void setEventList(List<EventInfo> eL)
        {
            eventList = eL;
        }
        #endregion
    }
}
