/*
 * Holds a layer's id and display name. ToString returns the name for list display, and
 * EventInfo.FatText looks names up by LayerId.
 */
namespace IrasBasic {
    /// <summary>
    /// Zusammengesetzt aus dem Layerlisteneintrag.
    /// </summary>
    public class EventLayer {
        #region Methoden & Funktionen

        public EventLayer(int index, string name) {
            LayerId = index;
            Name = name;
        }

        #endregion

        #region Properties

        /// <summary>
        /// für den Spinner
        /// </summary>
        public string Name { get; private set; }

        public int LayerId { get; private set; }
        #endregion

        public override string ToString() {
            return Name;
        }
    }
}
