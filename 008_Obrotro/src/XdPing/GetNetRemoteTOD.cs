/*
 * Reads the time of day from a server through the netapi32 NetRemoteTOD call and returns it either
 * as raw integer fields or as a UTC DateTime. Both methods follow the same sequence: call the API,
 * throw on a positive status, copy the returned buffer into structTIME_OF_DAY_INFO, then release
 * the buffer with NetApiBufferFree.
 */
using System;
using System.Management;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace XdPing
{
    public class GetNetRemoteTOD
    {

        [DllImport("netapi32.dll", EntryPoint = "NetRemoteTOD", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern int NetRemoteTOD(string UncServerName, ref IntPtr BufferPtr);

        [DllImport("netapi32.dll")]
        static extern void NetApiBufferFree(IntPtr bufptr);

        /// <summary>
        /// Field order and int size must match the native structure, since PtrToStructure copies it
        /// by sequential layout.
        /// </summary>
        public struct structTIME_OF_DAY_INFO
        {
            public int itod_elapsedt;
            public int itod_msecs;
            public int itod_hours;
            public int itod_mins;
            public int itod_secs;
            public int itod_hunds;
            public int itod_timezone;
            public int itod_tinterval;
            public int itod_day;
            public int itod_month;
            public int itod_year;
            public int itod_weekday;
        }

        internal int[] xNetRemoteTOD(string ServerName)
        {            
            structTIME_OF_DAY_INFO todinfo = new structTIME_OF_DAY_INFO();
            IntPtr buffer = IntPtr.Zero;
            // Holds the twelve struct fields in declaration order, so index 0 is the elapsed time
            // and index 10 the year.
            int[] todFields = new int[12];
           

            int ret = NetRemoteTOD(ServerName, ref buffer);

            // A positive status becomes a Win32Exception carrying that error code, and the buffer
            // is not read in that case.
            if (ret > 0)
            {
                throw new Win32Exception(ret);
            }

            todinfo = (structTIME_OF_DAY_INFO)Marshal.PtrToStructure(buffer, typeof(structTIME_OF_DAY_INFO));

            todFields[0] = todinfo.itod_elapsedt;
            todFields[1] = todinfo.itod_msecs;
            todFields[2] = todinfo.itod_hours;
            todFields[3] = todinfo.itod_mins;
            todFields[4] = todinfo.itod_secs;
            todFields[5] = todinfo.itod_hunds;
            todFields[6] = todinfo.itod_timezone;
            todFields[7] = todinfo.itod_tinterval;
            todFields[8] = todinfo.itod_day;
            todFields[9] = todinfo.itod_month;
            todFields[10] = todinfo.itod_year;
            todFields[11] = todinfo.itod_weekday;            

            NetApiBufferFree(buffer);
            return todFields;
        }


        internal DateTime xNetRemoteTODate(string ServerName)
        {
            DateTime todate;
            structTIME_OF_DAY_INFO todinfo = new structTIME_OF_DAY_INFO();
            IntPtr buffer = IntPtr.Zero;

            int ret = NetRemoteTOD(ServerName, ref buffer);

            if (ret > 0)
            {
                throw new Win32Exception(ret);
            }

            todinfo = (structTIME_OF_DAY_INFO)Marshal.PtrToStructure(buffer, typeof(structTIME_OF_DAY_INFO));

            // Milliseconds and hundredths are dropped, so 10:15:30 with 75 hundredths becomes
            // 10:15:30; an out-of-range field makes the constructor throw
            // ArgumentOutOfRangeException.
            todate = new DateTime(todinfo.itod_year, todinfo.itod_month, todinfo.itod_day, todinfo.itod_hours, todinfo.itod_mins, todinfo.itod_secs, DateTimeKind.Utc);
            
            NetApiBufferFree(buffer);
            return todate;
        }

    }
}
