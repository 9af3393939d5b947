namespace IrasBasic
{
	/// <summary>
	/// The app's event types that ServerBoxApi folds the panel-specific types
	/// (FDAP_EV_TYPEN below FDAP_EV_TYPEN_LAST) into.
	/// </summary>
	public enum ServerBoxEventTypes_e : ushort
	{
		EVT_BMZ,
		EVT_ELA,
		EVT_SG
	}

	/// <summary>
	/// Detector categories (Meldekategorie) of a detector event.
	/// </summary>
	public enum FDAP_EV_TYP_MELDEKATEGORIE : ushort
	{
		FDAP_RM_ALARM,
		FDAP_RM_ZUSTANDSANZEIGE
	}

	/// <summary>
	/// Box API kinds that ServerBoxApiSettings.BuildRevExportApiUrl compares the API version with.
	/// </summary>
	public enum BoxApi
	{
		BOXAPI_WSS,
		BOXAPI_REST
	}

	/// <summary>
	/// Revision mode values the box reports beside RevisionState.
	/// </summary>
	public static class LocalRevisionState
	{
		/// <summary>
		/// No revision data: not above 0, so it never reads as a revision running in the box.
		/// </summary>
		public const int RevzustModeEmpty = 0;
	}
}

namespace IrasBasic.Api
{
	/// <summary>
	/// Display levels (Ebenen) that Ereignis turns into event codes.
	/// </summary>
	public enum Events
	{
		EVENT_ALARM,
		EVENT_STOERUNG,
		EVENT_MELDER
	}
}
