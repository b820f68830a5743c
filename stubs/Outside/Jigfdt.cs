// Stand-in for the outside FDT 1.x interop library Jigfdt.Fdt100: the FDT interfaces through which
// the frame (stubs/Frame) and the DTM talk, with the members the two sides call.
namespace Jigfdt.Fdt100
{
    public interface IFdtContainer
    {
    }
    /// <summary>Frame services a DTM calls; the frame's container object implements it.</summary>
    public interface IDtmEvents
    {
        void OnErrorMessage(string systemTag, string message);
        void OnPrint(string systemTag, string functionCall);
        /// <summary>Returns the pressed button (0 OK, 1 Yes, 2 No).</summary>
        int OnMessageBox(string systemTag, string message, int type, int buttons, int defaultButton);
        /// <summary>Opens the user interface of one of the DTM's functions.</summary>
        void OnOpenFunction(string systemTag, int functionId, bool modal);
    }
    public interface IFdtCommunicationEvents
    {
        void OnConnectResponse(string invokeId, string response);
        void OnTransactionResponse(string invokeId, string response);
    }
    /// <summary>A channel: what a device DTM calls to reach its device.</summary>
    public interface IFdtCommunication
    {
        bool ConnectRequest(IFdtCommunicationEvents callback, string invokeId, string protocolId, string fieldbusFrame);
        bool DisconnectRequest(string invokeId, string communicationReference);
        bool TransactionRequest(string invokeId, string fieldbusFrame);
    }
    public interface IFdtChannelScan
    {
        bool ScanRequest(string invokeId, string request);
    }
    public interface IFdtChannelSubTopology
    {
        bool ScanRequest(string invokeId);
    }
    public interface IDtm
    {
        bool InitNew(string deviceType);
        bool SetCommunication(IFdtCommunication communication);
        bool ConnectRequest();
        bool PrepareToReleaseCommunication();
        string GetFunctions(string operationState);
        string GetInformation(string request);
        bool InvokeFunctionRequest(string invokeId, string functionCall);
    }
    public interface IDtm2
    {
        bool Environment2(string systemTag, IFdtContainer container, string frameInfo);
        bool SetSystemGuiLabel(string systemGuiLabel);
    }
    public interface IDtmInformation2
    {
        string GetDeviceIdentificationInformation(string request, string protocolId);
    }
    public interface IDtmParameter
    {
        string GetParameters(string parameterPath);
        bool SetParameters(string parameterPath, string xmlDocument);
    }
    /// <summary>A user interface of a DTM function, created by the frame from the function's ProgId.</summary>
    public interface IDtmActiveXControl
    {
        bool Init(IDtm dtm, int functionId);
        bool PrepareToRelease();
    }
    /// <summary>The printable document of a function (HTML).</summary>
    public interface IDtmDocumentation
    {
        string GetDocumentation(string functionCall);
    }
    /// <summary>Project persistence: the frame keeps the returned text in its project.</summary>
    public interface IPersistXML
    {
        string SaveToXml();
        bool LoadFromXml(string xml);
    }
}
