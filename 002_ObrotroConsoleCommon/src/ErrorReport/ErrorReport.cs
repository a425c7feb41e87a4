/*
 * Collects named text fields about a failure and sends them as an XML report. The constructor
 * takes component name and version from the container's IComponentInfo. AddException,
 * AddStackTrace and AddAssemblyInformation fill ErrorData, and SubmitErrorReport or GetReportText
 * turn that dictionary into an ErrorDump and serialize it. Submitting first checks a machine-wide
 * registry setting. When the service gives no usable answer, it falls back to a query URL built
 * from the error ID, version and component.
 */
namespace Obrotro.Console.Common.ErrorReport
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Xml.Serialization;

    using Unity;
    using Microsoft.Win32;

    public class ErrorReport : CommonObject
    {
        private const string ErrorReportingRegistryPath = @"Software\Obrotro\OnlineErrorReporting";
        private const string DisableValue = "Disable";
        private static readonly Uri PostUri = new Uri("https://errorreports.example/desktop_studio/err_report/");

        public ErrorReport(IUnityContainer container, string errorId) : base(container, false)
        {
            // IComponentInfo must be registered in the container before a report is created;
            // errorId is stored as given.
            var componentInfo = container.Resolve<IComponentInfo>();
            Component = componentInfo.ComponentName;
            Version = componentInfo.Version;
            ErrorId = errorId;

            // Keys are field names, and each Add method writes into this one dictionary, so a
            // later write under the same key replaces the earlier one.
            ErrorData = new Dictionary<string, string>();
        }

        public string Component { get; private set; }

        public string Version { get; private set; }

        public string ErrorId { get; private set; }

        public IDictionary<string, string> ErrorData { get; private set; }

        /// <summary>
        /// Builds the report from appended exception data.
        /// </summary>
        private byte[] GetReportBytes()
        {
            var errorDump = GetErrorDump();

            var dumpSerializer = new XmlSerializer(errorDump.GetType());                          // XML serializer used to create output content.

            using (var postStream = new MemoryStream())
            {
                // Disposing the writer flushes it before ToArray copies the buffer; the bytes
                // start with the UTF-8 preamble because the writer is given Encoding.UTF8.
                using (var streamWriter = new StreamWriter(postStream, Encoding.UTF8))
                {
                    dumpSerializer.Serialize(streamWriter, errorDump);
                }

                return postStream.ToArray();
            }
        }

        public string GetReportText()
        {
            return Encoding.UTF8.GetString(GetReportBytes());
        }

        /// <summary>
        /// Gets the error dump data structure
        /// </summary>
        private ErrorDump GetErrorDump()
        {
            // Each dictionary entry becomes one ErrorData element whose Text array holds the
            // single value, in the dictionary's enumeration order.
            return new ErrorDump { errorId = ErrorId, component = Component, version = Version, ErrorData = ErrorData.Select(x => new ErrorData { name = x.Key, Text = new[] { x.Value } }).ToArray() };
        }

        /// <summary>
        /// Adds exception details to the report
        /// </summary>
        public void AddException(Exception triggeringException)
        {
            // The type-and-stack summary of the whole chain is stored first, so a per-exception
            // field that is also called exception gets a numbered name.
            ErrorData["exception"] = GetCleanExceptionDetails(triggeringException);

            // Walks from the outer exception through each InnerException, adding every field the
            // helper returns for that level.
            for (Exception ex = triggeringException; ex != null; ex = ex.InnerException)
            {
                var cleansedFields = ExceptionHelper.GetExceptionAnonymousDetails(ex);

                foreach (var fieldAndValue in cleansedFields)
                {
                    var baseFieldName = fieldAndValue.Key;
                    var valueAsString = fieldAndValue.Value;
                    var uniquifiedFieldName = baseFieldName;

                    // Appends 1, 2 and so on until the name is free, so a second field named X is
                    // stored as X1 and a third as X2.
                    for (var i = 1; ErrorData.ContainsKey(uniquifiedFieldName); i++)
                    {
                        uniquifiedFieldName = baseFieldName + i;       // to avoid collisions
                    }

                    ErrorData[uniquifiedFieldName] = valueAsString;
                }
            }
        }

        public void AddStackTrace(StackTrace stackTrace)
        {
            ErrorData["stacktrace"] = stackTrace.ToString();
        }

        public void AddAssemblyInformation()
        {
            var assemblyInformationBuilder = new StringBuilder();
            // Records the full names of the assemblies loaded in the current AppDomain at the time
            // of the call, one per line, under modules.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                assemblyInformationBuilder.AppendLine(assembly.FullName);
            }

            ErrorData["modules"] = assemblyInformationBuilder.ToString();
        }

        /// <summary>
        /// Submits the error request along with the configured exception details.
        /// Returns the url where the user should be directed for further assistance.
        /// Throws if the error reporting is disabled
        /// </summary>
        public string SubmitErrorReport()
        {
            // The check runs before any data is built or sent, so on a disabled machine the caller
            // gets an exception rather than a fallback URL.
            if (!IsErrorReportingEnabled())
            {
                throw new InvalidOperationException("Error reporting is disabled");
            }

            // Any failure while building, sending or reading the response is traced and swallowed,
            // and the method falls through to the fallback URL.
            try
            {
                var request = WebRequest.Create(PostUri);
                request.Method = "POST";
                request.ContentType = "application/xml";

                byte[] reportBytes = GetReportBytes();

                request.ContentLength = reportBytes.Length;

                var requestStream = request.GetRequestStream();
                requestStream.Write(reportBytes, 0, reportBytes.Length);
                requestStream.Close();

                var webResponse = request.GetResponse();
                var responseStream = webResponse.GetResponseStream();

                // The response body is expected to deserialize as an ErrorResponse, and its
                // SupportUrl is returned only if it is an absolute http or https address.
                if (responseStream != null)
                {
                    var serviceResponseSerializer = new XmlSerializer(typeof(ErrorResponse));
                    var errorResponse = (ErrorResponse)serviceResponseSerializer.Deserialize(responseStream);

                    string url = errorResponse.SupportUrl;

                    if (UrlIsValid(url))
                    {
                        return url;
                    }
                }
            }
            catch (Exception e)
            {
                TraceErr("Error submitting error request: {0}", e.ToString());
            }

            // Reached on a null response stream, an unusable SupportUrl or an exception; the three
            // values are inserted into the query unchanged.
            return FormatGetUrl(ErrorId, Version, Component);
        }


        /// <summary>
        /// Checks that the url is an absolute http or https url
        /// </summary>
        private static bool UrlIsValid(string urlAsString)
        {
            if (string.IsNullOrEmpty(urlAsString))
                return false;

            if (!Uri.IsWellFormedUriString(urlAsString, UriKind.Absolute))
                return false;

            var url = new Uri(urlAsString);

            // Uri normalizes the scheme to lower case, so the ordinal comparison also accepts an
            // upper-case HTTP prefix, while ftp or file addresses return false.
            if (!string.Equals(url.Scheme, "http", StringComparison.Ordinal) &&
                !string.Equals(url.Scheme, "https", StringComparison.Ordinal))
                return false;

            return true;
        }

        /// <summary>
        /// Gets exception information, without any UUID of machine information.
        /// </summary>
        private static string GetCleanExceptionDetails(Exception ex)
        {
            bool isFirstException = true;
            var exceptionBuilder = new StringBuilder();
            // Writes one header line per exception, labeled Exception for the outermost and Inner
            // Exception for the rest, each followed by that exception's stack frames.
            for (; ex != null; ex = ex.InnerException)
            {
                exceptionBuilder.Append(isFirstException
                                            ? "Exception: "
                                            : "Inner Exception: ");
                exceptionBuilder.AppendLine(ex.GetType().FullName);
                exceptionBuilder.Append(new StackTrace(ex));
                isFirstException = false;
            }

            return exceptionBuilder.ToString();
        }

        public static bool IsErrorReportingEnabled()
        {
            using (var rootKey = RegistryUtilities.OpenSubKey(Registry.LocalMachine, Obrotro.Console.Common.RegistryView.Registry64, ErrorReportingRegistryPath))
            {
                if (rootKey != null)
                {
                    object enableSetting = rootKey.GetValue(DisableValue);

                    // Disable stored as an integer means enabled at 0 and disabled at any other
                    // number; a value of another type also disables, and a missing key or value
                    // leaves reporting enabled.
                    int? value = enableSetting as int?;
                    if (value != null)
                    {
                        return (value == 0);
                    }

                    if (enableSetting != null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private static string FormatGetUrl(string errorId, string version, string component)
        {
            return string.Format(CultureInfo.InvariantCulture, "https://errorreports.example/desktop_studio/err_report/?errorId={0}&version={1}&component={2}", errorId, version, component);
        }
    }
}
