/*
 * Plain data holders for server box traffic: an error code with its text, a revision event built
 * on ServerBoxHistoryEvent, an element under test, and LED and button colour states. The Preserve
 * attribute keeps the Android linker from stripping members that are only reached by reflection.
 */
using System;
using Android.Runtime;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IrasBasic.Api
{
    [Preserve(AllMembers = true)]
    public class ServerBoxErrorArgs
    {
        public ErrorCodes errorCode;
        /// <summary>
        /// Only the constructors set this; the setter is private.
        /// </summary>
        public String errorText { get; private set; }
        public ServerBoxErrorArgs()
        {
            // The default constructor leaves errorCode at the enum's zero value and sets the text
            // to empty rather than null.
            errorText = string.Empty;
        }
        public ServerBoxErrorArgs(ErrorCodes eCode, String eText)
        {
            errorCode = eCode;
            errorText = eText;
        }
    }
    [Preserve(AllMembers = true)]
    public class JSONRevisionEvent : ServerBoxHistoryEvent
    {
        public Int32 isNote;
        public string mapKey;
        public string pathName;
        public Int32[] setedFlags;

        public JSONRevisionEvent()
        {
            // The default constructor always allocates ten flags, all zero.
            setedFlags = new Int32[10];
            pathName = string.Empty;
        }
        public void printobj()
        {
            // Logs the inherited bmzNr, gruppe and melder values, separated by "|", to the debug
            // category.
            Logger.Write(LogCategory.Debug, bmzNr + "|" + gruppe + "|" + melder);
        }
    }

    [Preserve(AllMembers = true)]
    public class JSONRevisionElementInTest
    {
        public Int32 id;
        public Int32 TState;
        public Int32 TBMZ;
        public Int32 TGroup;
        public Int32 TDetector;
        public Int32 TType;
        public string DBIn;
        public Int32 ProgressState;

        public JSONRevisionElementInTest() 
        {
        }
    }

    [Preserve(AllMembers = true)]
    public class FbfLedState
    {
        public uint id;
        public ushort LedOn;
        public ushort r;
        public ushort g;
        public ushort b;
        public FbfLedState()
        {
        }
    }
    [Preserve(AllMembers = true)]
    public class FbfButtonSate
    {
        public uint id;
        public ushort Pressed;
        public ushort r;
        public ushort g;
        public ushort b;
        public FbfButtonSate()
        {
        }
    }
    [Preserve(AllMembers = true)]
    public class ServerBoxFbfState
    {
        /// <summary>
        /// Both lists stay null unless they are assigned, because the constructor does not create
        /// them.
        /// </summary>
        public List<FbfLedState> LED;
        public List<FbfButtonSate> BUTTON;
        public ServerBoxFbfState()
        {
        }
    }

}
