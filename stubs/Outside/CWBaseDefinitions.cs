// Stand-in for the outside library CWBaseDefinitions (the generic DTM base's definitions):
// only the values the DTM and the stand-ins use.
namespace CWBaseDefinitions
{
    public enum OBJECT_STATUS { OBJ_VALID_ONLINE, OBJ_TO_WRITE }
    /// <summary>READWRITEPROTECTED is 1: the UI reads a raw 1 as read-only.</summary>
    public enum HANDLING { READWRITEENABLED = 0, READWRITEPROTECTED = 1 }
    public enum DATATYPES { DT_STRING, DT_FLOAT, DT_INT, DT_BYTE, DT_SHORT, DT_USHORT, DT_UINT }
    /// <summary>DATASET0 holds the online (device) values, DATASET1 the offline (DTM) values.</summary>
    public enum DATASET { DATASET0 = 0, DATASET1 = 1, ONLINE = DATASET0, OFFLINE = DATASET1 }
    public enum PERSISTENT { PERSISTENT_NONE, PERSISTENT_TO_XML }
    public enum TRANSACTION_TYPE { TRANSACTION_READ, TRANSACTION_WRITE }
    public enum TRANSACTION_PRIORITY { PRIORITY_NORMAL }
    public enum TBLOCK_ATTRIBUTES { TBLOCK_NONE }
    public enum TBLOCK_STATE { TBLOCK_STATE_RUNNING, TBLOCK_STATE_FINISHED }
    public enum COMMUNICATION_ERROR { CW_COMM_REMOTE_ERROR = 1, CW_COMM_NOT_CONNECTED = 2 }
    public enum TRACE_MODULE { COMMUNICATION }
    public enum MSGBOXTYPE { MSGBOX_TYPE_INFO, MSGBOX_TYPE_QUESTION, MSGBOX_TYPE_ERROR }
    public enum MSGBOXBTNGROUP { MSGBOXGROUP_OK, MSGBOXGROUP_YESNO }
    public enum MSGBOXBTN { MSGBOXBTN_OK, MSGBOXBTN_YES, MSGBOXBTN_NO }

    public static class CommunicationError
    {
        /// <summary>"No error" lies outside the range of the real errors.</summary>
        public const COMMUNICATION_ERROR COMMUNICATIONERROR_NONE = (COMMUNICATION_ERROR)(-1);
    }
}
