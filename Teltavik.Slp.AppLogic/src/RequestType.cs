// Written for the build: the request type digit of a scale telegram's sub header
// (StateObject.nRequestType, read and echoed by SlpNet4ScaleTcpServer); none is 0.
namespace Teltavik.Slp.AppLogic
{
    public enum RequestType : byte
    {
        RequestNone = 0,
    }
}
