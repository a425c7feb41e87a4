using System;
using System.Xml;

// this is an easy class to test if the program is up to date.
// it reads from a URL and checks the most up to date change and returns
// the url where to download once the program is correct.

namespace XDPing
{
    /// <summary>
    /// Reads an XML document from a URL or file path. It records the version of the element named
    /// after the application and the ArticleUrl text.
    /// </summary>
    class VersionUpdate
    {
        public Version latestversion;
        public string updateurl;
        string _sApplicationName;
        string _sUrl;

        public VersionUpdate(string sUrl, string sAppName)
        {
            _sUrl = sUrl;
            _sApplicationName = sAppName;
            // Placeholders until IsCurrentVersion reads the document. updateurl stays "NA" if no
            // ArticleUrl element is found.
            latestversion = new Version(0,0,0,0);
            updateurl = "NA";
        }
        private bool isLater(Version programversion)
        {
            // Version compares major, minor, build and revision in turn, so 1.10 is later than 1.9.
            return (latestversion > programversion);
        }

        /// <summary>
        /// Returns true only when the document names a later version than programversion. After the
        /// four caught exception types it prints the message and returns false.
        /// </summary>
        public bool IsCurrentVersion(Version programversion)
        {
            string temp = "NA";
            XmlTextReader reader = null;

            try
            {
                string verstring ="";
                reader = new XmlTextReader(_sUrl);
                // A DOCTYPE in the downloaded file is skipped, not processed.
                reader.DtdProcessing = DtdProcessing.Ignore;

                while (!reader.EOF)
                {
                    if ((reader.MoveToContent() == XmlNodeType.Element) && (reader.Name == _sApplicationName)) 
                    {
                        // we are looking for the update.xml to contain ping
                        verstring = reader.GetAttribute("version");
                        latestversion = new Version(verstring );
                    }

                    // ReadElementString already moves past the element, so Read is called only in
                    // the other branch.
                    if ((reader.MoveToContent() == XmlNodeType.Element) && (reader.Name == "ArticleUrl"))
                    {
                        temp = reader.ReadElementString();
                        updateurl = temp;
                    }
                    else
                    {
                        reader.Read();
                    }
                }

                return isLater(programversion ); 


            }

            catch (System.IO.FileNotFoundException e)
            {
                Console.WriteLine("UpdateVersion Error {0}", e.Message);
            }
            catch (System.IO.DirectoryNotFoundException ed)
            {
                Console.WriteLine("UpdateVersion Error {0}", ed.Message);
            }
            catch (System.InvalidOperationException ee)
            {
                Console.WriteLine("UpdateVersion Error {0}", ee.Message);
            }
            catch (System.UriFormatException euri)
            {
                Console.WriteLine("UpdateVersion Error {0}", euri.Message);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            return false;
        }


    }
}
