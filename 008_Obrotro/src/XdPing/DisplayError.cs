using System;


// wraps console output of a message and its colour-coded status.

namespace XdPing
{
    public class DisplayError
    {
        /// <summary>
        /// Only codes 0 to 4 are handled. Any other value prints no status and gives an empty type
        /// string.
        /// </summary>
        public const int NOTCONFIGURED = 4;
        public const int NOMESSAGESTATUS = 3;
        public const int ERRORMESSAGE   = 2;
        public const int WARNINGMESSAGE = 1;
        public const int INFORMATIONMESSAGE = 0;

        string m_sMessage;
        int m_iType;

        public DisplayError(string sMessage, int iType)
        {
            m_sMessage = sMessage;
            m_iType = iType;
        }

        // Get Message
        public string GetMessage()
        {
            // Trim leading whitespace
            return m_sMessage.TrimStart();
        }

// Message type to be Displayed
        public void DisplayType()
        {
            // Writes the status tag on the current console line. Type 3 just ends the line with no
            // tag.
            switch (m_iType)
            {
                case NOMESSAGESTATUS: // Nothing should be displayed - Just for the flag "verbose" which will mark an display of the status
                   System.Console.WriteLine();
                    break;
                case ERRORMESSAGE: // Highlight Error In Red.
                    ShowError();
                    break;
                case WARNINGMESSAGE: // Highlight Warning in Yellow.
                    ShowWarning();
                    break;
                case INFORMATIONMESSAGE: // Default State
                    ShowOK();
                    break;
                case NOTCONFIGURED: // Not Configured
                    ShowConfigured(false);
                    break;
                default: break;
            }
        }

        // return "type of message" in a string
        public string GetTypeString()
        {
            string sTypeString = "";
            switch (m_iType)
            {
                case NOMESSAGESTATUS: // Nothing should be displayed - Just for the flag "verbose" which will mark an display of the status
                    // Types 3 and 0 share the [Information] label, so the CSV output cannot tell
                    // them apart.
                    sTypeString = "[Information]";
                    break;
                case ERRORMESSAGE: // Highlight Error In Red.
                    sTypeString = "[Error]";
                    break;
                case WARNINGMESSAGE: // Highlight Warning in Yellow.
                    sTypeString = "[Warning]";
                    break;
                case INFORMATIONMESSAGE: // Default State
                    sTypeString = "[Information]";
                    break;
                   case NOTCONFIGURED: // Not Configured
                    sTypeString = "[Not Configured]";
                    break;
                
               
            }
            return sTypeString;
        }

      

        // Statuses
        public void ShowErrorIf(bool condition)
        {
            if (condition)
                ShowError();
            else
                ShowOK(); 
            
        }

        public void ShowWarningIf(bool condition)
        {
            if (condition)
                ShowWarning();
            else
                ShowOK();
        }

        public void ShowOK()
        {
            ShowStatus("OK", ConsoleColor.Green);
        }

        public void ShowConfigured(bool condition)
        {
            string configure;
            if (condition) 
            {
                configure = "Configured";
            }
                else
            {
                configure = "Not Conigured";
            }
            ShowStatus(configure, ConsoleColor.Green);
        }

        public void ShowWarning()
        {
            ShowStatus("WARNING", ConsoleColor.Yellow);
        }

        public void ShowError()
        {
            ShowStatus("ERROR", ConsoleColor.Red);
        }

        /// <summary>
        /// The old colour is restored right after the text, so only the status word is coloured.
        /// For example, " [OK]" shows OK in green.
        /// </summary>
        public void ShowStatus(string text, ConsoleColor color)
        {
            Console.Write(" [");

            ConsoleColor oldColor = System.Console.ForegroundColor;
            Console.ForegroundColor = color;
            Console.Write(text);
            Console.ForegroundColor = oldColor;

            Console.WriteLine("]");
        }

        public string GetMessageCSV()
        {
            // Uses the untrimmed message, unlike GetMessage.
            return GetTypeString() + "," + m_sMessage;
        }

        public void Heading()
        {
            Console.WriteLine("--------------------------------------------------------------------");
            Console.WriteLine("{0}::", m_sMessage);
        }
   
    }

}
