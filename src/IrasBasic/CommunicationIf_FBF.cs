/*
 * Mirrors the FBF panel state between the server box and a GUI panel consumer. Two LED stores
 * keyed by every FBFCellID_e value hold the displayed LEDs (read store) and the key states (write
 * store). A button dictionary built from the configuration decides how each cell is shown and
 * whether a key press counts. The server pushes state through FbfUpdate, for which the constructor
 * registers this instance. GUI key actions go through fbfKeyActionInternal, which updates the
 * write store, sends the press and may schedule a delayed reset, and every store change that
 * alters a value notifies the consumer under the GuiUpdaterSync lock.
 */
using System;
using System.Collections.Generic;
using IrasBasic.Api;

namespace IrasBasic
{
    sealed class CommunicationIf_FBF : IIrasApiFbfUpdateConsumer
    {
        /// <summary>
        /// Letzter an die GUI übermittelter FbfUpdate-Event-Inhalt.
        /// Wird benötigt, um zu vermeiden, dass die GUI in der vom Server erteilten Update-Frequenz ungefragt aktualisiert wird
        /// </summary>
        private FbfLedStateChangeEventArgs letzterFbfUPdate = null;

        /// <summary>
        /// Read store: LED state per cell, pre-filled with LedLeuchtetNicht for every enum value so
        /// the indexer lookups in the getters and setters find each key.
        /// </summary>
        private Dictionary<FBFCellID_e, LedState_e> fbfWPLesen = null;
        /// <summary>
        /// Write store: key state per cell, filled the same way and changed by both key actions and
        /// FbfUpdate.
        /// </summary>
        private Dictionary<FBFCellID_e, LedState_e> fbfWPSchreiben = null;
        private IPanelConsumer fbfGuiUpdater;
        private ServerBoxApi sbApi;
        private FBFConfig fbfConfig;
 
        /// <summary>
        /// Configured buttons by cell id; every getter falls back to a default (stored state, red
        /// colour, null text) for cells missing here.
        /// </summary>
        private Dictionary<FBFCellID_e,FBFButton> fbfButtonDictionary;

        /// <summary>
        /// Held around every call into the GUI consumer; it is public, so code outside the class
        /// can take the same lock.
        /// </summary>
        public object GuiUpdaterSync = new object();

        internal CommunicationIf_FBF(ServerBoxApi sbApi)
        {
            this.sbApi = sbApi;
            this.fbfWPLesenRueckstellen();
            this.fbfWPSchreibenRueckstellen();
            fbfButtonDictionary = new Dictionary<FBFCellID_e, FBFButton>();
            // Registration comes after the stores are built, so an update arriving right after it
            // finds every cell key present.
            sbApi.FbfUpdateConsumer = this;
        }
        #region -------------- FBF game specific methods ----------------------

        internal FBFConfig fbfKonfiguration
        {
            get
            {
                return fbfConfig;
            }
            set
            {
                fbfConfig = value;
                // The dictionary is rebuilt from scratch, so buttons from an earlier configuration
                // disappear. A duplicate id makes Add throw after fbfConfig has already been
                // replaced, and a null value throws at the foreach.
                fbfButtonDictionary = new Dictionary<FBFCellID_e, FBFButton>();
                foreach (FBFButton b in fbfConfig.buttons)
                {
                    fbfButtonDictionary.Add(b.id, b);
                }
                // All three GUI aspects are refreshed because LED visibility, key state, texts and
                // colours all depend on the button dictionary.
                fbfLedChanged();
                fbfButtonChanged();
                fbfTextsChanged();
            }
        }

        internal IPanelConsumer fbfGuiUpdaterRef
        {
            get
            {
                return fbfGuiUpdater;
            }
            set
            {
                try
                {
                    // Notifies only when a different consumer is set, and the new one gets LED and
                    // key refreshes but no text refresh; setting null just clears the reference,
                    // since the notifiers skip a null consumer.
                    if (this.fbfGuiUpdater != value)
                    {
                        this.fbfGuiUpdater = value;
                        fbfLedChanged();
                        fbfButtonChanged();
                    }
                }
                catch (Exception ex)
                {
                    Database.LogExeption(ex);
                }
            }
        }

        /// <summary>
        /// setzt Wert einer FBF-Led im Lesespeicher und entscheidet ob ConsoleModel-Konsumentenmethode aufgerufen wird
        /// </summary>
        internal void fbfWPLesenLedSet(FBFCellID_e id, LedState_e led)
        {
            // Writing only on change keeps repeated server values from triggering LedChanged.
            if (this.fbfWPLesen[id] != led)
            {
                fbfWPLesen[id] = led;
                fbfLedChanged();
            }
        }

        /// <summary>
        /// liefert FBF-Led-Wert des Lesespeichers
        /// </summary>
        internal LedState_e FbfWPLesenLedGet(FBFCellID_e fbfCell)
        {
            LedState_e ret = LedState_e.LedLeuchtetNicht;
            // The stored state is shown for unconfigured cells, and for configured ones only when
            // active and led are both nonzero; e.g. a button with active=1, led=0 always reads
            // LedLeuchtetNicht.
            if (!fbfButtonDictionary.ContainsKey(fbfCell) || ( fbfButtonDictionary[fbfCell].active != 0 && fbfButtonDictionary[fbfCell].led != 0 ))
            {
                ret = fbfWPLesen[fbfCell];
            }
            return ret;
        }

        private void fbfWPLesenRueckstellen()
        {
            fbfWPLesen = new Dictionary<FBFCellID_e, LedState_e>();
            foreach (FBFCellID_e id in Enum.GetValues(typeof(FBFCellID_e)))
            {
                fbfWPLesen[id] = LedState_e.LedLeuchtetNicht;
            }
        }

        private void fbfWPSchreibenRueckstellen()
        {
            // Also empties the button dictionary, so the buttons stay absent until
            // fbfKonfiguration is set again.
            fbfButtonDictionary = new Dictionary<FBFCellID_e, FBFButton>();
            fbfWPSchreiben = new Dictionary<FBFCellID_e, LedState_e>();
            foreach (FBFCellID_e id in Enum.GetValues(typeof(FBFCellID_e)))
            {
                fbfWPSchreiben[id] = LedState_e.LedLeuchtetNicht;
            }
        }

        internal void FbfKeyBurnUp_Action()
        {
            fbfKeyActionInternal(FBFCellID_e.Key_Cell_BrandfallsteuerungAb);
        }

        internal void fbfKeyBmz_Action()
        {
            fbfKeyActionInternal(FBFCellID_e.Key_Cell_BmzRueckstellen);
        }

    internal void fbfKeyUeAbActionHandler()
    {
      fbfKeyActionInternal(FBFCellID_e.Key_Cell_UeAb);
    }

        private void fbfKeyActionInternal(FBFCellID_e id)
    {
        // Read before the checks; the timeout lambda later reuses this captured variable for its
        // own re-read.
        LedState_e previousLedState = fbfWPSchreiben[id];
        // Configured buttons that are not Taster ignore presses entirely, while unconfigured cells
        // continue.
        if (fbfButtonDictionary.ContainsKey(id))
        {
            if (fbfButtonDictionary[id].Typ != ButtonTyp_e.Taster)
                return;
        }

        // With no configuration, or with FBFFunctionComServer at zero, nothing changes locally and
        // nothing is sent.
        if(fbfConfig == null || fbfConfig.FBFFunctionComServer == 0)
            return;

        // Toggles the local key state: LedLeuchtet becomes LedLeuchtetBlinkt, and any other state
        // (off or blinking) becomes LedLeuchtet.
        if (previousLedState == LedState_e.LedLeuchtet)
        {
            this.fbfWPSchreibenLedSet(id, LedState_e.LedLeuchtetBlinkt);
        }
        else
        {
            this.fbfWPSchreibenLedSet(id, LedState_e.LedLeuchtet);
        }

        sbApi.SendFbfKeyPress(id);

        // Every configured cell reaching this point is a Taster, so the first clause holds for all
        // of them. Among unconfigured cells only BrandfallsteuerungAb and BmzRueckstellen get the
        // delayed reset, so UeAb, UePruefen and AkkustischeSignaleAb keep their new state until an
        // FbfUpdate changes it.
        if ((fbfButtonDictionary.ContainsKey(id) && fbfButtonDictionary[id].Typ == ButtonTyp_e.Taster) ||
            (!fbfButtonDictionary.ContainsKey(id) && (id == FBFCellID_e.Key_Cell_BrandfallsteuerungAb || id == FBFCellID_e.Key_Cell_BmzRueckstellen)))
        {
            // send back state according to timeout
            timeout(IntConstants.Get(5725), new Action(() => 
            {
                // Re-read after the delay because an FbfUpdate may have changed the cell
                // meanwhile; only LedLeuchtet is reset to off. E.g. two presses within the delay
                // go off→lit→blinking, and both resets then leave it blinking.
                previousLedState = fbfWPSchreiben[id];
                if (previousLedState == LedState_e.LedLeuchtet)
                {
                    fbfWPSchreibenLedSet(id, LedState_e.LedLeuchtetNicht);
                }
            }));
        }

    }

        /// <summary>
        /// Reads the key store; inactive buttons and buttons without
        /// endWithReply always report off.
        /// </summary>
        public LedState_e FbfWPSchreibenLedGet(FBFCellID_e id)
        {
            // Configured cells report off when they are not Taster or are inactive; unconfigured
            // cells return the write store as is.
            if (fbfButtonDictionary.ContainsKey(id) 
                && (fbfButtonDictionary[id].Typ != ButtonTyp_e.Taster || fbfButtonDictionary[id].active == 0))
            {
                return LedState_e.LedLeuchtetNicht;
            }
            else
            {
                return this.fbfWPSchreiben[id];
            }
        }

        internal String FbfWPLesenTextGet(FBFCellID_e fbfCell)
        {
            // Three distinct results: the button name for an active configured cell, an empty
            // string for an inactive one, and null for an unconfigured cell.
            if (fbfButtonDictionary.ContainsKey(fbfCell))
            {
                if (fbfButtonDictionary[fbfCell].active != 0)
                {
                    return fbfButtonDictionary[fbfCell].name;
                }
            }
            if(fbfButtonDictionary.ContainsKey(fbfCell))
            { 
                if(fbfButtonDictionary[fbfCell].active == 0)
                {
                    return string.Empty;
                }
            }
            return null;
        }

        internal LedColor_e FbfWPLesenColorGet(FBFCellID_e fbfCell)
        {
            // Red is the default steady colour for cells without a configured button; the blink
            // getter below uses the same fallback.
            if (fbfButtonDictionary.ContainsKey(fbfCell))
            {
                return fbfButtonDictionary[fbfCell].LedColor;
            }
            return LedColor_e.LEDColorRed;
        }

        internal LedColor_e FbfWPLesenColorBlinkGet(FBFCellID_e fbfCell)
        {
            if (fbfButtonDictionary.ContainsKey(fbfCell))
            {
                return fbfButtonDictionary[fbfCell].ButtonLedColor;
            }
            return LedColor_e.LEDColorRed;
        }


        internal void fbfWPSchreibenLedSet(FBFCellID_e cell, LedState_e isl)
        {
            // Changes here notify KeyChanged only, while the read store's setter notifies
            // LedChanged.
            if (this.fbfWPSchreiben[cell] != isl)
            {
                this.fbfWPSchreiben[cell] = isl;
                fbfButtonChanged();
            }
        }

        /// <summary>
        /// Ausführende Methode der Rück-RPC-Methode, die von ServerBox immer dann aufgerufen wird, sobald ein FBF-Konsument informiert werden will
        /// Die ausführende methode:
        /// 1. überträgt die Key- und LED-Werte aus den RPC-Argumenten in die Speicher
        /// 2. updatet die grafische Anzeige
        /// IrasServerBox -> CommunicationModel
        /// </summary>
        /// <param name="e"></param>
        public void FbfUpdate(FbfLedStateChangeEventArgs e)
        {
            // Later updates are applied only when FbfUpdateErforderlich finds a flag that differs
            // from the stored update.
            if (this.letzterFbfUPdate == null || FbfUpdateErforderlich(e) == true)
            {
                // speichern
                this.letzterFbfUPdate = new FbfLedStateChangeEventArgs(e);

                // Key flags go to the write store, and each setter notifies only if its own cell
                // changes, so one update can cause several KeyChanged calls or none.
                this.fbfWPSchreibenLedSet(FBFCellID_e.Key_Cell_BmzRueckstellen, e.IsKeyBmzRueckstellen ? LedState_e.LedLeuchtet : LedState_e.LedLeuchtetNicht);
                this.fbfWPSchreibenLedSet(FBFCellID_e.Key_Cell_BrandfallsteuerungAb, e.IsKeyBrandfallsteuerungAb ? LedState_e.LedLeuchtet : LedState_e.LedLeuchtetNicht);
                this.fbfWPSchreibenLedSet(FBFCellID_e.Key_Cell_UeAb, e.IsKeyUeAb ? LedState_e.LedLeuchtet : LedState_e.LedLeuchtetNicht);
                this.fbfWPSchreibenLedSet(FBFCellID_e.Key_Cell_UePruefen, e.IsKeyUePruefen ? LedState_e.LedLeuchtet : LedState_e.LedLeuchtetNicht);
                this.fbfWPSchreibenLedSet(FBFCellID_e.Key_Cell_AkkustischeSignaleAb, e.IsKeyAkkustischeSignaleAb ? LedState_e.LedLeuchtet : LedState_e.LedLeuchtetNicht);
              this.fbfWPLesenLedSet(FBFCellID_e._KeyCellAkkustischeSignaleAbOhneProgrammierung, e.IsLedAkkustischeSignaleAb ? LedState_e.LedLeuchtet : LedState_e.LedLeuchtetNicht);
			  // The Betrieb LED follows sbApi.IsConnected rather than the event, while the change
			  // check compares IsLedBetrieb. A connection change alone therefore shows only once
			  // some compared flag also differs.
			  this.fbfWPLesenLedSet(FBFCellID_e._KeyCellLedBetrieb, sbApi.IsConnected ? LedState_e.LedLeuchtet : LedState_e.LedLeuchtetNicht);
                this.fbfWPLesenLedSet(FBFCellID_e._KeyCellLedBrandfallsteuerung, e.IsLedBrandfallsteuerungAb ? LedState_e.LedLeuchtet : LedState_e.LedLeuchtetNicht);
                this.fbfWPLesenLedSet(FBFCellID_e._KeyCellLedLoeschanlageAusgeloest, e.IsLedLoeschanlageAusgelöst ? LedState_e.LedLeuchtet : LedState_e.LedLeuchtetNicht);
                this.fbfWPLesenLedSet(FBFCellID_e._KeyCellLedRueckstellen, e.IsLedRuecksetzen ? LedState_e.LedLeuchtet : LedState_e.LedLeuchtetNicht);
                this.fbfWPLesenLedSet(FBFCellID_e._KeyCellLedUeAb, e.IsLedUeAb ? LedState_e.LedLeuchtet : LedState_e.LedLeuchtetNicht);
                // The UePruefen LED is forced off on every applied update.
                this.fbfWPLesenLedSet(FBFCellID_e._KeyCellLedUePruefen, LedState_e.LedLeuchtetNicht);
                this.fbfWPLesenLedSet(FBFCellID_e._KeyCellLedUeAusgeloest, e.IsLedUeAusgeloest ? LedState_e.LedLeuchtet : LedState_e.LedLeuchtetNicht);
            }
        }

        /// <summary>
        /// Returns true at the first of the twelve flags that differs from the stored update.
        /// </summary>
        private bool FbfUpdateErforderlich(FbfLedStateChangeEventArgs e)
        {
            if (e.IsKeyAkkustischeSignaleAb != this.letzterFbfUPdate.IsKeyAkkustischeSignaleAb) return true;
            if (e.IsKeyBmzRueckstellen != this.letzterFbfUPdate.IsKeyBmzRueckstellen) return true;
            if (e.IsKeyBrandfallsteuerungAb != this.letzterFbfUPdate.IsKeyBrandfallsteuerungAb) return true;
            if (e.IsKeyUeAb != this.letzterFbfUPdate.IsKeyUeAb) return true;
            if (e.IsKeyUePruefen != this.letzterFbfUPdate.IsKeyUePruefen) return true;
            if (e.IsLedAkkustischeSignaleAb != this.letzterFbfUPdate.IsLedAkkustischeSignaleAb) return true;
            if (e.IsLedBetrieb != this.letzterFbfUPdate.IsLedBetrieb) return true;
            if (e.IsLedBrandfallsteuerungAb != this.letzterFbfUPdate.IsLedBrandfallsteuerungAb) return true;
            if (e.IsLedLoeschanlageAusgelöst != this.letzterFbfUPdate.IsLedLoeschanlageAusgelöst) return true;
            if (e.IsLedRuecksetzen != this.letzterFbfUPdate.IsLedRuecksetzen) return true;
            if (e.IsLedUeAb != this.letzterFbfUPdate.IsLedUeAb) return true;
            if (e.IsLedUeAusgeloest != this.letzterFbfUPdate.IsLedUeAusgeloest) return true;

            return false;
        }
        internal void FbfKeyUePruefen_Action()
        {
            fbfKeyActionInternal(FBFCellID_e.Key_Cell_UePruefen);
        }

        internal void fbfKeyAkkSignaleAb_Action()
        {
            this.fbfKeyActionInternal(FBFCellID_e.Key_Cell_AkkustischeSignaleAb);
        }
        #endregion--------------------------------- FBF game spzecific methods ------------------------------
        #region ------------------------ FBF ConsoleModel.IGuiUpdater-Delegations -------------------------------
        private void fbfTextsChanged()
        {
            // Each notifier holds GuiUpdaterSync for the whole consumer call and logs, rather than
            // propagates, any exception it throws.
            try
            {
                lock (GuiUpdaterSync)
                {
                    if (this.fbfGuiUpdaterRef != null)
                    {
                        fbfGuiUpdaterRef.TextsChanged(); 
                    }
                }
            }
            catch (Exception ex)
            {
                Database.LogExeption(ex);
            }
        }

        private void fbfButtonChanged()
        {
            try
            {
                lock (GuiUpdaterSync)
                {
                    if (this.fbfGuiUpdaterRef != null)
                    {
                        fbfGuiUpdaterRef.KeyChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                Database.LogExeption(ex);
            }
        }

        private void fbfLedChanged()
        {
            try
            {
                lock (GuiUpdaterSync)
                {
                    if (this.fbfGuiUpdaterRef != null)
                    {
                        fbfGuiUpdaterRef.LedChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                Database.LogExeption(ex);
            }
        }



        /// <summary>
        /// Starts a new task that waits via Database.SleepBetweenTries(milliseconds) and then runs
        /// the action; this method returns at once, and the action runs off the calling thread.
        /// </summary>
        internal void timeout(int milliseconds,Action action)
        {
            Action act = () =>
            {
                Database.SleepBetweenTries(milliseconds);
                action();
            };
            new System.Threading.Tasks.Task(act).Start();
        }

        /// <summary>
        /// Navigation about GUI without closing of the connection 
        /// (ONLY on android and other systems without window manager)
        /// </summary>
        internal void fbfForceClose()
        {
            try
            {
                lock (GuiUpdaterSync)
                {
                    if (this.fbfGuiUpdaterRef != null)
                    {
                        fbfGuiUpdaterRef.ForceClose();
                    }
                }
            }
            catch (Exception ex)
            {
                Database.LogExeption(ex);
            }
        }
        #endregion -------------------------- FBF ConsoleModel.IFrameworkUpdater-delegations ---------------------- 
    }
}
