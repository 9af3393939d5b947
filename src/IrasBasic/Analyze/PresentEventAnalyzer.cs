/*
 * Compares the present events of two RequestEvents snapshots. It returns, keyed by id as uint,
 * each current event whose id is at most maxEventId and that is either absent from the previous
 * snapshot or differs from its entry there. Current events above the limit are skipped even when
 * they are new.
 */
using System;
using System.Collections.Generic;

namespace IrasBasic.Analyze
{
	internal sealed class PresentEventAnalyzer
	{
		internal static Dictionary<uint, IrasBasic.Api.ServerBoxIsNewEvent> GetChangedEvents(IrasBasic.ServerBoxApi api, IrasBasic.RequestEvents currentRequest, IrasBasic.RequestEvents previousRequest, int maxEventId)
		{
			Dictionary<uint, IrasBasic.Api.ServerBoxIsNewEvent> result = new Dictionary<uint, IrasBasic.Api.ServerBoxIsNewEvent>();
			Dictionary<uint, IrasBasic.Api.ServerBoxIsNewEvent> presentEvents = previousRequest.PresentEvents;
			foreach (IrasBasic.Api.ServerBoxIsNewEvent current in currentRequest.PresentEvents.Values)
			{
				// Example: with maxEventId 10, a current event with id 12 is dropped, while id 7
				// missing from the previous dictionary is returned.
				if (current.id <= maxEventId)
				{
					if (presentEvents.ContainsKey(Convert.ToUInt32(current.id)))
					{
						if (!PresentEventAnalyzer.IsSameEvent(api, previousRequest.PresentEvents[Convert.ToUInt32(current.id)], current))
						{
							result.Add(Convert.ToUInt32(current.id), current);
						}
					}
					else
					{
						result.Add(Convert.ToUInt32(current.id), current);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Only ebene, id and name are compared, so an event that differs only in other fields
		/// counts as the same and is not returned.
		/// </summary>
		private static bool IsSameEvent(IrasBasic.ServerBoxApi api, IrasBasic.Api.ServerBoxIsNewEvent previous, IrasBasic.Api.ServerBoxIsNewEvent current)
		{
			bool result = false;
			if (previous.ebene == current.ebene)
			{
				if (previous.id == current.id)
				{
					if (previous.name == current.name)
					{
						result = true;
					}
				}
			}
			return result;
		}
	}
}
