/*
 * Drives TaasWebServiceClient end to end from four arguments. The legal-terms reply is scanned for
 * its version number, which is sent back to agree. A key is created and its value scraped from the
 * reply. A TaasUploadClient built with that key and the user's auth cookies then uploads the file,
 * while the main thread polls its status every 50 ms and prints each change.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using TaasWebServiceClient;

namespace TaasExample
{
    /// <summary>
    /// Logs in to the upload site, accepts its legal terms, creates a key and uploads one file with it.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("Usage: TaasExample <site, ending with /> <user> <password> <file>");
                return 1;
            }
            TaasUserInfo user = new TaasUserInfo(args[0], args[1], args[2], null);
            Console.WriteLine("Logged in as " + args[1]);

            string msg;
            user.GetLegalTerm("json", out msg);
            Console.WriteLine("Terms: " + msg);
            // Without a "version": N in the reply, Groups[1].Value is empty and int.Parse throws
            // FormatException, which ends the program unhandled.
            int version = int.Parse(Regex.Match(msg, "\"version\": (\\d+)").Groups[1].Value);
            user.SetLegalAgreed(true, version, "json", out msg);
            Console.WriteLine("Agreed to version " + version + ": " + msg);

            user.CreateKey("example", out msg);
            Console.WriteLine("Key: " + msg);
            // An unmatched reply leaves key as an empty string, which is still passed on to the
            // upload client.
            string key = Regex.Match(msg, "\"key\": \"(\\w+)\"").Groups[1].Value;

            using (TaasUploadClient upload = new TaasUploadClient(args[0], key, user.GetAuthCookies(), "12345678", args[3], "TaasExample", "Example upload"))
            {
                Console.WriteLine("Uploading " + upload.GetFileName() + " (" + upload.GetFileSize() + ")");
                upload.Go();
                string last = null;
                while (last != "Uploaded")
                {
                    string status = upload.GetStatus();
                    if (status != last)
                    {
                        Console.WriteLine(status + " " + (int)upload.GetProgress() + "% " + upload.GetSpeed());
                        last = status;
                    }
                    // An error ends the program only while CanGo is also true; otherwise polling
                    // goes on until the status reads Uploaded.
                    if (upload.IsError() && upload.CanGo())
                    {
                        Console.WriteLine("Failed: " + upload.GetErrorMessage());
                        return 2;
                    }
                    Thread.Sleep(50);
                }
                Console.WriteLine("Done in " + upload.GetElapsedTime());
            }
            return 0;
        }
    }
}
