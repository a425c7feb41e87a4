using System;
using Microsoft.Win32.SafeHandles;
using System.Security.Authentication;
using System.Runtime.ConstrainedExecution;
using System.Security.Principal;

namespace Obrotro.Console.Common.Services
{
    /// <summary>
    /// Interface that describes service to handle user credentials 
    /// such as enabling and disabling impersonation mode of application.
    /// </summary>
    public interface ICredentialsService
    {
        /// <summary>
        /// Starts impersonating user specified in the credentials.
        /// </summary>
        /// <param name="credentials">Credentials of the user to start impersonating.</param>
        /// <returns>Impersonation model that stores information about context during impersonation.</returns>
        ImpersonationModel StartImpersonatingUser(UserCredentials credentials);


        /// <summary>
        /// Stops impersonating current user.
        /// </summary>
        /// <param name="impersonationModel">Impersonation model to restore context.</param>
        void StopImpersonatingUser(ImpersonationModel impersonationModel);
    }
}
