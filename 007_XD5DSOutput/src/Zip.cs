/*
 * Adds single files to a zip archive through the System.IO.Packaging API, creating the archive if
 * it does not exist. Each call opens the package, replaces any part with the same name, copies the
 * file's bytes in and closes the package again. Errors are printed and swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;  // For Package.

namespace XD5DSOutput
{
    class Zip
    {

        const long BUFFER_SIZE = 4096;


        private void CopyStream(FileStream inputStream, Stream outputStream)
        {

            try
            {

                // The buffer is capped at 4096 bytes: a 10,000-byte file is copied in reads of
                // 4096, 4096 and 1808 bytes, and an empty file gets a zero-length buffer and
                // copies nothing.
                long bufferSize = inputStream.Length < BUFFER_SIZE ? inputStream.Length : BUFFER_SIZE;
                byte[] buffer = new byte[bufferSize];

                int bytesRead = 0;
                long bytesWritten = 0;
                while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    outputStream.Write(buffer, 0, bytesRead);
                    bytesWritten += bufferSize;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

        }

        public void AddFileToZip(string zipFilename, string fileToAdd)
        {

            string destFilename = null;

            try
            {

                using (Package zip = System.IO.Packaging.Package.Open(zipFilename, FileMode.OpenOrCreate))
                {
                    string strDirectory = Path.GetDirectoryName(zipFilename);



                    // For a file in the working directory and an archive name without a folder,
                    // both directory names are empty, so the part name becomes ".\" plus the file
                    // name.
                    destFilename = "." + Path.GetDirectoryName(fileToAdd).Remove(0, strDirectory.Length) + "\\" + Path.GetFileName(fileToAdd);


                    Uri uri = PackUriHelper.CreatePartUri(new Uri(destFilename, UriKind.Relative));

                    // Deleting an existing part first lets repeated runs replace a file's content
                    // in the archive rather than fail on a duplicate part.
                    if (zip.PartExists(uri))
                    {
                        zip.DeletePart(uri);
                    }

                    PackagePart part = zip.CreatePart(uri, "", CompressionOption.Normal);
                    using (FileStream fileStream = new FileStream(fileToAdd, FileMode.Open, FileAccess.Read))
                    {
                        using (Stream dest = part.GetStream())
                        {
                            CopyStream(fileStream, dest);
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }


    }
}
