using System;
using System.Collections.Generic;
using System.Globalization;
using Obrotro.Console.Common.Properties;

namespace Obrotro.Console.Common
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Describes one exception, and the one that caused it, by type name only: messages may
        /// hold user or machine names, so they are left out.
        /// </summary>
        public static IList<KeyValuePair<string, string>> GetExceptionAnonymousDetails(Exception exception)
        {
            var details = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("error", string.Format(CultureInfo.CurrentCulture, CommonResources.ExceptionHelper_Exception, exception.GetType().FullName))
            };
            if (exception.InnerException != null)
            {
                details.Add(new KeyValuePair<string, string>("cause", string.Format(CultureInfo.CurrentCulture, CommonResources.ExceptionHelper_InnerException, exception.InnerException.GetType().FullName)));
            }
            return details;
        }
    }
}
