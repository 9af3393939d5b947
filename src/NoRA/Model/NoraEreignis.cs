/*
 * Represents one process-control event as public, writable fields. The shorter constructors chain
 * into the eight-argument one, which fills in DeviceType.Other, Codes.Multiple, layer 0 or a
 * codename looked up from the code as needed. Equality and hashing use only Typ, Zentrale, Gruppe,
 * Melder and Code, so two events that differ only in Ebene, Codename or the texts count as the
 * same.
 */
using IrasBasic;
using NoRA.Helper;

namespace NoRA.Model
{
    /// <summary>
    /// Describes Events that occur within the processcontrol
    /// </summary>
    public class NoraEreignis
    {
        public int Ebene;
        public DeviceType Typ;
        public Codes Code;
        public string Codename;
        public int Zentrale;
        public long Gruppe;
        public int Melder;
        public string GruppenText;
        public string MelderText;

        public NoraEreignis(int zentrale, long gruppe, int melder) : this(DeviceType.Other, Codes.Multiple, zentrale, gruppe, melder) { }
        public NoraEreignis(DeviceType typ, Codes code, int zentrale, long gruppe, int melder) : this(0, typ, code, CodeToString.Get(code), zentrale, gruppe, melder, "") { }
        public NoraEreignis(int ebene, DeviceType typ, Codes code, string codename, int zentrale, long gruppe, int melder, string text)
        {
            Ebene = ebene;
            Typ = typ;
            Code = code;
            Codename = codename;
            Zentrale = zentrale;
            Gruppe = gruppe;
            Melder = melder;
            // GruppenText always starts empty and the text argument goes into MelderText, so
            // callers that need a group text must assign it afterwards.
            GruppenText = "";
            MelderText = text;
        }
        /// <summary>
        /// Goes through the five-argument chain, so the result has layer 0 and a codename derived
        /// from ereignis.Code.
        /// </summary>
        public NoraEreignis(IrasBasic.Api.Ereignis ereignis) : this(ereignis.Objekt.typ, ereignis.Code, ereignis.Objekt.bmz, ereignis.Objekt.gruppe, ereignis.Objekt.melder){}

        public override string ToString() => string.Format("[{0}-{1}] ZT{2} G{3} M{4} [{5}]/[{6}]", Typ, Code, Zentrale, Gruppe, Melder, GruppenText, MelderText);

        public override bool Equals(object obj)
        {
            NoraEreignis ereignis = obj as NoraEreignis;
            if (ereignis == null)
            {
                return false;
            }

            return ereignis.Typ == Typ &&
                   ereignis.Zentrale == Zentrale &&
                   ereignis.Gruppe == Gruppe &&
                   ereignis.Melder == Melder &&
                   ereignis.Code == Code;
        }

        /// <summary>
        /// Hashes the same five fields that Equals compares, so equal events land in the same
        /// bucket. Because these fields are public and writable, changing one while the object is a
        /// set member or dictionary key leaves it stored under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1500335347;
            hashCode = hashCode * -1521134295 + Typ.GetHashCode();
            hashCode = hashCode * -1521134295 + Zentrale.GetHashCode();
            hashCode = hashCode * -1521134295 + Melder.GetHashCode();
            hashCode = hashCode * -1521134295 + Gruppe.GetHashCode();
            hashCode = hashCode * -1521134295 + Code.GetHashCode();
            return hashCode;
        }

    }
}
