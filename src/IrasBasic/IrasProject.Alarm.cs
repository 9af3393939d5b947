namespace IrasBasic
{
	/// <summary>
	/// Extends the IRAS Project with methods to work with Alarms.
	/// </summary>
	public partial class IrasProject
	{

		/// <summary>
		/// Checks if the project has unacknowledged persistent alarms.
		/// </summary>
		/// <returns>
		/// True if persistent alarm is unacknowledged and not masked and project
		/// </returns>
		internal bool HasUnacknowledgedPersistentAlarm
		{
			get
			{
				if (this.AlarmModel != null)
				{
					// With no alarms, minKey stays at int.MaxValue, fails the ContainsKey check
					// and the result is false.
					int minKey = int.MaxValue;
					foreach (int key in this.AlarmModel.EventLists.Keys)
					{
						minKey = System.Math.Min(minKey, key);
					}

					if (this.AlarmModel.EventLists.ContainsKey(minKey))
					{
						// The lowest IRT key holds the persistent alarms. One post event is the
						// default entry, so more than one means an unacknowledged alarm.
						if (this.AlarmModel.EventLists[minKey].eventList.Count > 1 /*default*/)
						{
							return true;
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Checks if the project has unacknowledged permanent alarms.
		/// </summary>
		/// <returns>
		/// True if permanent alarm is unacknowledged and not masked and project
		/// </returns>
		internal bool HasUnacknowledgedPermanentAlarm
		{
			get
			{
				if (this.AlarmModel != null)
				{
					int minKey = int.MaxValue;
					// Iterates over a copy so that changes to the model during the scan cannot
					// break the enumeration.
					System.Collections.Generic.Dictionary<int, MonitorGroup> curAlarms = new System.Collections.Generic.Dictionary<int, MonitorGroup>(this.AlarmModel.EventLists);
					foreach (int key in curAlarms.Keys)
					{
						minKey = System.Math.Min(minKey, key);
					}

					if (curAlarms.ContainsKey(minKey))
					{
						foreach (int key in curAlarms.Keys)
						{
							// Only keys below 1000 count as permanent. The lowest key is skipped
							// because it is checked as persistent.
							if (key < 1000 && key != minKey)
							{
								if (curAlarms[key].eventList.Count > 1 /* default */)
								{
									return true;
								}
							}
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Checks whether the API is connected.
		/// </summary>
		/// <returns>
		/// True if connected
		/// </returns>
		internal bool Connected
		{
			// Throws if Api is null, although Init always sets it.
			get { return this.Api.IsConnected; }
		}

		/// <summary>
		/// Gets an empty IRAS Project.
		/// </summary>
		/// <value>The empty project.</value>
		internal static IrasProject EmptyProject
		{
			get
			{
				if (IrasProject.emptyProject == null)
				{
					// Created lazily on first use without locking.
					IrasProject.emptyProject = new IrasProject(new IrasProjectUserSettings() { ProjectName = "Default Project" });
				}

				return IrasProject.emptyProject;
			}
		}

		/// <summary>
		/// Gets an overview of all Alarms if the alarmmodel is initialized.
		/// </summary>
		/// <returns>
		/// The Alarm Overview or String.Empty
		/// </returns>
		internal string GetAlarmOverview()
		{
			if (this.AlarmModel != null)
			{
				System.Text.StringBuilder result = new System.Text.StringBuilder();
				foreach (int key in this.AlarmModel.EventLists.Keys)
				{
					MonitorGroup nr = this.AlarmModel.EventLists[key];
					// Keys 0 and 1230 are left out of the overview. Entries are joined with HTML
					// line breaks.
					if (key != 0 && key != 1230)
					{
						result.Append(nr.Name + ": " + nr.eventList.Count + "<br />");
					}
				}

				return result.ToString();
			}

			return string.Empty;
		}
	}
}
