/*
 * Keeps a snapshot of a fire alarm panel's current events and display levels, plus collective
 * fire, fault and disablement flags, all taken from a ServerBoxApi. The constructor registers the
 * model as a consumer and loads the display levels. Each NewEventsReceived call then rebuilds the
 * whole event list from GetCurrentEvents, converts every entry with EventInfoEreignisConverter,
 * recomputes the collective flags and finally raises NewData. Configuration and revision-date
 * callbacks from the API are forwarded as BoxConfigurationChanged and TestStatusChanged. The event
 * list and the level list are each guarded by locking the list object itself, while all three
 * events use lock-free delegate updates.
 */
using System;
using System.Collections.Generic;
using IrasBasic;
using System.Threading;
using IrasBasic.Api;
using Logger = NoRA.Util.Logger;

namespace NoRA.Model
{
    /// <summary>
    /// Model of a fire alarm control panel. It updates its data
    /// whenever the server reports new events.
    /// </summary>
    public class PelneLiaModel : IPelneLiaModel, IIrasApiAllEventsConsumer, IIrasApiNewEventsReceivedConsumer
    {
        #region Felder

        /// <summary>Verweist auf die ServerBoxApi,
        /// welche den Datenzugriff übernimmt.</summary>
        ServerBoxApi m_ServerBoxApi;

        /// <summary>Liste aller aktuellen Ereignisse ohne Sortierung</summary>
        private List<NoraEreignis> m_AbstractNotifierEventList = new List<NoraEreignis>();

        /// <summary>Liste aller aktuellen Bildschirmmenü-Einträge</summary>
        private List<NoraAnzeigeEbene> m_AnzeigeEbenen;

        /// <summary>Flag: System abgeschaltet</summary>
        private bool m_blSammelAbschaltung;

        /// <summary>Flag: Systemfeuermeldung</summary>
        private bool m_blSammelfeuer;

        /// <summary>Flag: Systemstörmeldung</summary>
        private bool m_blSammelstoerung;

        /// <summary>Flag: System befindet sich im Testmodus</summary>
        private bool m_blSammelTest;

        /// <summary>
        /// Backing delegate for NewData; it is only ever swapped through compare-and-swap in the
        /// event accessors.
        /// </summary>
        private EventHandler m_ptrOnModelNewData = null;

        /// <summary>
        /// Backing delegate for TestStatusChanged, swapped the same way.
        /// </summary>
        private EventHandler m_ptrOnTestStatusChanged = null;

        /// <summary>
        /// Backing delegate for BoxConfigurationChanged, swapped the same way.
        /// </summary>
        private EventHandler m_ptrOnBoxConfigurationChanged = null;

        #endregion


        /// <summary>
        /// m_AnzeigeEbenen must exist before UpdateMMi runs, because UpdateMMi and
        /// NewEventsReceived lock on it, and locking on null throws.
        /// </summary>
        public PelneLiaModel(ServerBoxApi serverBoxApi)
        {
            m_ServerBoxApi = serverBoxApi;
            m_AnzeigeEbenen = new List<NoraAnzeigeEbene>();
            m_ServerBoxApi.AddCompleteEventConsumer(this);
            // Loads the levels once, so AnzeigeEbenen is filled before the first event update; the
            // event list stays empty until NewEventsReceived runs.
            UpdateMMi();
        }

        /// <summary>Aktualisiert das Bedienfeld</summary>
        void UpdateMMi()
        {
            // The list is cleared and refilled in place rather than replaced, so the lock object
            // stays the same instance and AnzeigeEbenen never copies a half-built list.
            lock (m_AnzeigeEbenen)
            {
                var levels = m_ServerBoxApi.GetLevelInfos();
                m_AnzeigeEbenen.Clear();
                // Each level returned by GetLevelInfos becomes one NoraAnzeigeEbene carrying its
                // id and name, in the order the API returns them.
                foreach (ServerBoxCountedLevelEvent level in levels)
                {
                    m_AnzeigeEbenen.Add(new NoraAnzeigeEbene()
                    {
                        Id = level.ebene,
                        Name = level.levelName
                    });
                }
            }
        }

        #region Properties

        /// <summary>Sammelsignal Feuer </summary>
        public bool Sammelfeuer
        {
            get { return m_blSammelfeuer; }
        }

        /// <summary>Sammelsingnal Stoerung </summary>
        public bool Sammelstoerung
        {
            get { return m_blSammelstoerung; }
        }

        /// <summary>Sammelsignal Abschaltung </summary>
        public bool SammelAbschaltung
        {
            get { return m_blSammelAbschaltung; }
        }

        /// <summary>Sammelsignal Test </summary>
        public bool SammelTest
        {
            get
            {
                return m_blSammelTest;
            }
            set
            {
                // Only a real change raises TestStatusChanged, so repeated RevisionDateChanged
                // calls that report the same test state notify no one.
                if (m_blSammelTest != value)
                {
                    m_blSammelTest = value;
                    OnTestStatusChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Sammelsignal IRAS connected </summary>
        public bool IrasConnected
        {
            // Read live from the API on every access instead of being cached in the model.
            get { return m_ServerBoxApi.IsConnected; }
        }

        /// <summary>Bedienung möglich. Lizenzdaten-abhängiges Flag </summary>
        public bool BedienungMoeglich
        {
            // Evaluated on every access from the API's licence data; operation counts as possible
            // only when that entry equals the literal exactly.
            get { return m_ServerBoxApi._Lizenzeinfo["NoraLizenzen"]["ModusAware2"] == "Diamant"; }
        }

        /// <summary>Liefert die Liste der aktuellen Meldungen.
        /// </summary>
        public List<NoraEreignis> Ereignisse
        {
            get
            {
                // Returns the live list itself, not a copy; the lock covers only fetching the
                // reference. NewEventsReceived clears and refills this same list, so use
                // CloneEreignisse for a stable snapshot.
                lock (m_AbstractNotifierEventList)
                {
                    return m_AbstractNotifierEventList;
                }
            }
        }

        /// <summary>
        /// Returns a copy of the list of interpreted events.
        /// </summary>
        /// <returns></returns>
        public List<NoraEreignis> CloneEreignisse()
        {
            lock (m_AbstractNotifierEventList)
            {
                // The copy is taken inside the lock, so it never reflects a list that is half
                // rebuilt. Only the list is new; the NoraEreignis items are shared with the live
                // list.
                return new List<NoraEreignis>(m_AbstractNotifierEventList);
            }
        }

        /// <summary>Liefert eine Kopie der Anzeigeebenen des Bedienfelds
        /// </summary>
        public List<NoraAnzeigeEbene> AnzeigeEbenen
        {
            get
            {
                lock(m_AnzeigeEbenen)
                {
                    // Shallow copy made under the same lock UpdateMMi holds, so callers can
                    // iterate it while levels are being reloaded.
                    return new List<NoraAnzeigeEbene>(m_AnzeigeEbenen);
                }
            }
        }

        /// <summary>Liefert die aktuellen Objekte in NoRA-Notation für das AllMelder-Menü.</summary>
        public List<NoraObjekt> AlleObjekte
        {
            get
            {
                var alleObjekte = new List<NoraObjekt>();

                // Built fresh on every access from OverViewCache, without taking either of the
                // model's locks.
                foreach (EventInfo info in m_ServerBoxApi.OverViewCache.Values)
                {
                    // Types ordered below DeviceType.Device are reported as unknown. The group
                    // text is left empty, and the summary text becomes the detector text.
                    alleObjekte.Add(
                        new NoraObjekt(
                            (info.Typ < DeviceType.Device) ? DeviceType.unknown : info.Typ,
                            info.BMZ,
                            info.Gruppe,
                            info.Melder,
                            info.Loop,
                            info.DeviceAddress,
                            "",
                            info.SummaryText
                        ));
                }

                return alleObjekte;
            }
        }

        /// <summary>
        /// Occurs when the model has received new data.
        /// </summary>
        public event EventHandler NewData
        {
            // Retries the compare-and-swap until no other thread has replaced the delegate between
            // the read and the write, so concurrent subscriptions are not lost. Combine builds a
            // new delegate and leaves the old one unchanged.
            add
            {
                EventHandler ptrOriginal = m_ptrOnModelNewData;
                EventHandler ptrNew;

                do{
                    ptrNew = ptrOriginal;
                    EventHandler ptrUpdated = (EventHandler)System.Delegate.Combine(ptrNew, value);
                    ptrOriginal =
                        Interlocked.CompareExchange(ref m_ptrOnModelNewData, ptrUpdated, ptrNew);
                }
                while (ptrOriginal != ptrNew);
               
            }
            // Same retry loop using Delegate.Remove; removing a handler that was never added
            // leaves the delegate unchanged.
            remove
            {
                EventHandler ptrOriginal = m_ptrOnModelNewData;
                EventHandler ptrNew;

                do{
                    ptrNew = ptrOriginal;
                    EventHandler ptrUpdated = (EventHandler)System.Delegate.Remove(ptrNew, value);
                    ptrOriginal =
                        Interlocked.CompareExchange(ref m_ptrOnModelNewData, ptrUpdated, ptrNew);
                }
                while (ptrOriginal != ptrNew);
            }
        }

        protected void OnNewData(object sender, EventArgs args)
        {
            // Copying the field to a local before the null check means a concurrent unsubscribe
            // cannot leave it null between the check and the call.
            var handler = m_ptrOnModelNewData;
            if (handler != null)
                handler(sender, args);
        }

        #endregion

        #region IIrasApiNewEventsReceivedConsumer Members

        /// <summary>Aktualisiert alle Eigenschaften</summary>
        /// <param name="e">Die Ereignisdaten</param>
        public void NewEventsReceived(EventUpdateEventArgs e)
        {
            // The whole rebuild, including raising NewData, runs under the event-list lock, so
            // CloneEreignisse waits until the list is complete. UpdateMMi nests the level lock
            // inside this lock.
            lock (m_AbstractNotifierEventList)
            {
                m_AbstractNotifierEventList.Clear();

                // The flags are reset before the loop so they reflect only this update's events;
                // an update with no events leaves all three false.
                ResetMeldestatus();

                // Display levels are reloaded on every event update as well, not only at
                // construction.
                UpdateMMi();

                // Convert all incoming EventInfos to NoraEreignis
                var allegeraete = m_ServerBoxApi.GetCurrentEvents();
                // GetCurrentEvents returns events grouped under bmz keys; all groups are merged
                // into one flat, unsorted list.
                foreach (var bmz in allegeraete.Keys)
                {
                    foreach (var ev in allegeraete[bmz])
                    {
                        // Fetches the details with one API call per event before conversion.
                        var details = m_ServerBoxApi.GetEventInfoDetail(ev);
                        var ereignisNotifier = EventInfoEreignisConverter.FromDetails(ev, details);

                        m_AbstractNotifierEventList.Add(ereignisNotifier);
                        Logger.Instance.Log(String.Format("Konvertiertes Ereignis: {0}", ereignisNotifier));

                        // A converted event can set a collective flag but never clear one;
                        // clearing happens only in ResetMeldestatus.
                        HandleMeldestatusChanged(ereignisNotifier);
                    }
                }

                // Raised once per update, even when no events arrived, and still inside the lock,
                // so handlers see the finished list.
                OnNewData(this, EventArgs.Empty);
            }
        }

        #endregion

        #region IPelneLiaModel Members

        /// <summary>Indicates that the test status of the devices has been changed.</summary>
        public event EventHandler TestStatusChanged
        {
            // Same lock-free add pattern as NewData.
            add
            {
                EventHandler ptrOriginal = m_ptrOnTestStatusChanged;
                EventHandler ptrNew;

                do{
                    ptrNew = ptrOriginal;
                    EventHandler ptrUpdated = (EventHandler)System.Delegate.Combine(ptrNew, value);
                    ptrOriginal =
                        Interlocked.CompareExchange(ref m_ptrOnTestStatusChanged, ptrUpdated, ptrNew);
                }
                while (ptrOriginal != ptrNew);
            }

            // Same lock-free remove pattern as NewData.
            remove
            {
                EventHandler ptrOriginal = m_ptrOnTestStatusChanged;
                EventHandler ptrNew;

                do{
                    ptrNew = ptrOriginal;
                    EventHandler ptrUpdated = (EventHandler)System.Delegate.Remove(ptrNew, value);
                    ptrOriginal =
                        Interlocked.CompareExchange(ref m_ptrOnTestStatusChanged, ptrUpdated, ptrNew);
                }
                while (ptrOriginal != ptrNew);
            }
        }

        protected void OnTestStatusChanged(object sender, EventArgs args)
        {
            // Local copy guards against a concurrent unsubscribe between the null check and the
            // call.
            var handler = m_ptrOnTestStatusChanged;
            if (handler != null)
                handler(sender, args);
        }

        /// <summary>Liefert Projektname und Verbindungsstatus als Text.</summary>
        /// <returns></returns>
        public String GetConnectionStatus()
        {
            // The colour returned as an out value is required by the API call but discarded; only
            // the text is returned.
            UniColor uniColor;

            return
                m_ServerBoxApi.GetProjectNameAndConnectionStatusAndConnectionColor(
                    out uniColor);
        }

        /// <summary>Behandelt einen Meldestatus und legt abhängige Paramater fest.
        /// Überprüft die Zustandscodes auf Meldungen relevanter Stati.
        /// </summary>
        private void HandleMeldestatusChanged(NoraEreignis ereignis)
        {
            // Only fire, fault and disablement codes set flags; every other code, including alarm,
            // leaves them untouched.
            switch (ereignis.Code)
            {
                // feuer
                case Codes.feuer:
                    {
                        m_blSammelfeuer = true;
                        break;
                    }

                // stoer
                case Codes.stoe:
                    {
                        m_blSammelstoerung = true;
                        break;
                    }

                // abschalt
                case Codes.absch:
                    {
                        m_blSammelAbschaltung = true;
                        break;
                    }
            }
        }

        /// <summary>Setzt alle dynamisch abgeleiteten Paramater wie Meldestati
        /// zurück.</summary>
        private void ResetMeldestatus()
        {
            // SammelTest is not reset here; it changes only through its setter, which
            // RevisionDateChanged uses.
            m_blSammelfeuer = false;
            m_blSammelstoerung = false;
            m_blSammelAbschaltung = false;
        }
        #endregion

        #region IIrasApiAllEventsConsumer Members

        /// <summary>Ereignishandler: Behandelt vom Server gemeldete Fehler.</summary>
        /// <remarks>(nicht implementiert)</remarks>
        /// <param name="error"></param>
        public void ErrorOccured(ServerBoxErrorArgs error)
        {
        }

        /// <summary>Ereignishandler: Behandelt vom Server gesendete Konfigurationsupdateinformationen
        /// und Updatemeldungen.</summary>
        public void ConfigurationChanged()
        {
            // Forwards the API callback to BoxConfigurationChanged subscribers, with the model as
            // the sender.
            OnConfigurationChanged(this, EventArgs.Empty);
        }

        protected void OnConfigurationChanged(object sender, EventArgs args)
        {
            // Local copy guards against a concurrent unsubscribe between the null check and the
            // call.
            var handler = m_ptrOnBoxConfigurationChanged;
            if (handler != null)
                handler(sender, args);
        }

        /// <summary>Ereignishandler: Behandelt vom Server gesendete Updatenmeldungen zum
        /// Übertragungsstatus.</summary>
        /// <remarks>(nicht implementiert)</remarks>
        public void RevisionStateChanged()
        {
        }

        /// <summary>Tritt auf, wenn sich die Konfiguration geändert hat.</summary>
        public event EventHandler BoxConfigurationChanged
        {
            // Same lock-free add pattern as NewData.
            add
            {
                EventHandler ptrOriginal = m_ptrOnBoxConfigurationChanged;
                EventHandler ptrNew;

                do{
                    ptrNew = ptrOriginal;
                    EventHandler ptrUpdated = (EventHandler)System.Delegate.Combine(ptrNew, value);
                    ptrOriginal =
                        Interlocked.CompareExchange(ref m_ptrOnBoxConfigurationChanged,
                                                              ptrUpdated,
                                                              ptrNew);
                }
                while (ptrOriginal != ptrNew);
            }
            // Same lock-free remove pattern as NewData.
            remove
            {
                EventHandler ptrOriginal = m_ptrOnBoxConfigurationChanged;
                EventHandler ptrNew;

                do{
                    ptrNew = ptrOriginal;
                    EventHandler ptrUpdated = (EventHandler)System.Delegate.Remove(ptrNew, value);
                    ptrOriginal =
                        Interlocked.CompareExchange(ref m_ptrOnBoxConfigurationChanged,
                                                              ptrUpdated,
                                                              ptrNew);
                }
                while (ptrOriginal != ptrNew);
            }
        }

        public void RevisionDateChanged()
        {
            // Recomputes test mode from the API on each revision-date callback; the setter raises
            // TestStatusChanged only when the value changes.
            SammelTest = m_ServerBoxApi.boGruppeImTestMode();
        }

        /// <summary>
        /// Overview, connection-state and text-update callbacks leave the model unchanged;
        /// IrasConnected reads the connection state live instead.
        /// </summary>
        public void RevisionOverviewChanged()
        {
        }

        public void ConnectionStateChanged()
        {
        }
        public void TextUpdateReceived()
        {
        }

        #endregion
    }

}
