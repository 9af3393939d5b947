using NoRA.Controller;
using NoRA.Model;
using NoRA.View;
using Xamarin.Forms;

namespace IrasBasic
{
	/// <summary>
	/// kommend is 0 and gehend 1; values follow declaration order.
	/// </summary>
	public enum EreignisArt {
		kommend,
		gehend
	}

	/// <summary>
	/// Byte codes numbered in rows of ten; each row comment gives the value of the first entry, so
	/// su_an is 30 and alarm is 47.
	/// </summary>
	public enum Codes : byte   
	{                  
		/// <summary>
		/// Values come from position alone, so inserting or removing a name moves every later code,
		/// code_anzahl and the app's codes included. The German row comments describe the ten
		/// entries of their row.
		/// </summary>
		feuer,       stoe,      In,         ein,        res,        hinw,       reserv,    eing,      grp,       ext_u,       //0 - Feuer, Störung, Wache, ungültig, reserviert, Hinweis, reserviert, Eingang, Gruppenmeldung, Ext.Ungült                
		ext_s,       int_u,     int_s,      ankunft,    abfahrt,    ntstoe,     ntok ,     akkustoe,  akkuok,    absch,       //10 - Ext.Störung, Intern Ungült, Intern Störung, Ankuft, Abfahrt, Netzstörung, Netz ok, Akkustörung, Akku ok, Abschaltung
		meld,        modul,     hz,         uz,         ort,        erkund,     ue_ab,     ue_an,     su_aus,    su_ab,       //20 - Meldungen, Baugruppe, Haupt-Zentrale, Unter-Zentrale, Örtliche Auswahl, Erkunderalarm, Überwachung OFF, Überwachung ON, Summer Aus, Summer Aub
		su_an,       tag,       nacht,      stoe_sys,   stoe_bus,   fw_ruf,     evaku,     tech_al,   pruefbetrieb,alarm_hz_grp,   //30 - Summer An, Tagbetrieb, Nachtbetrieb, Störung System, Störung BUS, Feuerwehr Ruf, Evakuierung, Techn Alarm, Prüfbetrieb, Alarm Hauptzentrale
		erregt,      einbruch,  ueberfall,  sabotage,   gas,        out_stat,    out_puls,   alarm,     ausgeloest,linie,       //40 - Erregt, Einbruch-Alarm, Überfall-Alarm, Sabotage-Alarm, Gas Alarm, Ausgang (statisch), Ausgang Pulse,  Alarm, Auslösen, Linienüberwach Alarm                    
		verschl_auf, g2m_abh,   g2_abh,     m2_abh,     ue_dev,     akku_dev,   netz_dev,  ende,      sync,      erdschl,     //50 - Verschluss Auf, Gas abh. Mehrfachmelder, Gassensor abh. Melder, Mehrfachmelder abh. Melder, Überwachungsstörung, Akkustörung, Netzstörung, Alarm Ende, Synchronisierung Netzwerk, Erdschluss
		alzw,        akust_dev, ae_dev,     fsd_dev,    ext_bus,    atm,        dkm,       opt_melder,th_melder, ion_melder,  //60 - Alarmzwischenspeicher, akust. Signalisierer, Ausgabe, Feuerwehrdeckel , Ext.Ausgang, Automatischer Taster, Druckknopf Melder, optischer Melder, thermischer Melder, Ionisations Melder,
		diff_melder, mult_melder,sprinkler, feuer_rev,  stoe_rev,   ausgel_rev, hauptalarm, stoe_ue,   stoe_akust, stoe_tuer,   //70 - Diff.Melder, Multisensor Melder, Sprinkler, FAS Revision, Melder Revision, Auslösung Revision, Haupt Alarm, Überw.Störung, Akustik Störung Türfreigabe
		stoe_loesch, uhrzeit,   datum,      loesch_dev, scharf_moegl,scharf_bereit,revision,   alarm_rev, absch_rev,   tech_al_rev,  //80 - Löschgruppen Störung, Uhrzeit, Datum, Löschgerät, BMA scharfschaltbar, BMA scharfgeschaltet, Wartung BMA in Revision, Revisions Alarm, Revisions Abschaltung, Revisions techn Alarm
		priority,    steuer,  ausgel_test, information,info_1,     info_2,     info_3,    info_4,    supervision, supervision_rev,   //90 Priority, steuer, Auslösung Test, Information, Information User1-4, Information Supervision, Supervision Revision
		/// <summary>
		/// code_anzahl is 103, the count of the panel codes above; the names after it come later
		/// and keep it at 103.
		/// </summary>
		einbruch_rev,ueberfall_rev,  sabotage_rev,code_anzahl,               //100 Einbruch Revision, Überfall Revision, Sabotage Revision, Code Anzahl
		/// <summary>
		/// The app's own codes follow code_anzahl: ALARM is 104, Unknown 108 and BfstAb 121, all
		/// within the byte range. Codes.Unknown is a different value from DeviceType.Unknown.
		/// </summary>
		ALARM, STOERUNG, MELDER, NORMAL, Unknown, Multiple, On, Off, StatusOff, Inactive, StatusMsg,
		ActiveError, Anomalous, Warning, Emergency, AkustikAb, UeAb, BfstAb,
	}                  

	/// <summary>
	/// Position values; the hex-named placeholders keep later types at fixed numbers, for example
	/// FDAP_TYP_GRUPPE is 0x18 and FDAP_TYP_IO is 0x20.
	/// </summary>
	public enum FDAP_EV_TYPEN : ushort       
	{                
		/// <summary>
		/// FDAP_TYP_NULL is 0 and each name counts up by one, five to a row; a hex-named
		/// placeholder has its own value as its name, so FDAP_TYP_0A is 10.
		/// </summary>
		FDAP_TYP_NULL ,      FDAP_TYP_MELDER , FDAP_TYP_HFM,      FDAP_TYP_ATM,      FDAP_TYP_OPT,      
		FDAP_TYP_THERM,      FDAP_TYP_TH_DIFF ,FDAP_TYP_ION,      FDAP_TYP_MULTMELD, FDAP_TYP_SPRK,     
		FDAP_TYP_0A ,        FDAP_TYP_0B ,     FDAP_TYP_0C ,      FDAP_TYP_0D ,      FDAP_TYP_0E ,      
		/// <summary>
		/// FDAP_TYP_MODUL is 0x10, FDAP_TYP_M_IN 0x11 and FDAP_TYP_M_OUT 0x12.
		/// </summary>
		FDAP_TYP_0F ,        FDAP_TYP_MODUL ,  FDAP_TYP_M_IN ,    FDAP_TYP_M_OUT ,   FDAP_TYP_13 ,      
		FDAP_TYP_14 ,        FDAP_TYP_15 ,     FDAP_TYP_16 ,      FDAP_TYP_17 ,      FDAP_TYP_GRUPPE ,     
		FDAP_TYP_19 ,        FDAP_TYP_1A ,     FDAP_TYP_1B,       FDAP_TYP_1C ,      FDAP_TYP_1D ,      
		FDAP_TYP_1E ,        FDAP_TYP_1F ,     FDAP_TYP_IO,       FDAP_TYP_SYS ,     FDAP_TYP_COM ,     
		/// <summary>
		/// FDAP_TYP_DUAL is 35, the last of the FDAP_TYP names.
		/// </summary>
		FDAP_TYP_DUAL,
		/// <summary>
		/// The FDAP_EV_TYP names run from 36 to FDAP_EV_TYP_EINGABE at 43.
		/// </summary>
		FDAP_EV_TYP_MELDER,  FDAP_EV_TYP_BOOL, FDAP_EV_TYP_ON_OFF, FDAP_EV_TYP_SCHALTFLAECHE, FDAP_EV_TYP_NO_SCHALTFLAECHE,
		FDAP_EV_TYP_SIGNALAUGE, FDAP_EV_TYP_SIGNALAUGE_SW, FDAP_EV_TYP_EINGABE,
		/// <summary>
		/// FDA221_MK is 44 and FDA221_LINE 48, which puts FDAP_EV_TYPEN_LAST at 49.
		/// </summary>
		FDA221_MK,           FDA221_ELA_MK,    FDA221_ELA,        FDA221_WINTER,     FDA221_LINE,
		/// <summary>
		/// Stays last: types below it are panel types that ServerBoxApi folds into the app's event types.
		/// </summary>
		FDAP_EV_TYPEN_LAST
	}

	/// <summary>
	/// Zero means no button; the others follow in order.
	/// </summary>
	internal enum ButtonTyp_e
	{
		KeinButton=0,		
		Schalter,  
		Taster,
		/// <summary>
		/// FBF_TYP_UNDEF is 3; a new type added above it moves it up.
		/// </summary>
		FBF_TYP_UNDEF,
	}

	/// <summary>
	/// Explicit values counting down from 255; 203 is not used, and the 655xx values are special
	/// types above the byte range.
	/// </summary>
	public enum DeviceType : ushort {

        /// <summary>
        /// 65535 is the largest ushort and means any type.
        /// </summary>
        DEV_ANYTYPE = 65535,
        /// <summary>
        /// Every DEV_ value is set explicitly, so reordering these lines changes nothing; only the
        /// names from Unknown on depend on their order.
        /// </summary>
        DEV_BMZSYSTEM = 65534,
        DEV_INTERNAL = 65533,
        DEV_LICENSE = 65532,

        /// <summary>
        /// The only panel value between 256 and 65531; the app's own names follow from 269 on.
        /// </summary>
        DEV_SENSOR = 268,

        /// <summary>
        /// 255 is the largest byte value; it and the DEV_ values below it fit in a byte, while
        /// DEV_SENSOR, the 655xx types and the app's names do not.
        /// </summary>
        SYS_INFO = 255,

        DEV_UE = 254,                     //Übertragungseinheit
	    DEV_AK = 253,                     //Akku
	    DEV_LOOP = 252,                   //Linie
	    DEV_EARTH = 251,                  //Erde
	    DEV_NETZ = 250,                   //Netzspannung
	    DEV_AKKU = 249,                   //Akkuspannung
	    DEV_COM = 248,                    //X.COM Zentrale
	    DEV_SYS = 247,                    //System
	    DEV_UE_F = 246,                   //Übertragungseinheit Feuer
	    DEV_AK_F = 245,                   //Akku Feuer
	    DEV_IN = 244,                     //binärer Eingang
	    DEV_OUT = 243,                    //binärer Ausgang
	    DEV_AE = 242,                     //Außenempfänger
	    DEV_NETW = 241,                   //Netzwerk
	    DEV_FSD = 240,                    //Feuerwehrsteuerdeckel
	    DEV_UE_T = 239,                   //Übertragungseinheit technik
	    DEV_ERKUND = 238,                 //Erkunder IDS-Esser
	    DEV_SI = 237,                     //singuläre Schnittstelle
	    DEV_SERIF = 236,                  //serielle Schnittstelle
	    DEV_PARIF = 235,                  //parallele Schnittstelle
	    DEV_BFST = 234,                   //BenutzerführUngsterminal
	    DEV_LOESCH = 233,                 //Löschmodul
	    DEV_NETD = 232,                   //Netzgerät
	    DEV_COPRO = 231,                  //Co-Prozessor
	    DEV_SYLELIA = 230,
	    DEV_FUSE = 229,                   //Fuse
	    DEV_LINE = 228,                   //Linie
	    DEV_OV = 227,                     //Überwachung
	    DEV_EXT = 226,                    //External unspecific (non-device)
	    DEV_ABF = 225,                    //Abfrageziffer
	    DEV_FBF = 224,                    //Speicher
	    DEV_UZ = 223,                     //Unterzentrale
	    DEV_FSE = 222,                    //Feuerwehrschlüsselschalter
	    DEV_FSD_EN = 221,                 //FSD Enable
	    DEV_DECKEL = 220,                 //Vandal Protection
	    DEV_OUT_A = 219,                  //Ausgang Aktiv
	    DEV_BLITZL = 218,                 //Blitzleiste
	    DEV_SUMMER = 217,                 //Summer
	    DEV_CTRL = 216,                   //Controlling
	    DEV_ALORG = 215,                  //Alarmorganisation
	    DEV_LPT = 214,                    //Parallelinterface
	    DEV_LB = 213,                     //Linkbaugruppe
	    DEV_TUER = 212,                   //Türfreigabetaster
	    DEV_USER = 211,                   //User
	    DEV_MEM = 210,                    //Memory
	    DEV_SPRK = 209,                   //Zentralen-Sprinklermodul
	    DEV_MODUL = 208,                  //Modul
	    DEV_MELD = 207,                   //Melder
	    DEV_GRP = 206,                    //Gruppe
	    DEV_P_IN = 205,                   //pseudo Eingang
	    DEV_BEREICH = 204,                //Bereich
	    DEV_ADR32 = 202,                  //Teilnehmer 1 - 31 (32)
	    DEV_ADR16 = 201,                  //Teilnehmer 1 - 15 (16)
	    DEV_LOGO = 200,                   //logo
	    DEV_GRPMELD = 199,                //Gruppenmelder
	    DEV_PROTOCOL = 198,               //Protokoll
	    DEV_MB_IN = 197,                  //MB-Inout
	    DEV_MB_OUT = 196,                 //MB-Output
	    DEV_MB = 195,                     //MB-Baugruppe
	    DEV_LI = 194,                     //Link-IN
	    DEV_PSB = 193,                    //PSB-Störung
	    DEV_UEF = 192,                    //Übertragung Feuer
	    DEV_FM = 191,                     //Funkmodul
	    DEV_RAL = 190,                    //Raum-Aufschalt-Link
	    DEV_NETZAKKU = 189,               //Netz-Akku-Schaltkarte
	    DEV_BSE = 188,                    //Basis Sprach-Elelment
	    DEV_BPA = 187,                    //Basis Puls Element
	    DEV_SE = 186,                     //Sprach-Element
	    DEV_RS_OUT = 185,                 //RS Ausgang (RS232 oder RS485)
	    DEV_AREA = 184,                   //Areas (Bereiche in AMS1255)
	    DEV_PAGER = 183,                  //Pegerzentrale
	    DEV_RTC = 182,                    //Real-Time-Clock
	    DEV_HZ = 181,                     //Hauptzentrale
	    DEV_ZR = 180,                     //Anzeige
	    DEV_MONITOR = 179,                //Monitor
	    DEV_DISPLAY = 178,                //Display
	    DEV_RAUCH = 177,                  //Rauchschaltertaser
	    DEV_FBFTAST = 176,                //Feuerwehrbedienfelder
	    DEV_COM_EDP = 175,                //X.COM über EDP
	    DEV_PRLTG = 174,                  //Parallelübertragung
	    DEV_REV = 173,                    //Revision
	    DEV_BMZ = 172,                    //BMZ
	    DEV_AK_DBM = 171,                 //Akku alt FBA
	    DEV_RS232 = 170,                  //RS232
	    DEV_NETZ_ESSER = 169,             //Netzteil-IDS-Esser
	    DEV_UE_ESSER = 168,               //Übertragungseinheit-IDS-Esser
	    DEV_UE_NF = 167,                  //Übertragungseinheit-FW zw.95
	    DEV_IBUS = 166,                   //Infrarot
	    DEV_MBUS = 165,                   //M-Bus
	    DEV_PBUS = 164,                   //Profi-Bus
	    DEV_MELDERBEREICH = 163,          //Meldebereich IDS-Esser
	    DEV_SIEMENS_GRP = 162,            //Siemens-Gruppen
	    DEV_SIEMENS_SYS = 161,            //Siemens-Speziell
	    DEV_ESPA = 160,                   //Esser-Signal-Protokoll-A Bus (bei Interface normal)
	    DEV_CPU = 159,                    //Prozessor
	    DEV_DUAL = 158,                   //DUAL-Versions-Controlling
	    DEV_RELAY = 157,                  //Relay
	    DEV_HARDWARE = 156,               //Hardware
	    DEV_SOFTWARE = 155,               //Software
	    DEV_ADC = 154,                    //ADC
	    DEV_WEB = 153,                    //WEB
	    DEV_TEL = 152,                    //TEL
	    DEV_MODBUS = 151,                 //MODBUS
	    DEV_SST = 150,                    //SST
	    DEV_HM = 149,                     //Handmelder
	    DEV_VERZ = 148,                   //Verzögerung
	    /// <summary>
	    /// Lowest assigned value; anything below 147 has no name.
	    /// </summary>
	    DEV_NULL = 147, 

	    Unknown = 269,
	    unknown,
	    Undefined,
	    Other,
	    RueVirtual,
	    Device,
	    Detection,
	    Alarm,
	    FireBrigade,
	    Order,
	    RRZeLe,
	    BackupPower,
	    line,
	    MA,
	    MGSI,
	    Unported,
	    Detector,
	    Modul,
	}
}
