using System;
using System.Runtime.InteropServices;

namespace ClientIP
{
    /// <summary>
    /// Fields are laid out in declaration order and must match the native struct; the station name
    /// is read as a pointer to an ANSI string.
    /// </summary>
    internal struct WF_SESSION_INFO
    {
        public int SessionID;

        [MarshalAs(UnmanagedType.LPStr)]
        public String pWinStationName;

        public WF_CONNECTSTATE_CLASS State;
    }

    /// <summary>
    /// Values are implicit from 0 in declaration order and must match the native numbering;
    /// RESERVED2 holds its slot so later members keep their values.
    /// </summary>
    public enum WF_INFO_CLASS
    {
        WFVersion ,
        WFInitialProgram ,
        WFWorkingDirectory ,
        WFOEMId ,
        WFSessionId ,
        WFUserName ,
        WFWinStationName ,
        WFDomainName ,
        WFConnectState ,
        WFClientBuildNumber ,
        WFClientName ,
        WFClientDirectory ,
        WFClientProductId ,
        WFClientHardwareId ,
        WFClientAddress ,
        WFClientDisplay ,
        WFClientCache ,
        WFClientDrives ,
        WFICABufferLength ,
        WFLicenseEnabler ,
        RESERVED2 , // for future use
        WFApplicationName ,
        WFVersion2 ,
        WFClientInfo ,
        WFUserInfo ,
        WFAppInfo ,
        WFClientLatency ,
        WFSessionTime
    }

    /// <summary>
    /// Implicit values from 0 must match the native state codes, so members must not be reordered.
    /// </summary>
    public enum WF_CONNECTSTATE_CLASS
    {
        WFActive ,          // User logged on to WinStation
        WFConnected ,       // WinStation connected to client
        WFConnectQuery ,    // In the process of connecting to client
        WFShadow ,          // Shadowing another WinStation
        WFDisconnected ,    // WinStation logged on without client
        WFIdle ,            // Waiting for client to connect
        WFListen ,          // WinStation is listening for connection
        WFReset ,           // WinStation is being reset
        WFDown ,            // WinStation is down due to error
        WFInit              // WinStation in initialization
    }

    public struct WF_CLIENT_ADDRESS
    {
        public int AddressFamily;

        /// <summary>
        /// The address is stored inline as exactly 20 bytes; SizeConst must match the native size
        /// or AddressFamily and the following data misalign.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public Byte[] Address;
    }

    public struct WFSession
    {
        public int SessionID;
        public string StationName;

        public string ConnectionState;

        public string UserName;
        public string DomainName;
        public string ClientName;
        public string IpAddress;
    }
}
