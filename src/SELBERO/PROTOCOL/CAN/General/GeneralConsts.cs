/*
 * Resource keys for upload, download and write-value error messages, visible only inside this
 * assembly.
 */
using System.Runtime.InteropServices;

namespace SELBERO.PROTOCOL.CAN.General
{
    [ComVisible(false)]
    class GeneralConsts
    {
        public const string CMSG_UPLOADERROR = "MsgUploadError";
        public const string CMSG_DOWNLOADERROR = "MsgDownloadError";
        public const string CMSG_WRITEVALUEERROR = "MsgWriteValueError";
    }
}
