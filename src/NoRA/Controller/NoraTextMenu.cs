/*
 * Builds the German-labelled text menu tree of a display and turns the chosen entries into
 * commands sent through the DisplayController. The constructor builds the tree at once from the
 * model flags. Each leaf holds a handler that does one of three things: opens an input dialog on
 * the DisplayMachine, lists the model's objects first by group and then by member as new submenus,
 * or sends a command directly. Values typed into a dialog, or taken from a chosen entry's Tag,
 * become an EreignisObject passed to SendBedienung. After a send, some handlers move back one
 * level with ButtonLeft.
 */
using ZenteRen;
using IrasBasic;
using IrasBasic.Api;
using NoRA.Util;
using Logger = NoRA.Util.Logger;
using NoRA.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NoRA.Controller
{
	public class NoraTextMenu
	{

		/// <summary>
		/// Root of the tree; LoadMenu builds it, but the public setter can replace it from outside.
		/// </summary>
		private Model.TextMenuItem mainMenu;
		private DisplayController controller;
		/// <summary>
		/// Provides the input dialogs (EnterInput) and navigation (ButtonSelect after a submenu is
		/// built, ButtonLeft to go back) that the handlers use.
		/// </summary>
		private DisplayMachine parent;
		private Model.IPelneLiaModel _model;

		/// <summary>
		/// The model is assigned before LoadMenu runs because LoadMenu reads its flags to decide
		/// which entries exist.
		/// </summary>
		public NoraTextMenu (DisplayController controller, DisplayMachine displayMachine, Model.IPelneLiaModel model)
		{
			parent = displayMachine;
			this.controller = controller;
			_model = model;
			LoadMenu ();
		}

		public Model.TextMenuItem MainMenu
		{
			get
			{
				return mainMenu;
			}

			set
			{
				mainMenu = value;
			}
		}

		private void LoadMenu ()
		{
			mainMenu = new Model.TextMenuItem ("Hauptmenü");

			// Without BedienungMoeglich the root gets only an Einstellungen entry, and no handlers
			// are attached to it here.
			if (_model.BedienungMoeglich)
			{
				Model.TextMenuItem.BuildMenu (mainMenu, new String[] {
					 "Direkte Bedienung",
					 "Erweitertes Menü",
					 "Einstellungen"
					 });

				// Submenus are looked up by their exact title, so these strings must match the
				// ones given to BuildMenu above. SammelTest only adds the third entry,
				// Sammelbefehle.
				if (_model.SammelTest)
				{
					Model.TextMenuItem.BuildMenu (mainMenu.SubItem ("Direkte Bedienung"), new TextMenuItem[] {
						new TextMenuItem ("Sammelcheck", DirektSammelCheckAuswahl),
						new TextMenuItem ("Einzelmelder", DirektEinzelCheck),
						new TextMenuItem ("Sammelbefehle", DirektSammelCheck)
					});
				}
				else
				{
					Model.TextMenuItem.BuildMenu (mainMenu.SubItem ("Direkte Bedienung"), new TextMenuItem[] {
						new TextMenuItem ("Sammelcheck", DirektSammelCheckAuswahl),
						new TextMenuItem ("Einzelmelder", DirektEinzelCheck)
					});
				}

				// These four entries start from a group list built from the model rather than from
				// a plain dialog.
				Model.TextMenuItem.BuildMenu (mainMenu.SubItem ("Erweitertes Menü"), new TextMenuItem[] {
					new TextMenuItem ("Modulauslösung", DirektModulausloesungAuswahl),
					new TextMenuItem ("Modulrückstellung", DirektModulrueckstellungAuswahl),
					new TextMenuItem ("Klingeln", DirektKlingelnAuswahl),
					new TextMenuItem ("Ruhe", DirektRuheAuswahl)
				});

				Model.TextMenuItem.BuildMenu (mainMenu.SubItem ("Einstellungen"), new TextMenuItem[] {
					new TextMenuItem ("Modulcheck", DirektModulCheck),
					new TextMenuItem ("Sammelbefehl", DirektSammelBefehl),
					new TextMenuItem ("Betrieb aus", DirektBetrAus),
					new TextMenuItem ("Betrieb an", DirektBetrAn)
				});

			}
			else
			{
				Model.TextMenuItem.BuildMenu (mainMenu, new String[] { "Einstellungen" });
			}

		}

		/// <summary>
		/// The shorter overloads pass empty prefilled entries and, in this one, no back action.
		/// </summary>
		private void Enter (String title, String label1, String label2, Bedienung.Command cmd, DeviceType deviceType)
		{
			Enter (title, label1, label2, cmd, deviceType, "", "", null);
		}

		private void Enter (String title, String label1, String label2, Bedienung.Command cmd, DeviceType deviceType, System.Action backAction)
		{
			Enter (title, label1, label2, cmd, deviceType, "", "", backAction);
		}

		private void Enter (String title, String label1, String label2, Bedienung.Command cmd, DeviceType deviceType, String entry1, String entry2, System.Action backAction)
		{
			// The two values entered in the dialog arrive as l and a and become the second and
			// third fields of the EreignisObject, next to the fixed 100 and the given device type.
			parent.EnterInput (title, label1, label2, entry1, entry2, async (l, a) =>
			 {
				 Logger.Log (LogLevel.Debug, string.Format ("{0}{1} {2}{3}{4}", title, label1, l, label2, a));
				 await controller.SendBedienung (cmd, new EreignisObject (100, l, a, deviceType));
			 }, backAction);
		}

		private void DirektSammelCheck (TextMenuItem menuItem)
		{
			// This is the only Enter call that passes a back action, so leaving this dialog moves
			// up one level.
			Enter ("Sammelcheck", "", "", Bedienung.Command.DirektSammelCheck, DeviceType.Unported, () => parent.ButtonLeft ());
		}

		private void DirektModuleSammelCheck (TextMenuItem menuItem)
		{
			// Reached from the Bestätigen entry of the Sammelcheck list, or directly when the
			// model has no objects.
			Enter ("Modul Sammelcheck", "Bestätigen am Hauptdisplay", "", Bedienung.Command.DirektSammelCheck, DeviceType.Unported);
		}

		private void DirektEinzelCheck (TextMenuItem menuItem)
		{
			Enter ("Einzelmelder", "Melder:", "Bestätigen am Hauptdisplay", Bedienung.Command.DirektEinzelCheck, DeviceType.Detector);
		}

		private void DirektModulausloesung (TextMenuItem menuItem)
		{
			Enter ("Modulauslösung", "Bestätigen am Hauptdisplay", "", Bedienung.Command.DirektModulausloesung, DeviceType.Unported);
		}

		private void DirektModulrueckstellung (TextMenuItem menuItem)
		{
			Enter ("Modulrückstellung", "Bestätigen am Hauptdisplay", "", Bedienung.Command.DirektModulrueckstellung, DeviceType.Unported);
		}

		private void DirektModulCheck (TextMenuItem menuItem)
		{
			Enter ("Modulcheck", "Melder:", "Bestätigen am Hauptdisplay", Bedienung.Command.DirektModulCheck, DeviceType.Modul);
		}

		private void DirektSammelBefehl (TextMenuItem menuItem)
		{
			Enter ("Sammelbefehl", "Melder:", "Bestätigen am Hauptdisplay", Bedienung.Command.DirektSammelBefehl, DeviceType.Unported);
		}

		private void DirektRuhe (TextMenuItem menuItem)
		{
			VorgruppierteBedienung (menuItem, "Ruhe", "Bestätigen am Hauptdisplay", "Bestätigen", Bedienung.Command.DirektRuhe);
		}

		private void DirektKlingeln (TextMenuItem menuItem)
		{
			VorgruppierteBedienung (menuItem, "Klingeln", "Bestätigen am Hauptdisplay", "Bestätigen", Bedienung.Command.DirektKlingeln);
		}

		/// <summary>
		/// Prefills the group field when the clicked item carries a ModelTag, as the Bestätigen
		/// entry built by selectMelder does; the top-level Bestätigen entry has no Tag and leaves
		/// the field empty.
		/// </summary>
		private void VorgruppierteBedienung (TextMenuItem menuItem, String title, String cmdTitle, String subMenuItemOnClickText, Bedienung.Command cmdId)
		{
			String gruppe = "";
			var tag = menuItem.Tag as ModelTag;
			if (tag != null)
			{
				gruppe = tag.Gruppe.ToString ();
			}

			parent.EnterInput (title, cmdTitle, subMenuItemOnClickText, gruppe, "", (l, a) =>
			 {
				 Logger.Log (LogLevel.Debug, string.Format ("{0}{1},{2}", title, l, a));
				 // The entered group and member select one object with Zentrale 0; if none
				 // matches, Find returns null and sendBedienung does nothing. With goBack false,
				 // no navigation follows the send.
				 var adr = _model.AlleObjekte.Find (x => x.Zentrale == 0 && x.Gruppe == l && x.Melder == a);
				 sendBedienung (adr, cmdId, false);
			 }
			);
		}

		/// <summary>
		/// menuList may already hold leading entries, such as a Bestätigen item, which then come
		/// before the groups. When the model has no objects, redoAction, if given, runs with a
		/// blank item so the user falls back to typed input.
		/// </summary>
		private void selectGruppe (TextMenuItem menuItem, List<TextMenuItem> menuList, System.Action<TextMenuItem> onClickAction, System.Action<TextMenuItem> redoAction = null)
		{
			// Example: objects in group 3 with Melder 0 named Halle and Melder 1 named Tür give
			// the entry "3 = Halle", whose tag keeps only the Tür object.
			var groupedItems = _model.AlleObjekte.GroupBy (x => x.Gruppe).Select (x => new Gruppierung<long, List<Model.NoraObjekt>> (x.Key, x.ToList ()));
			if (groupedItems.Any ())
			{
				foreach (var grouped in groupedItems)
				{
					var gruppenMelder = grouped.MelderListe.Find (x => x.Melder == 0);
					var melderText = gruppenMelder != null ? gruppenMelder.MelderText : null;
					String text = String.Format ("{0} = {1}", grouped.Nummer, melderText);
					// The Melder 0 object names the group and is removed from the list so it is
					// not offered again as a member; a group without one shows nothing after the
					// equals sign.
					grouped.MelderListe.Remove (gruppenMelder);
					TextMenuItem item = new TextMenuItem ()
					{
						Name = text,
						Command = onClickAction,
						ShowNumber = true,
						Tag = new ModelTag () { Gruppe = grouped.Nummer, MelderListe = grouped.MelderListe }
					};
					menuList.Add (item);
				}

				// The entries are attached under the clicked item, and ButtonSelect is called
				// right after building them.
				Model.TextMenuItem.BuildMenu (menuItem, menuList.ToArray ());
				parent.ButtonSelect ();
			}
			else
			{
				if (redoAction != null)
				{
					redoAction (new TextMenuItem ());
				}
			}

		}

		/// <summary>
		/// Second level for Ruhe and Klingeln. It shows a Bestätigen entry carrying the group tag,
		/// which leads to a dialog prefilled with the group, followed by one entry per remaining
		/// member. An item without a ModelTag builds nothing.
		/// </summary>
		private void selectMelder (TextMenuItem menuItem, Action<TextMenuItem> confirmAction, Action<TextMenuItem> onClickAction)
		{
			var tag = menuItem.Tag as ModelTag;
			if (tag != null)
			{
				var submenu = new List<TextMenuItem> ();
				submenu.Add (new TextMenuItem () { Name = "Bestätigen", Command = confirmAction, ShowNumber = true, Tag = tag });
				tag.MelderListe.ForEach (melder =>
				{
					buildSubMenuItem (onClickAction, melder, submenu);
				});

				Model.TextMenuItem.BuildMenu (menuItem, submenu.ToArray ());
				parent.ButtonSelect ();
			}
		}

		private void buildSubMenuItem (Action<TextMenuItem> onClickAction, Model.NoraObjekt melder, List<TextMenuItem> submenu)
		{
			// Detector objects are labelled by Melder number and Modul objects by DeviceAdresse;
			// any other type gets the Modul prefix with its Melder number. Example: a Modul at
			// address 12 named Lüfter reads "Modul: Adresse: 12 - Lüfter".
			var devicetype = melder.Typ == DeviceType.Detector ? "Melder: " : "Modul: ";
			var adressText = melder.Typ == DeviceType.Modul ? "Adresse: " + melder.DeviceAdresse.ToString () : melder.Melder.ToString ();
			var text = String.Format ("{0}{1} - {2}", devicetype, adressText, melder.MelderText);
			submenu.Add (new TextMenuItem () { Name = text, Command = onClickAction, ShowNumber = true, Tag = melder });

		}

		private void DirektModulrueckstellungAuswahl (TextMenuItem menuItem)
		{
			// With an empty model the group list is skipped and the plain dialog of
			// DirektModulrueckstellung opens instead.
			selectGruppe (menuItem, new List<TextMenuItem> (), GruppeRueckstellung_OnClick, DirektModulrueckstellung);
		}

		private void DirektModulausloesungAuswahl (TextMenuItem menuItem)
		{
			selectGruppe (menuItem, new List<TextMenuItem> (), GruppeAusloesung_OnClick, DirektModulausloesung);
		}

		/// <summary>
		/// Bestätigen opens the DirektModuleSammelCheck dialog, while choosing a group sends the
		/// command for that group at once.
		/// </summary>
		private void DirektSammelCheckAuswahl (TextMenuItem menuItem)
		{
			var firstItems = new List<TextMenuItem> ();
			firstItems.Add (new TextMenuItem () { Name = "Bestätigen", Command = DirektModuleSammelCheck, ShowNumber = true });
			selectGruppe (menuItem, firstItems, GruppeSammelCheck_OnClick, DirektModuleSammelCheck);
		}

		/// <summary>
		/// Ruhe and Klingeln go one level deeper: choosing a group opens its member list instead of
		/// sending.
		/// </summary>
		private void DirektRuheAuswahl (TextMenuItem menuItem)
		{
			var firstItems = new List<TextMenuItem> ();
			firstItems.Add (new TextMenuItem () { Name = "Bestätigen", Command = DirektRuhe, ShowNumber = true });
			selectGruppe (menuItem, firstItems, selectMelderRuhe, DirektRuhe);
		}

		private void DirektKlingelnAuswahl (TextMenuItem menuItem)
		{
			var firstItems = new List<TextMenuItem> ();
			firstItems.Add (new TextMenuItem () { Name = "Bestätigen", Command = DirektKlingeln, ShowNumber = true });
			selectGruppe (menuItem, firstItems, selectMelderKlingeln, DirektKlingeln);
		}

		private void selectMelderRuhe (TextMenuItem menuItem)
		{
			selectMelder (menuItem, DirektRuhe, MelderRuhe_OnClick);
		}

		private void selectMelderKlingeln (TextMenuItem menuItem)
		{
			selectMelder (menuItem, DirektKlingeln, MelderKlingeln_OnClick);
		}

		/// <summary>
		/// Group handlers read the ModelTag set by selectGruppe; an item without one sends nothing.
		/// </summary>
		private void GruppeRueckstellung_OnClick (TextMenuItem menuItem)
		{
			sendGruppenBedienung (menuItem.Tag as ModelTag, Bedienung.Command.DirektModulrueckstellung);
		}

		private void GruppeAusloesung_OnClick (TextMenuItem menuItem)
		{
			sendGruppenBedienung (menuItem.Tag as ModelTag, Bedienung.Command.DirektModulausloesung);
		}

		private void GruppeSammelCheck_OnClick (TextMenuItem menuItem)
		{
			sendGruppenBedienung (menuItem.Tag as ModelTag, Bedienung.Command.DirektSammelCheck);
		}

		/**
		* Sendet die Bedienung für eine ganze Gruppe an die Zentrale und kehrt danach zum übergeordneten Menüeintrag zurück
		* <param name="tag">Die Gruppe</param>
		* <param name="cmdId">Der Command</param>
		*/
		private async void sendGruppenBedienung (ModelTag tag, Bedienung.Command cmdId)
		{
			// ButtonLeft runs only after the awaited send finishes, and the member field is passed
			// as 0.
			if (tag != null)
			{
				Logger.Log (LogLevel.Debug, string.Format ("{0} {1}", tag.Gruppe, cmdId));
				await controller.SendBedienung (cmdId, new EreignisObject (200, tag.Gruppe, 0, DeviceType.Unported));
				parent.ButtonLeft ();
			}
		}

		/**
		* Sendet die Bedienung an die Zentrale
		* <param name="objekt">Ein Objekt, das Deviceadresse und Loop enthält</param>
		* <param name="cmdId">Der Command</param>
		* <param name="goBack">Legt fest, ob nach Senden des Kommandos der übergeordnete Menüeintrag aktiviert wird (true) oder keine Navigation stattfindet (false)</param>
		*/
		private async void sendBedienung (Model.NoraObjekt objekt, Bedienung.Command cmdId, Boolean goBack)
		{
			// A missing object, such as the result of a failed lookup or an item whose Tag has
			// another type, ends the call without sending.
			if (objekt == null)
			{
				return;
			}
			Logger.Log (LogLevel.Debug, string.Format ("{0} {1} {2}", cmdId, objekt.Loop, objekt.DeviceAdresse));
			// Unlike the dialog path, this sends the object's Loop and DeviceAdresse rather than
			// the entered group and member.
			await controller.SendBedienung (cmdId, new EreignisObject (200, objekt.Loop, objekt.DeviceAdresse, objekt.Typ));
			if (goBack)
			{
				parent.ButtonLeft ();
			}
		}

		private void MelderKlingeln_OnClick (TextMenuItem menuItem)
		{
			// Tag holds the NoraObjekt stored by buildSubMenuItem.
			var adr = menuItem.Tag as Model.NoraObjekt;
			sendBedienung (adr, Bedienung.Command.DirektKlingeln, true);
		}

		private void MelderRuhe_OnClick (TextMenuItem menuItem)
		{
			var adr = menuItem.Tag as Model.NoraObjekt;
			sendBedienung (adr, Bedienung.Command.DirektRuhe, true);
		}

		private void DirektBetrAus (TextMenuItem menuItem)
		{
			// Sends a fixed command string straight through the controller, with no dialog and no
			// navigation.
			Logger.Log (LogLevel.Debug, "Direkter Schaltbefehl");
			controller.DirektSchaltBefehl ("ay11");
		}

		private void DirektBetrAn (TextMenuItem menuItem)
		{
			Logger.Log (LogLevel.Debug, "Direkter Schaltbefehl");
			controller.DirektSchaltBefehl ("ay11");
		}

		/// <summary>
		/// Carries a group number and that group's members, minus its Melder 0 object, from a group
		/// entry to the next menu level.
		/// </summary>
		private sealed class ModelTag
		{
			private long gruppe;
			private List<Model.NoraObjekt> melderListe;

			public long Gruppe
			{
				get
				{
					return gruppe;
				}
				set
				{
					gruppe = value;
				}
			}

			public List<Model.NoraObjekt> MelderListe
			{
				get
				{
					return melderListe;
				}
				set
				{
					melderListe = value;
				}
			}
		}
	}
}
