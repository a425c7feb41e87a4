using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Obrotro.Console.Common.Properties
{
    /// <summary>
    ///     Resource strings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorCore", "3.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public sealed class CommonResourcesInstance
    {
        private static global::System.Resources.ResourceManager _resourceManager;

        private global::System.Globalization.CultureInfo _culture;

        private global::Obrotro.Console.Common.Properties.CommonResourcesInstance.RawInstance _raw;

        static CommonResourcesInstance()
        {
            _resourceManager = CommonResources.ResourceManager;
        }
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="T:Obrotro.Console.Common.Properties.CommonResourcesInstance" /> class.
        /// </summary>
        public CommonResourcesInstance()
        {
            this._raw = new global::Obrotro.Console.Common.Properties.CommonResourcesInstance.RawInstance(this);
        }
        
        /// <summary>
        ///     Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                return _resourceManager;
            }
        }

        /// <summary>
        ///     Gets or sets the culture used for retrieving resources.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.Globalization.CultureInfo Culture
        {
            get { return this._culture; }
            set { this._culture = value; }
        }

        /// <summary>
        ///     Gets an instance which can be used to access the culture used for retrieving resources.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public global::Obrotro.Console.Common.Properties.CommonResourcesInstance.RawInstance Raw
        {
            get { return this._raw; }
        }
    
        /// <summary>
        ///     Looks up a localized string similar to Please wait....
        /// </summary>
        public string GenericProgressOperation_GenericProgressOperation_PleaseWait
        {
            get
            {
                return this.Raw.GenericProgressOperation_GenericProgressOperation_PleaseWait;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Column headings are missing in the file.
        /// </summary>
        public string Error_IncorrectColumnHeaders
        {
            get
            {
                return this.Raw.Error_IncorrectColumnHeaders;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to an exception occurred: {0}.
        /// </summary>
        public string ExceptionHelper_Exception
        {
            get
            {
                return this.Raw.ExceptionHelper_Exception;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to This is caused by the following error: {0}.
        /// </summary>
        public string ExceptionHelper_InnerException
        {
            get
            {
                return this.Raw.ExceptionHelper_InnerException;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Finish.
        /// </summary>
        public string Wizard_FinishButtonDefaultText
        {
            get
            {
                return this.Raw.Wizard_FinishButtonDefaultText;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Text Files (*.txt)|*.txt.
        /// </summary>
        public string FileFilter_TxtFiles
        {
            get
            {
                return this.Raw.FileFilter_TxtFiles;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to (empty).
        /// </summary>
        public string EmptyField
        {
            get
            {
                return this.Raw.EmptyField;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to , .
        /// </summary>
        public string ListSeparator
        {
            get
            {
                return this.Raw.ListSeparator;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to The icon does not support the specified size..
        /// </summary>
        public string InvalidSize
        {
            get
            {
                return this.Raw.InvalidSize;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to The icon format must be 32 bits for high color..
        /// </summary>
        public string MustBeHighColor
        {
            get
            {
                return this.Raw.MustBeHighColor;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to No icon images using the correct format were found.
        /// </summary>
        public string NoCompatibleIconsFound
        {
            get
            {
                return this.Raw.NoCompatibleIconsFound;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to The image is not in .ico format..
        /// </summary>
        public string NotIcoFormat
        {
            get
            {
                return this.Raw.NotIcoFormat;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to value is not in the containing list..
        /// </summary>
        public string NotInContainingList
        {
            get
            {
                return this.Raw.NotInContainingList;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to The image is not in PNIcon v1 format..
        /// </summary>
        public string NotPNIconV1Format
        {
            get
            {
                return this.Raw.NotPNIconV1Format;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to The image is not in PNIcon v2 format..
        /// </summary>
        public string NotPNIconV2Format
        {
            get
            {
                return this.Raw.NotPNIconV2Format;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to The color depth for icon format is not valid..
        /// </summary>
        public string InvalidColorDepth
        {
            get
            {
                return this.Raw.InvalidColorDepth;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to The icon format does not support high color..
        /// </summary>
        public string DoesNotSupportHighColor
        {
            get
            {
                return this.Raw.DoesNotSupportHighColor;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to The image format is not supported..
        /// </summary>
        public string ImageFormatNotSupported
        {
            get
            {
                return this.Raw.ImageFormatNotSupported;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to The color depth of the source icon cannot be determined..
        /// </summary>
        public string CannotDetermineColorDepth
        {
            get
            {
                return this.Raw.CannotDetermineColorDepth;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Format: {0}x{1}, {2}-bit.
        /// </summary>
        public string IconFormatString(int width, int height, int bpp)
        {
            return string.Format(Culture, Raw.IconFormatString, width, height, bpp);
        }
        
        /// <summary>
        ///     Looks up a localized string similar to The file is not in the correct format..
        /// </summary>
        public string InvalidFileFormat
        {
            get
            {
                return this.Raw.InvalidFileFormat;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to The file is not in the correct format. The header offset is an incorrect value..
        /// </summary>
        public string InvalidHeaderLength
        {
            get
            {
                return this.Raw.InvalidHeaderLength;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to The value of the source icon file is not a valid offset..
        /// </summary>
        public string InvalidIconIndex
        {
            get
            {
                return this.Raw.InvalidIconIndex;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to {0} day.
        /// </summary>
        public string BrokersResultsPane_Time_DenominationDay(int days)
        {
            return string.Format(Culture, Raw.BrokersResultsPane_Time_DenominationDay, days);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} days.
        /// </summary>
        public string BrokersResultsPane_Time_DenominationDays(int days)
        {
            return string.Format(Culture, Raw.BrokersResultsPane_Time_DenominationDays, days);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} hour.
        /// </summary>
        public string BrokersResultsPane_Time_DenominationHour(int hours)
        {
            return string.Format(Culture, Raw.BrokersResultsPane_Time_DenominationHour, hours);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} hours.
        /// </summary>
        public string BrokersResultsPane_Time_DenominationHours(int hours)
        {
            return string.Format(Culture, Raw.BrokersResultsPane_Time_DenominationHours, hours);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} minute.
        /// </summary>
        public string BrokersResultsPane_Time_DenominationMinute(int minutes)
        {
            return string.Format(Culture, Raw.BrokersResultsPane_Time_DenominationMinute, minutes);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} minutes.
        /// </summary>
        public string BrokersResultsPane_Time_DenominationMinutes(int minutes)
        {
            return string.Format(Culture, Raw.BrokersResultsPane_Time_DenominationMinutes, minutes);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} day ago.
        /// </summary>
        public string BrokersResultsPane_TimeAgo_DenominationDay(int days)
        {
            return string.Format(Culture, Raw.BrokersResultsPane_TimeAgo_DenominationDay, days);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} days ago.
        /// </summary>
        public string BrokersResultsPane_TimeAgo_DenominationDays(int days)
        {
            return string.Format(Culture, Raw.BrokersResultsPane_TimeAgo_DenominationDays, days);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} hour ago.
        /// </summary>
        public string BrokersResultsPane_TimeAgo_DenominationHour(int hours)
        {
            return string.Format(Culture, Raw.BrokersResultsPane_TimeAgo_DenominationHour, hours);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} hours ago.
        /// </summary>
        public string BrokersResultsPane_TimeAgo_DenominationHours(int hours)
        {
            return string.Format(Culture, Raw.BrokersResultsPane_TimeAgo_DenominationHours, hours);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} minute ago.
        /// </summary>
        public string BrokersResultsPane_TimeAgo_DenominationMinute(int minutes)
        {
            return string.Format(Culture, Raw.BrokersResultsPane_TimeAgo_DenominationMinute, minutes);
        }

        /// <summary>
        ///     Looks up a localized string similar to {0} minutes ago.
        /// </summary>
        public string BrokersResultsPane_TimeAgo_DenominationMinutes(int minutes)
        {
            return string.Format(Culture, Raw.BrokersResultsPane_TimeAgo_DenominationMinutes, minutes);
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Logon failed..
        /// </summary>
        public string CredentialsService_LogonFailed
        {
            get
            {
                return this.Raw.CredentialsService_LogonFailed;
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to The column header {0} is missing from the CSV file header..
        /// </summary>
        public string Error_MissingCsvColumnHeader(string columnHeader)
        {
            return string.Format(Culture, Raw.Error_MissingCsvColumnHeader, columnHeader);
        }
        
        /// <summary>
        ///     Looks up a localized string similar to The column headers {0} and {1} are mutually exclusive and should not appear together in the CSV file header..
        /// </summary>
        public string Error_MutuallyExclusiveCsvColumnHeaders(string columnHeader1, string columnHeader2)
        {
            return string.Format(Culture, Raw.Error_MutuallyExclusiveCsvColumnHeaders, columnHeader1, columnHeader2);
        }

        /// <summary>
        ///     Raw strings from Properties/CommonResources.resx.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorCore", "3.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public sealed class RawInstance
        {
            private CommonResourcesInstance _parent;

            public RawInstance(CommonResourcesInstance parent)
            {
                this._parent = parent;
            }
            
            /// <summary>
            ///     Please wait....
            /// </summary>
            public string GenericProgressOperation_GenericProgressOperation_PleaseWait
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("GenericProgressOperation_GenericProgressOperation_PleaseWait", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     Column headings are missing in the file..
            /// </summary>
            public string Error_IncorrectColumnHeaders
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("Error_IncorrectColumnHeaders", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     an exception occurred: {0}.
            /// </summary>
            public string ExceptionHelper_Exception
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("ExceptionHelper_Exception", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     This is caused by the following error: {0}.
            /// </summary>
            public string ExceptionHelper_InnerException
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("ExceptionHelper_InnerException", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     Finish.
            /// </summary>
            public string Wizard_FinishButtonDefaultText
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("Wizard_FinishButtonDefaultText", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     Text Files (*.txt)|*.txt.
            /// </summary>
            public string FileFilter_TxtFiles
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("FileFilter_TxtFiles", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     (empty).
            /// </summary>
            public string EmptyField
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("EmptyField", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     , .
            /// </summary>
            public string ListSeparator
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("ListSeparator", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     The icon does not support the specified size..
            /// </summary>
            public string InvalidSize
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("InvalidSize", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     The icon format must be 32 bits for high color..
            /// </summary>
            public string MustBeHighColor
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("MustBeHighColor", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     No icon images using the correct format were found..
            /// </summary>
            public string NoCompatibleIconsFound
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("NoCompatibleIconsFound", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     The image is not in .ico format..
            /// </summary>
            public string NotIcoFormat
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("NotIcoFormat", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     value is not in the containing list..
            /// </summary>
            public string NotInContainingList
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("NotInContainingList", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     The image is not in PNIcon v1 format..
            /// </summary>
            public string NotPNIconV1Format
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("NotPNIconV1Format", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     The image is not in PNIcon v2 format..
            /// </summary>
            public string NotPNIconV2Format
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("NotPNIconV2Format", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     The color depth for icon format is not valid..
            /// </summary>
            public string InvalidColorDepth
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("InvalidColorDepth", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     The icon format does not support high color..
            /// </summary>
            public string DoesNotSupportHighColor
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("DoesNotSupportHighColor", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     The image format is not supported..
            /// </summary>
            public string ImageFormatNotSupported
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("ImageFormatNotSupported", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     The color depth of the source icon cannot be determined..
            /// </summary>
            public string CannotDetermineColorDepth
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("CannotDetermineColorDepth", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     Format: {0}x{1}, {2}-bit.
            /// </summary>
            public string IconFormatString
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("IconFormatString", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     The file is not in the correct format..
            /// </summary>
            public string InvalidFileFormat
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("InvalidFileFormat", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     The file is not in the correct format. The header offset is an incorrect value..
            /// </summary>
            public string InvalidHeaderLength
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("InvalidHeaderLength", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     The value of the source icon file is not a valid offset..
            /// </summary>
            public string InvalidIconIndex
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("InvalidIconIndex", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     {0} day.
            /// </summary>
            public string BrokersResultsPane_Time_DenominationDay
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("BrokersResultsPane_Time_DenominationDay", this._parent.Culture);
                }
            }

            /// <summary>
            ///     {0} days.
            /// </summary>
            public string BrokersResultsPane_Time_DenominationDays
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("BrokersResultsPane_Time_DenominationDays", this._parent.Culture);
                }
            }

            /// <summary>
            ///     {0} hour.
            /// </summary>
            public string BrokersResultsPane_Time_DenominationHour
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("BrokersResultsPane_Time_DenominationHour", this._parent.Culture);
                }
            }

            /// <summary>
            ///     {0} hours.
            /// </summary>
            public string BrokersResultsPane_Time_DenominationHours
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("BrokersResultsPane_Time_DenominationHours", this._parent.Culture);
                }
            }

            /// <summary>
            ///     {0} minute.
            /// </summary>
            public string BrokersResultsPane_Time_DenominationMinute
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("BrokersResultsPane_Time_DenominationMinute", this._parent.Culture);
                }
            }

            /// <summary>
            ///     {0} minutes.
            /// </summary>
            public string BrokersResultsPane_Time_DenominationMinutes
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("BrokersResultsPane_Time_DenominationMinutes", this._parent.Culture);
                }
            }

            /// <summary>
            ///     {0} day ago.
            /// </summary>
            public string BrokersResultsPane_TimeAgo_DenominationDay
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("BrokersResultsPane_TimeAgo_DenominationDay", this._parent.Culture);
                }
            }

            /// <summary>
            ///     {0} days ago.
            /// </summary>
            public string BrokersResultsPane_TimeAgo_DenominationDays
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("BrokersResultsPane_TimeAgo_DenominationDays", this._parent.Culture);
                }
            }

            /// <summary>
            ///     {0} hour ago.
            /// </summary>
            public string BrokersResultsPane_TimeAgo_DenominationHour
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("BrokersResultsPane_TimeAgo_DenominationHour", this._parent.Culture);
                }
            }

            /// <summary>
            ///     {0} hours ago.
            /// </summary>
            public string BrokersResultsPane_TimeAgo_DenominationHours
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("BrokersResultsPane_TimeAgo_DenominationHours", this._parent.Culture);
                }
            }

            /// <summary>
            ///     {0} minute ago.
            /// </summary>
            public string BrokersResultsPane_TimeAgo_DenominationMinute
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("BrokersResultsPane_TimeAgo_DenominationMinute", this._parent.Culture);
                }
            }

            /// <summary>
            ///     {0} minutes ago.
            /// </summary>
            public string BrokersResultsPane_TimeAgo_DenominationMinutes
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("BrokersResultsPane_TimeAgo_DenominationMinutes", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     Logon failed..
            /// </summary>
            public string CredentialsService_LogonFailed
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("CredentialsService_LogonFailed", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     The column header {0} is missing from the CSV file header..
            /// </summary>
            public string Error_MissingCsvColumnHeader
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("Error_MissingCsvColumnHeader", this._parent.Culture);
                }
            }
            
            /// <summary>
            ///     The column headers {0} and {1} are mutually exclusive and should not appear together in the CSV file header..
            /// </summary>
            public string Error_MutuallyExclusiveCsvColumnHeaders
            {
                get
                {
                    return CommonResourcesInstance.ResourceManager.GetString("Error_MutuallyExclusiveCsvColumnHeaders", this._parent.Culture);
                }
            }
        }
    }
}
