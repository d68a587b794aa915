/*
 * Handler signature receiving the ISatelite sender, call id, remote number and name, state,
 * direction and video flag.
 */
namespace Interfaces
{
    public delegate void CallIncommingHandler(ISatelite sender, string id, string remoteNumber, string remoteName, CallSession.CallState state, DIRECTION direction, bool isVideo);
}
