using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Obrotro.Console.Common.Properties
{

    /// <summary>
    ///     Resource strings.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorCore", "3.0.0.0")]
    [DebuggerNonUserCode]
    public sealed class CommonResources
    {
        private static global::System.Resources.ResourceManager _resourceManager;

        static CommonResources()
        {
            _resourceManager = new global::System.Resources.ResourceManager("Obrotro.Console.Common.Properties.CommonResources", typeof(Obrotro.Console.Common.Properties.CommonResources).Assembly);
        }

        private CommonResources()
        {
            }

        /// <summary>
        ///     Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                return _resourceManager;
            }
        }

        /// <summary>
        ///     Overrides the current resource accessor culture used by the ResourceManager.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get;
            set;
        }

        /// <summary>
        ///     Looks up a localized string similar to Please wait....
        /// </summary>
        public static string GenericProgressOperation_GenericProgressOperation_PleaseWait
        {
            get
            {
                return Raw.GenericProgressOperation_GenericProgressOperation_PleaseWait;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to Column headings are missing in the file.
        /// </summary>
        public static string Error_IncorrectColumnHeaders
        {
            get
            {
                return Raw.Error_IncorrectColumnHeaders;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to an exception occurred: {0}.
        /// </summary>
        public static string ExceptionHelper_Exception
        {
            get
            {
                return Raw.ExceptionHelper_Exception;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to This is caused by the following error: {0}.
        /// </summary>
        public static string ExceptionHelper_InnerException
        {
            get
            {
                return Raw.ExceptionHelper_InnerException;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to Finish.
        /// </summary>
        public static string Wizard_FinishButtonDefaultText
        {
            get
            {
                return Raw.Wizard_FinishButtonDefaultText;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to Text Files (*.txt)|*.txt.
        /// </summary>
        public static string FileFilter_TxtFiles
        {
            get
            {
                return Raw.FileFilter_TxtFiles;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to (empty).
        /// </summary>
        public static string EmptyField
        {
            get
            {
                return Raw.EmptyField;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to , .
        /// </summary>
        public static string ListSeparator
        {
            get
            {
                return Raw.ListSeparator;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to The icon does not support the specified size..
        /// </summary>
        public static string InvalidSize
        {
            get
            {
                return Raw.InvalidSize;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to The icon format must be 32 bits for high color..
        /// </summary>
        public static string MustBeHighColor
        {
            get
            {
                return Raw.MustBeHighColor;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to No icon images using the correct format were found.
        /// </summary>
        public static string NoCompatibleIconsFound
        {
            get
            {
                return Raw.NoCompatibleIconsFound;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to The image is not in .ico format..
        /// </summary>
        public static string NotIcoFormat
        {
            get
            {
                return Raw.NotIcoFormat;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to value is not in the containing list..
        /// </summary>
        public static string NotInContainingList
        {
            get
            {
                return Raw.NotInContainingList;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to The image is not in PNIcon v1 format..
        /// </summary>
        public static string NotPNIconV1Format
        {
            get
            {
                return Raw.NotPNIconV1Format;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to The image is not in PNIcon v2 format..
        /// </summary>
        public static string NotPNIconV2Format
        {
            get
            {
                return Raw.NotPNIconV2Format;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to The color depth for icon format is not valid..
        /// </summary>
        public static string InvalidColorDepth
        {
            get
            {
                return Raw.InvalidColorDepth;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to The icon format does not support high color..
        /// </summary>
        public static string DoesNotSupportHighColor
        {
            get
            {
                return Raw.DoesNotSupportHighColor;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to The image format is not supported..
        /// </summary>
        public static string ImageFormatNotSupported
        {
            get
            {
                return Raw.ImageFormatNotSupported;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to The color depth of the source icon cannot be determined..
        /// </summary>
        public static string CannotDetermineColorDepth
        {
            get
            {
                return Raw.CannotDetermineColorDepth;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to Format: {0}x{1}, {2}-bit.
        /// </summary>
        public static string IconFormatString(Int32 width, Int32 height, Int32 bpp)
        {
            return String.Format(Culture, Raw.IconFormatString, width, height, bpp);
        }

        /// <summary>
        ///     Looks up a localized string similar to The file is not in the correct format..
        /// </summary>
        public static string InvalidFileFormat
        {
            get
            {
                return Raw.InvalidFileFormat;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to The file is not in the correct format. The header offset is an incorrect value..
        /// </summary>
        public static string InvalidHeaderLength
        {
            get
            {
                return Raw.InvalidHeaderLength;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to The value of the source icon file is not a valid offset..
        /// </summary>
        public static string InvalidIconIndex
        {
            get
            {
                return Raw.InvalidIconIndex;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} day.
        /// </summary>
        public static string BrokersResultsPane_Time_DenominationDay(Int32 days)
        {
            return String.Format(Culture, Raw.BrokersResultsPane_Time_DenominationDay, days);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} days.
        /// </summary>
        public static string BrokersResultsPane_Time_DenominationDays(Int32 days)
        {
            return String.Format(Culture, Raw.BrokersResultsPane_Time_DenominationDays, days);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} hour.
        /// </summary>
        public static string BrokersResultsPane_Time_DenominationHour(Int32 hours)
        {
            return String.Format(Culture, Raw.BrokersResultsPane_Time_DenominationHour, hours);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} hours.
        /// </summary>
        public static string BrokersResultsPane_Time_DenominationHours(Int32 hours)
        {
            return String.Format(Culture, Raw.BrokersResultsPane_Time_DenominationHours, hours);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} minute.
        /// </summary>
        public static string BrokersResultsPane_Time_DenominationMinute(Int32 minutes)
        {
            return String.Format(Culture, Raw.BrokersResultsPane_Time_DenominationMinute, minutes);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} minutes.
        /// </summary>
        public static string BrokersResultsPane_Time_DenominationMinutes(Int32 minutes)
        {
            return String.Format(Culture, Raw.BrokersResultsPane_Time_DenominationMinutes, minutes);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} day ago.
        /// </summary>
        public static string BrokersResultsPane_TimeAgo_DenominationDay(Int32 days)
        {
            return String.Format(Culture, Raw.BrokersResultsPane_TimeAgo_DenominationDay, days);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} days ago.
        /// </summary>
        public static string BrokersResultsPane_TimeAgo_DenominationDays(Int32 days)
        {
            return String.Format(Culture, Raw.BrokersResultsPane_TimeAgo_DenominationDays, days);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} hour ago.
        /// </summary>
        public static string BrokersResultsPane_TimeAgo_DenominationHour(Int32 hours)
        {
            return String.Format(Culture, Raw.BrokersResultsPane_TimeAgo_DenominationHour, hours);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} hours ago.
        /// </summary>
        public static string BrokersResultsPane_TimeAgo_DenominationHours(Int32 hours)
        {
            return String.Format(Culture, Raw.BrokersResultsPane_TimeAgo_DenominationHours, hours);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} minute ago.
        /// </summary>
        public static string BrokersResultsPane_TimeAgo_DenominationMinute(Int32 minutes)
        {
            return String.Format(Culture, Raw.BrokersResultsPane_TimeAgo_DenominationMinute, minutes);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} minutes ago.
        /// </summary>
        public static string BrokersResultsPane_TimeAgo_DenominationMinutes(Int32 minutes)
        {
            return String.Format(Culture, Raw.BrokersResultsPane_TimeAgo_DenominationMinutes, minutes);
        }

        /// <summary>
        ///     Looks up a localized string similar to Logon failed..
        /// </summary>
        public static string CredentialsService_LogonFailed
        {
            get
            {
                return Raw.CredentialsService_LogonFailed;
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to The column header {0} is missing from the CSV file header..
        /// </summary>
        public static string Error_MissingCsvColumnHeader(String columnHeader)
        {
            return String.Format(Culture, Raw.Error_MissingCsvColumnHeader, columnHeader);
        }

        /// <summary>
        ///     Looks up a localized string similar to The column headers {0} and {1} are mutually exclusive and should not appear together in the CSV file header..
        /// </summary>
        public static string Error_MutuallyExclusiveCsvColumnHeaders(String columnHeader1, String columnHeader2)
        {
            return String.Format(Culture, Raw.Error_MutuallyExclusiveCsvColumnHeaders, columnHeader1, columnHeader2);
        }

        /// <summary>
        ///     Raw strings from Properties/CommonResources.resx.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorCore", "3.0.0.0")]
        [DebuggerNonUserCode]
        public sealed class Raw
        {
            private Raw()
            {
                }

            /// <summary>
            ///     Please wait....
            /// </summary>
            public static string GenericProgressOperation_GenericProgressOperation_PleaseWait
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(GenericProgressOperation_GenericProgressOperation_PleaseWait), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     Column headings are missing in the file..
            /// </summary>
            public static string Error_IncorrectColumnHeaders
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(Error_IncorrectColumnHeaders), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     an exception occurred: {0}.
            /// </summary>
            public static string ExceptionHelper_Exception
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(ExceptionHelper_Exception), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     This is caused by the following error: {0}.
            /// </summary>
            public static string ExceptionHelper_InnerException
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(ExceptionHelper_InnerException), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     Finish.
            /// </summary>
            public static string Wizard_FinishButtonDefaultText
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(Wizard_FinishButtonDefaultText), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     Text Files (*.txt)|*.txt.
            /// </summary>
            public static string FileFilter_TxtFiles
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(FileFilter_TxtFiles), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     (empty).
            /// </summary>
            public static string EmptyField
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(EmptyField), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     , .
            /// </summary>
            public static string ListSeparator
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(ListSeparator), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     The icon does not support the specified size..
            /// </summary>
            public static string InvalidSize
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(InvalidSize), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     The icon format must be 32 bits for high color..
            /// </summary>
            public static string MustBeHighColor
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(MustBeHighColor), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     No icon images using the correct format were found..
            /// </summary>
            public static string NoCompatibleIconsFound
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(NoCompatibleIconsFound), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     The image is not in .ico format..
            /// </summary>
            public static string NotIcoFormat
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(NotIcoFormat), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     value is not in the containing list..
            /// </summary>
            public static string NotInContainingList
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(NotInContainingList), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     The image is not in PNIcon v1 format..
            /// </summary>
            public static string NotPNIconV1Format
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(NotPNIconV1Format), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     The image is not in PNIcon v2 format..
            /// </summary>
            public static string NotPNIconV2Format
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(NotPNIconV2Format), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     The color depth for icon format is not valid..
            /// </summary>
            public static string InvalidColorDepth
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(InvalidColorDepth), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     The icon format does not support high color..
            /// </summary>
            public static string DoesNotSupportHighColor
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(DoesNotSupportHighColor), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     The image format is not supported..
            /// </summary>
            public static string ImageFormatNotSupported
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(ImageFormatNotSupported), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     The color depth of the source icon cannot be determined..
            /// </summary>
            public static string CannotDetermineColorDepth
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(CannotDetermineColorDepth), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     Format: {0}x{1}, {2}-bit.
            /// </summary>
            public static string IconFormatString
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(IconFormatString), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     The file is not in the correct format..
            /// </summary>
            public static string InvalidFileFormat
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(InvalidFileFormat), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     The file is not in the correct format. The header offset is an incorrect value..
            /// </summary>
            public static string InvalidHeaderLength
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(InvalidHeaderLength), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     The value of the source icon file is not a valid offset..
            /// </summary>
            public static string InvalidIconIndex
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(InvalidIconIndex), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     {0} day.
            /// </summary>
            public static string BrokersResultsPane_Time_DenominationDay
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(BrokersResultsPane_Time_DenominationDay), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     {0} days.
            /// </summary>
            public static string BrokersResultsPane_Time_DenominationDays
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(BrokersResultsPane_Time_DenominationDays), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     {0} hour.
            /// </summary>
            public static string BrokersResultsPane_Time_DenominationHour
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(BrokersResultsPane_Time_DenominationHour), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     {0} hours.
            /// </summary>
            public static string BrokersResultsPane_Time_DenominationHours
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(BrokersResultsPane_Time_DenominationHours), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     {0} minute.
            /// </summary>
            public static string BrokersResultsPane_Time_DenominationMinute
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(BrokersResultsPane_Time_DenominationMinute), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     {0} minutes.
            /// </summary>
            public static string BrokersResultsPane_Time_DenominationMinutes
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(BrokersResultsPane_Time_DenominationMinutes), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     {0} day ago.
            /// </summary>
            public static string BrokersResultsPane_TimeAgo_DenominationDay
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(BrokersResultsPane_TimeAgo_DenominationDay), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     {0} days ago.
            /// </summary>
            public static string BrokersResultsPane_TimeAgo_DenominationDays
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(BrokersResultsPane_TimeAgo_DenominationDays), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     {0} hour ago.
            /// </summary>
            public static string BrokersResultsPane_TimeAgo_DenominationHour
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(BrokersResultsPane_TimeAgo_DenominationHour), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     {0} hours ago.
            /// </summary>
            public static string BrokersResultsPane_TimeAgo_DenominationHours
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(BrokersResultsPane_TimeAgo_DenominationHours), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     {0} minute ago.
            /// </summary>
            public static string BrokersResultsPane_TimeAgo_DenominationMinute
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(BrokersResultsPane_TimeAgo_DenominationMinute), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     {0} minutes ago.
            /// </summary>
            public static string BrokersResultsPane_TimeAgo_DenominationMinutes
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(BrokersResultsPane_TimeAgo_DenominationMinutes), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     Logon failed..
            /// </summary>
            public static string CredentialsService_LogonFailed
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(CredentialsService_LogonFailed), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     The column header {0} is missing from the CSV file header..
            /// </summary>
            public static string Error_MissingCsvColumnHeader
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(Error_MissingCsvColumnHeader), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }

            /// <summary>
            ///     The column headers {0} and {1} are mutually exclusive and should not appear together in the CSV file header..
            /// </summary>
            public static string Error_MutuallyExclusiveCsvColumnHeaders
            {
                get
                {
                    return Obrotro.Console.Common.Properties.CommonResources.ResourceManager.GetString(nameof(Error_MutuallyExclusiveCsvColumnHeaders), Obrotro.Console.Common.Properties.CommonResources.Culture);
                }
            }
        }
    }
}
