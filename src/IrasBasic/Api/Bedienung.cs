/*
 * Models an operator action as a command plus a target range, where subclasses decide the command
 * only when Befehl is read. SchalterBedienung alternates between two commands on successive reads,
 * and EinAusBedienung chooses by testing an event through a predicate. ToggleCommand alternates
 * between two whole Bedienung instances. Clone copies the object and replaces its range with a
 * cloned one, so a clone does not share its range with the source.
 */
using System;

namespace IrasBasic.Api
{
	public class Bedienung
	{
		/// <summary>
		/// Aliases reuse numbers: Abschalten is 1, Einschalten 2 and Reset 3. Aktivieren continues
		/// after BEF_IFAMSUMMER_AUS at 23, so Deaktivieren is 24, Austasten 25, DirektSammelCheck
		/// 26 and DirektKlingeln 33.
		/// </summary>
		public enum Command 
		{
			BEF_ABSCHALTEN = 1,
			BEF_EINSCHALTEN = 2,
			BEF_ZENTRALE_RUECKSETZEN = 3,
			BEF_ZENTRALENSUMMER_AUS = 4,
			BEF_AKUSTIK_STUMM = 5,
			BEF_AKUSTIK_LAUT = 6,
			BEF_VERZOEGERT_AKTIV = 7,
			BEF_VERZOEGERT_INAKTIV = 8,
			BEF_ERKUNDEN_START = 9,
			BEF_REVISION_EIN = 10,
			BEF_REVISION_AUS = 11,
			BEF_TESTBETRIEB_EIN = 12,
			BEF_TESTBETRIEB_AUS = 13,
			BEF_FBF_AKUSTIK_AB = 14, 
			BEF_FBF_AKUSTIK_EIN = 15, 
			BEF_FBF_UE_AB = 16, 
			BEF_FBF_UE_EIN = 17, 
			BEF_FBF_BFS_AB = 18,
			BEF_FBF_BFS_EIN = 19,
			BEF_FBF_UE_PRUEFEN = 20,
			BEF_FBF_BMZ_RUECKSETZEN = 21,
			BEF_IFAMSUMMER_AUS = 22,
			Abschalten = BEF_ABSCHALTEN,
			Einschalten = BEF_EINSCHALTEN,
			Aktivieren = BEF_IFAMSUMMER_AUS + 1,
			Deaktivieren,
			Austasten,
			Reset = BEF_ZENTRALE_RUECKSETZEN,
			DirektSammelCheck = Austasten + 1,
			DirektEinzelCheck,
			DirektModulausloesung,
			DirektModulrueckstellung,
			DirektModulCheck,
			DirektSammelBefehl,
			DirektRuhe,
			DirektKlingeln,
      BEF_MAXVALUE = 65535,
		}
	
		private Command _command;
		private ZustandsBereich _bereich;

		public Bedienung()
		{
			// Every instance starts with its own empty range, which subclass constructors then
			// fill.
			Bereich = new ZustandsBereich();
		}

		public virtual Command Befehl
		{
			get { return _command; } 
			set { _command = value; }
		}

		public virtual ZustandsBereich Bereich
		{ 
			get { return _bereich; } 
			set { _bereich = value; }
		}

		/// <summary>
		/// MemberwiseClone copies every field, including subclass state such as the alternation
		/// flag, so a cloned SchalterBedienung continues where the source left off.
		/// </summary>
		public object Clone()
		{
			Bedienung bedienung = (Bedienung)MemberwiseClone();
			bedienung.Bereich = (ZustandsBereich)Bereich.Clone();
			return bedienung;
		}
	}
	
	public class SchalterBedienung : Bedienung
	{
		private bool _useOn;
		private Command _offCommand;
		private Command _onCommand;

		public SchalterBedienung(Command befehl1, Command befehl2, EreignisObject objekt)
		{
			_offCommand = befehl1;
			_onCommand = befehl2;
			Bereich.From = objekt;
			Bereich.To = objekt;
		}
		
		/// <summary>
		/// Each read flips _useOn, which starts false: the first read returns the off command, the
		/// second the on command, and so on. Assigning Befehl still goes to the base field, which
		/// this getter does not read.
		/// </summary>
		public override Command Befehl
		{
			get { return (_useOn = !_useOn) ? _offCommand : _onCommand; }
		}
	}

	public class EinAusBedienung : Bedienung
	{
		private Predicate<Ereignis> _objektIstAusPredicate;
		private Command _einBefehl;
		private Command _ausBefehl;
		private Ereignis _ereignis;

		public EinAusBedienung(Command einBefehl, Command ausBefehl, Ereignis ereignis, Predicate<Ereignis> objektIstAusPredicate)
		{
			_einBefehl = einBefehl;
			_ausBefehl = ausBefehl;
			_ereignis = ereignis;
			_objektIstAusPredicate = objektIstAusPredicate;
			Bereich.From = ereignis.Objekt;
			Bereich.To = ereignis.Objekt;
		}

		/// <summary>
		/// Evaluated on every read, so the result follows the event's current state; a predicate
		/// returning true selects the ein command.
		/// </summary>
		public override Command Befehl
		{
			get { return _objektIstAusPredicate(_ereignis) ? _einBefehl : _ausBefehl; }
		}
	}

	public class ToggleCommand
	{
		private bool _useBedienung1;
		private Bedienung _bedienung1;
		private Bedienung _bedienung2;

		public ToggleCommand(Bedienung bedienung1, Bedienung bedienung2)
		{
			_bedienung1 = bedienung1;
			_bedienung2 = bedienung2;
			_useBedienung1 = false;
		}

		public Bedienung Bedienung1 
		{
			get { return _bedienung1; }
			set { _bedienung1 = value; }
		}

		public Bedienung Bedienung2 
		{
			get { return _bedienung2; }
			set { _bedienung2 = value; }
		}

		/// <summary>
		/// The flag starts false, so the first read returns Bedienung1, the second Bedienung2, the
		/// third Bedienung1 again.
		/// </summary>
		public Bedienung NextCommand 
		{
			get { return (_useBedienung1 = !_useBedienung1) ? _bedienung1 : _bedienung2; }
		}

		public object Clone()
		{
			ToggleCommand toggleCommand = (ToggleCommand)MemberwiseClone();
			toggleCommand._bedienung1 = (Bedienung)_bedienung1.Clone();
			toggleCommand._bedienung2 = (Bedienung)_bedienung2.Clone();
			return toggleCommand;
		}
	}
}
