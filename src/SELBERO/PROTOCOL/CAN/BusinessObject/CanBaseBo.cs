/*
 * Adds SDO commands to the business object, each marked for upload, download and validation. When
 * the constructor flag is set and the device descriptor is a CanDeviceDescriptor with a CAN value
 * list, the defaults from that list are seeded into the variables of each added command. Errors
 * from a command block are turned into one language message, chosen by the block type.
 */
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.Communication;
using SELBERO.DTM.DataItems;
using SELBERO.PROTOCOL.CAN.Cmds;
using SELBERO.PROTOCOL.CAN.DeviceDescription;
using SELBERO.PROTOCOL.CAN.General;

namespace SELBERO.PROTOCOL.CAN.BusinessObject
{
    /// <summary>
    /// Business object of a CAN device: SDO commands, with the defaults of the device's CAN value
    /// list applied to their variables when useCanValueList is set.
    /// </summary>
    public abstract class CanBaseBo : BaseBo
    {
        private readonly bool m_UseCanValueList;

        protected CanBaseBo(string datapath, bool supportonlinevariables, bool useCanValueList)
            : base(datapath, supportonlinevariables)
        {
            m_UseCanValueList = useCanValueList;
        }

        /// <summary>A read-only command: read on upload only.</summary>
        public void AddCmd(CanBaseCmd cmd)
        {
            AddCmd(cmd, true, false, false);
        }

        public void AddCmd(CanBaseCmd cmd, bool upload, bool download, bool validate)
        {
            cmd.Upload = upload;
            cmd.Download = download;
            cmd.Validate = validate;
            base.AddCmd(cmd);
            CanValueDescriptor value;
            // Without the flag, or with a descriptor of another type, descriptor and list stay
            // null, so the command is added with no defaults.
            CanDeviceDescriptor descriptor = m_UseCanValueList ? DeviceDescriptor as CanDeviceDescriptor : null;
            var list = descriptor != null ? descriptor.CanValueList : null;
            // The lookup key is built from the command's index and subindex (0x1018, 1 gives
            // "1018_01"). An entry whose DefaultValue is null or empty leaves every variable
            // unchanged.
            if (list != null && list.TryGetValue(CanBaseCmd.GetHashKey(cmd.Index, cmd.SubIndex), out value) && !string.IsNullOrEmpty(value.DefaultValue))
            {
                foreach (int id in cmd.VarIds)
                {
                    DataItem item = GetDataItem(id);
                    if (item != null && item.SupportExternalDefaultValue)
                    {
                        // Only items that exist and accept an external default are changed. Their
                        // value becomes the new default, and the to-be-written mark is cleared, so
                        // the default is not pending a write.
                        item.SetDefaultValue(value.DefaultValue);
                        item.ValueObject = item.DefaultValueObject;
                        item.SetToBeWrittenState(false);
                    }
                }
            }
        }

        protected override void ReportCmdError(enumBaseBlockType blocktype, string variables, string error)
        {
            // Download and WriteValue blocks have their own keys; every other block type uses the
            // upload error key. The variables and the error text are passed as one argument,
            // joined by "|".
            string key = blocktype == enumBaseBlockType.Download ? GeneralConsts.CMSG_DOWNLOADERROR
                : blocktype == enumBaseBlockType.WriteValue ? GeneralConsts.CMSG_WRITEVALUEERROR
                : GeneralConsts.CMSG_UPLOADERROR;
            ErrorMessage(GetLangStringMsg(key, variables + "|" + error));
        }
    }
}
