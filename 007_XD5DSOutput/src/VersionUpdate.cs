/*
 * Fetches a remote XML version file and compares the newest published version with the running
 * program's. The element named XDDBDiag.exe supplies the version attribute and ArticleUrl supplies
 * the link. Both values are left on the public fields, where "NA" and -1 mean they were not found.
 */
using System;
using System.Xml;

namespace XD5DSOutput
{
    class VersionUpdate
    {

        public double latestversion;
        public string updateurl;


        public VersionUpdate()
        {
            this.latestversion = -1;
            this.updateurl = "NA";
        }


        public bool IsCurrentVersion(double programversion)
        {

            string urlElementInnerText = "NA";
            XmlTextReader reader = null;

            try
            {

                string version = "";
                reader = new XmlTextReader("https://updates.example/tools/XDDbDiag/version.xml");
                reader.DtdProcessing = DtdProcessing.Ignore;

                // ReadElementString already moves past the URL element, so Read is called only in
                // the other branch to avoid skipping a node.
                while (!reader.EOF)
                {

                    if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == "XDDBDiag.exe")
                    {

                        version = reader.GetAttribute("version");
                        this.latestversion = Convert.ToDouble(version, System.Globalization.CultureInfo.InvariantCulture);


                    }

                    if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == "ArticleUrl")
                    {

                        urlElementInnerText = reader.ReadElementString();

                        this.updateurl = urlElementInnerText;
                    }
                    else
                    {
                        reader.Read();
                    }
                }

                // With no version element, latestversion stays -1, so any program version counts
                // as current.
                if (programversion < this.latestversion)
                {

                    return false;
                }

                return true;

            }
            catch (Exception ex)
            {
                // Network or parse failures report "not current" with updateurl reset to "NA",
                // which VerCheck shows as unable to check.
                Console.WriteLine("UpdateVersion Error {0}", ex.Message);
                this.updateurl = "NA";
                return false;
            }
            finally
            {
                if (reader != null) reader.Close();
            }


        }


    }
}
