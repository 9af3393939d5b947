/*
 * Identifies a monitored object by BMZ, group, detector and device type, and pairs it with an
 * event code in Ereignis. A numeric level maps to a code, and cloning an Ereignis also clones its
 * object.
 */
namespace IrasBasic.Api
{
	public class EreignisObject
	{
		public int bmz;
		public long gruppe;
		public int melder;
    public DeviceType typ;

		/// <summary>
		/// Unset identity: every number is -1 and the type is Undefined.
		/// </summary>
		public EreignisObject() : this(-1, -1, -1, DeviceType.Undefined) {}

		public EreignisObject(EventInfo info) : this(info.BMZ, info.Gruppe, info.Melder, info.Typ) {}

		public EreignisObject(int bmz, long gruppe, int melder, DeviceType typ)
		{
			this.bmz = bmz;
			this.gruppe = gruppe;
			this.melder = melder;
			this.typ = typ;
		}

		/// <summary>
		/// Values below 0x2000 count as detector numbers of virtual type, and other values are
		/// taken as the type itself. Example: 5 gives RueVirtual here and 5 from GetMelder, while
		/// 0x2001 gives (DeviceType)0x2001 and melder -1.
		/// </summary>
		public static DeviceType GetTyp(int infoMelder)
		{
			return infoMelder < 0x2000 ? DeviceType.RueVirtual : (DeviceType)infoMelder;
		}

		public static int GetMelder(int infoMelder)
		{
			return infoMelder < 0x2000 ? infoMelder : -1;
		}

		public object Clone()
		{
			return MemberwiseClone();
		}

		public override string ToString()
		{
			return string.Format("Typ: {0}, BMZ: {1}, Gruppe: {2}, Melder: {3}", typ, bmz, gruppe, melder);
		}
	}

	public class Ereignis
	{
		private Codes _code;
		private EreignisObject _objekt;

		public Ereignis() {}

		public Ereignis(int ebene, EventInfo info) : this(ebene, new EreignisObject(info)) {}

		public Ereignis(int ebene, EreignisObject obj)
		{
			Code = _ebeneZuEreignisArt(ebene);
			Objekt = obj;
		}

		public Ereignis(Codes code, EreignisObject obj)
		{
			Code = code;
			Objekt = obj;
		}

		public Codes Code
		{
			get { return _code; }
			set { _code = value; }
		}

		public EreignisObject Objekt
		{
			get { return _objekt; }
			set { _objekt = value; }
		}

		/// <summary>
		/// Any level other than EVENT_ALARM, EVENT_STOERUNG or EVENT_MELDER yields NORMAL.
		/// </summary>
		static Codes _ebeneZuEreignisArt(int ebene)
		{
			switch (ebene)
			{
				case (int)Events.EVENT_ALARM: return Codes.ALARM;
				case (int)Events.EVENT_STOERUNG: return Codes.STOERUNG;
				case (int)Events.EVENT_MELDER: return Codes.MELDER;
				default: return Codes.NORMAL;
			}
		}

		/// <summary>
		/// Requires Objekt to be set; the parameterless constructor leaves it null, and ToString
		/// needs it as well.
		/// </summary>
		public object Clone()
		{
			Ereignis ereignis = (Ereignis)MemberwiseClone();
			ereignis.Objekt = (EreignisObject)Objekt.Clone();
			return ereignis;
		}

		public override string ToString()
		{
			return string.Format("Code: {0} - {1}", Code, Objekt.ToString());
		}
	}
}
