// Stand-in for Obrotro.Fma.Sdk.Utilities.LogInstance, the trace log of an SDK that can't be had.
// Only the members CommonLog calls: each message is formatted and written through
// System.Diagnostics.Trace, with the module name and severity as its category.
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;

namespace Obrotro.Fma.Sdk.Utilities
{
    public class LogInstance
    {
        private readonly string _moduleName;

        public LogInstance(Type cdfTraceModule, string baseModuleName, Configuration appConfig)
        {
            _moduleName = baseModuleName;
        }

        public void TraceMsg(string traceMessage, params object[] args)
        {
            Write("Trace", traceMessage, args);
        }

        public void TraceErr(string traceMessage, params object[] args)
        {
            Write("Error", traceMessage, args);
        }

        public void DebugMsg(string traceMessage, params object[] args)
        {
            Write("Debug", traceMessage, args);
        }

        public void TraceEntryExit(string traceMessage, params object[] args)
        {
            Write("EntryExit", traceMessage, args);
        }

        private void Write(string severity, string traceMessage, object[] args)
        {
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, traceMessage, args), _moduleName + " " + severity);
        }
    }
}
