/*
 * Builds display texts for event positions and event records from their numeric ids, flags and an
 * optional text, using Txt.Get for the localized prefixes.
 */
using ZenteRen;
namespace IrasBasic
{
    public class Eventutils
    {
        public Eventutils()
        { }

        /// <summary>
        /// Object name of an event position: "bmz/group-detector" (e.g. "2/14-5"), "bmz/group"
        /// without a detector, and the system text when bmz, group and detector are all 0.
        /// </summary>
        static internal string GetObjectName(int bmz, long gruppe, int melder, string systemText)
        {
            if (bmz == 0 && gruppe == 0 && melder == 0)
            {
                // A null systemText yields an empty string, never null.
                return systemText ?? string.Empty;
            }
            if (melder == 0)
            {
                return bmz + "/" + gruppe;
            }
            return bmz + "/" + gruppe + "-" + melder;
        }

        static internal string BuildEventString(int SiId, long Id, int EventFlags, string Weatext)
        {
            // Cases are checked in order. Zero flags and Id with SiId set give the system message.
            // Zero flags with Id set give the Id text. Flags and Id both set give Weatext or the
            // flags text. Anything else, such as Id 0 with flags 5, or all three zero, returns the
            // unknown text.
            if(EventFlags == 0 && Id == 0 && SiId != 0)
            {
                return Txt.Get(Text.EventSystemMelden) + ": SiId=" + SiId;
            }

            if((EventFlags == 0) && (Id == 0) == false)
            {
                if(SiId != 0)
                {
                    return Txt.Get(Text.EventId) + ": SiId=" + SiId + " ("+"Id="+Id+")";
                }
                else
                {
                    return Txt.Get(Text.EventId) + ": Id=" + Id;
                }
            }

            if((EventFlags == 0) == false && (Id == 0) == false)
            {
                // Weatext replaces the generated text only from flag value 256 upward and only
                // when non-empty; e.g. flags 300 with an empty Weatext still gives the flags text.
                if(EventFlags >= 256 && (Weatext != null && Weatext != string.Empty))
                {
                    return Weatext;
                }
                else
                {
                    if(SiId != 0)
                    {
                        return Txt.Get(Text.EventIdSiIdeventflags) + ": SiId=" + SiId + "(" + "Id=" + Id +")"+" [EventFlags="+  EventFlags;
                    }
                    else
                    {
                        return Txt.Get(Text.EventIdSiIdeventflags) + ": Id=" + Id + "[EventFlags=" + EventFlags;
                    }
                }
            }

            return Txt.Get(Text.EventUnbekannt);
            

        }

    }
}
