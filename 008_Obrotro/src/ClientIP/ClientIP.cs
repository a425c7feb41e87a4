/*
 * Lists the sessions on a server through native WFAPI.dll functions, returning one text line per
 * session with its ID, state, station name and client IP address. ListSessions opens a server
 * handle, walks the native array of session records, and queries each session's client address.
 * Native buffers are freed with WFFreeMemory once their data is copied, and the handle is closed
 * in a finally block.
 */
using System;
using System.Runtime.InteropServices;

// This class is used to find the list of ip address for other sessions.


namespace ClientIP
{
    class ClientIP : IDisposable
    {
        public const int AF_INET = 2;
        public const int AF_IPX = 6;
        public const int AF_NETBIOS = 17;
        public const int AF_UNSPEC = 0;
        public IntPtr WF_CURRENT_SERVER = IntPtr.Zero ;
        public const int WF_CURRENT_SESSION = -1;



        [DllImport("WFAPI.dll", EntryPoint = "WFOpenServer")]
        private static extern IntPtr WFOpenServer(
            [MarshalAs(UnmanagedType.LPStr)] String pServerName);


        [DllImport("WFAPI.dll", EntryPoint = "WFCloseServer")]
        private static extern void WFCloseServer(IntPtr hServer);


        [DllImport("WFAPI.dll", EntryPoint = "WFFreeMemory")]
        private static extern void WFFreeMemory(IntPtr pMemory);


        /// <summary>
        /// On success the call fills ppSessionInfo with the address of a native array of pCount
        /// session records, which the caller walks and later frees with WFFreeMemory.
        /// </summary>
        [DllImport("WFAPI.dll", EntryPoint = "WFEnumerateSessions")]
        private static extern int WFEnumerateSessions(
                 IntPtr hServer,
                 [MarshalAs(UnmanagedType.U4)] int Reserved,
                 [MarshalAs(UnmanagedType.U4)] int Version,
                 ref IntPtr ppSessionInfo,
                 [MarshalAs(UnmanagedType.U4)] ref int pCount);



        [DllImport("WFAPI.dll", EntryPoint = "WFQuerySessionInformationA")]
        static extern bool WFQuerySessionInformation(
                IntPtr hServer,
                int iSessionId,
                [MarshalAs(UnmanagedType.U4)] WF_INFO_CLASS Info,
                out IntPtr ppBuffer,
                out int pBytesReturned);


        // Open a handle to the server.
        public static IntPtr OpenServer(string Name)
        {
            return WFOpenServer(Name);
        }


        public static void CloseServer(IntPtr ServerHandle)
        {
            WFCloseServer(ServerHandle);
        }


        // Enumerate sessions on the terminal server.
        public static System.Collections.Generic.List<string> ListSessions(string ServerName)
        {
            IntPtr server = IntPtr.Zero;
            
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();

            // The handle is obtained before the try block so that the finally block closes it even
            // when enumeration or marshalling throws.
            server = OpenServer(ServerName);

            try
            {
                IntPtr ppSessionInfo = IntPtr.Zero;

                Int32 Count = 0;
                Int32 retval = WFEnumerateSessions(server, 0, 1, ref ppSessionInfo, ref Count);

                Int32 dataSize = Marshal.SizeOf(typeof(WF_SESSION_INFO));

                // The array address is held as a 64-bit integer so it can be advanced by dataSize:
                // record i is read at base + i * dataSize.
                Int64 current = (Int64)ppSessionInfo;

                //retval will return a non-zero value if the call is successful
                if (retval != 0)
                {
                    // Move the current data pointer ahead by dataSize bytes because the first sessioninfo was at index 0
                    for (int i = 0; i < Count; i++)
                    {
                        WF_SESSION_INFO si = (WF_SESSION_INFO)Marshal.PtrToStructure((System.IntPtr)current, typeof(WF_SESSION_INFO));
                        current += dataSize;

                        Int32 cbRet = 0;
                        IntPtr buffer = IntPtr.Zero;
                        // A fresh WFSession per record means a failed address query leaves
                        // IpAddress as a new WFSession holds it, rather than the previous
                        // session's value.
                        WFSession wfsession = new WFSession();
                        if (WFQuerySessionInformation(server, si.SessionID, WF_INFO_CLASS.WFClientAddress, out buffer, out cbRet) == true)
                        {
                            WF_CLIENT_ADDRESS wfca = new WF_CLIENT_ADDRESS();
                            wfca = (WF_CLIENT_ADDRESS)Marshal.PtrToStructure(buffer, wfca.GetType());
                            wfsession.IpAddress = wfca.Address[2] + "." + wfca.Address[3] + "." + wfca.Address[4] + "." + wfca.Address[5];
                            WFFreeMemory(buffer);
                        } 

                        // The session is listed whether or not its address query succeeded, as ID,
                        // two spaces, state, one space, station name, two spaces and address.
                        list.Add(si.SessionID + "  " + si.State + " " + si.pWinStationName + "  " + wfsession.IpAddress);
                    }
                //  free memory
                WFFreeMemory(ppSessionInfo);

                }
            }
            finally
            {
                CloseServer(server);
            }

            return list;
        }

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
