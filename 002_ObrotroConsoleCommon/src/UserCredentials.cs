/*
 * Holds a user name, an optional domain and a password, checking both inputs and splitting a
 * backslash-qualified name in the constructor; private setters keep the values fixed once it is
 * built.
 */
namespace Obrotro.Console.Common
{
    using System;
    using System.Security;
    public class UserCredentials
    {
        private string _userName;
        private string _domain;
        private SecureString _password;
        public UserCredentials(string userName, SecureString password)
        {
            if (string.IsNullOrEmpty(userName))
                throw new ArgumentNullException("userName");
            if (password == null)
                throw new ArgumentNullException("password");
            // "CORP\alice" gives Domain "CORP" and UserName "alice"; a name with no backslash, or
            // with two or more, is kept whole as UserName and Domain stays null.
            var splitUserName = userName.Split('\\');
            if (splitUserName.Length == 2)
            {
                Domain = splitUserName[0];
                UserName = splitUserName[1];
            }
            else
            {
                UserName = userName;
            }
            Password = password;
        }

        public string UserName
        {
            get { return _userName; }
            private set { _userName = value; }
        }

        public string Domain
        {
            get { return _domain; }
            private set { _domain = value; }
        }

        public SecureString Password
        {
            get { return _password; }
            private set { _password = value; }
        }
    }
}
