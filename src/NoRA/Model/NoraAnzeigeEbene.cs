/*
 * Plain mutable holder for one display layer of the control centre, with an id, a name and a Codes
 * value that start as 0, an empty string and Codes.Off.
 */
using IrasBasic;

namespace NoRA.Model
{
    /// <summary>
    /// Describes layers within the controlcenter
    /// </summary>
    public class NoraAnzeigeEbene
    {
        private int _id = 0;
        private string _name = string.Empty;
        private Codes _code = Codes.Off;

        /// <summary>
        /// None of the setters validate, so any int id, a null name or any Codes value is stored
        /// exactly as given.
        /// </summary>
        public NoraAnzeigeEbene()
        {
        }
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public Codes Code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }
    }
}
