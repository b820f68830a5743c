// Stand-in for the outside library CWGenericBase: the generic device DTM that the frame talks to.
// It answers the FDT calls and hands the work to its business object and communication module.
using System;
using System.Xml;
using CWBaseDefinitions;
using Jigfdt.Fdt100;

namespace CWGenericBase
{
    public class CWBaseDTM : IDtm, IDtm2, IDtmInformation2, IDtmParameter, IDtmDocumentation, IPersistXML, IBaseDtmAccess
    {
        public CWBaseDTM()
        {
            Events = new CWDtmEvents(this);
            Dialog = new CWDialog(this);
            Components = new DtmComponents(this);
        }

        public CWBaseComm CommModule { get; protected set; }
        public CWBaseBO BOModule { get; protected set; }
        public CWTracer Tracer { get; } = new CWTracer();
        public CWDtmEvents Events { get; private set; }
        public CWDialog Dialog { get; private set; }
        public DtmComponents Components { get; private set; }
        public PacDelegates Delegates { get; } = new PacDelegates();
        /// <summary>The DTM's language data; the DTM sets it, label look-ups read it.</summary>
        public object Resource { get; set; }
        public string DtmDeviceName { get; set; } = "";
        public string SystemTag { get; private set; } = "";
        public int LanguageId { get; private set; } = 1033;
        public object FDTContainer { get; private set; }

        /// <summary>COM registration (regasm): there is no COM registry on this platform.</summary>
        public static void RegisterAll(string key, string classid) { }
        public static void UnregisterAll(string key, string classid) { }

        public bool Environment2(string systemTag, IFdtContainer container, string frameInfo)
        {
            SystemTag = systemTag;
            FDTContainer = container;
            return true;
        }
        public bool SetSystemGuiLabel(string systemGuiLabel)
        {
            return true;
        }
        public void SetLanguage(int languageid)
        {
            LanguageId = languageid;
            Delegates.DelegateLanguageChanged?.Invoke(languageid);
        }

        public bool InitNew(string deviceType) { return BOModule.InitNew(deviceType); }
        public string GetFunctions(string operationState) { return BOModule.GetFunctions(); }
        public string GetInformation(string request) { return BOModule.GetInformation(); }

        /// <summary>functionCall is the FDT function call XML with func:functionId on FDTFunctionCall.</summary>
        public bool InvokeFunctionRequest(string invokeId, string functionCall)
        {
            int id = FunctionId(functionCall);
            return id >= 0 && BOModule.InvokeFunction(id);
        }
        public string GetDocumentation(string functionCall)
        {
            int id = FunctionId(functionCall);
            return id >= 0 ? BOModule.GetDocumentation(id) : "";
        }
        private static int FunctionId(string functionCall)
        {
            var doc = new XmlDocument();
            doc.LoadXml(functionCall);
            var call = doc.SelectSingleNode("//*[local-name()='FDTFunctionCall']") as XmlElement;
            int id;
            return call != null && int.TryParse(call.GetAttribute("functionId", "x-schema:DTMFunctionsSchema.xml"), out id) ? id : -1;
        }

        public string GetDeviceIdentificationInformation(string request, string protocolId)
        {
            return HandleIDtmInformation2_GetDeviceIdentificationInformation(request, protocolId);
        }
        protected virtual string HandleIDtmInformation2_GetDeviceIdentificationInformation(string request, string protocolId)
        {
            return "";
        }

        public string GetParameters(string parameterPath)
        {
            var info = new ParameterInfo();
            CalculateParameters(ref info);
            return "<FDT xmlns=\"x-schema:DTMParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
                "<DtmDevice><BusInformation>" +
                (info.UseUserDefinedBus ? "<UserDefinedBus>" + info.UserDefinedBus + "</UserDefinedBus>" : "") +
                "</BusInformation></DtmDevice></FDT>";
        }
        protected virtual bool CalculateParameters(ref ParameterInfo parameterInfo) { return true; }
        public bool SetParameters(string parameterPath, string xmlDocument)
        {
            return HandleIDtmParameter_SetParameters(parameterPath, xmlDocument);
        }
        protected virtual bool HandleIDtmParameter_SetParameters(string parameterPath, string xmlDocument) { return true; }

        public string SaveToXml() { return BOModule.SaveToXml(); }
        public bool LoadFromXml(string xml) { return BOModule.LoadFromXml(xml); }

        public bool SetCommunication(IFdtCommunication communication)
        {
            CommModule.Channel = communication;
            return true;
        }
        public bool ConnectRequest() { return CommModule.ConnectRequest(); }
        /// <summary>Ends the device connection.</summary>
        public bool PrepareToReleaseCommunication()
        {
            CommModule.DisconnectRequest();
            return true;
        }
    }
}
