using System;
using System.Collections.Generic;

namespace Obrotro.Cds.ADSupport
{
  #region ADSupport

    /// <summary>
    /// Provides access to AD Support Functions
    /// </summary>
    public static class ADSupport
    {
    /// <summary>
        /// Creates new provider object.
        /// </summary>
        /// <returns></returns>
        public static IADSupportProvider CreateProvider()
        {
            // Each call returns a new provider; nothing is cached or shared.
            return new ADProvider();
        }

    }

    #endregion ADSupport

	/// <summary>
	/// <c>IADSupportProvider</c> represents a class enabling AD farm discovery.
	/// </summary>
	public interface IADSupportProvider : IDisposable
	{
        /// <summary>
        /// In ADProvider a null or empty guid throws, a failed lookup returns null, and the
        /// provider keeps the returned farm and disposes it in its own Dispose.
        /// </summary>
        IADFarm FindFarmByGuid(string farmGuid);
	}

	/// <summary>
	/// Represents an error code
	/// </summary>
	public enum ADSupportError
	{
		/// <summary>
		/// Unknown error code
		/// </summary>
		Unknown,

		/// <summary>
		/// Invalid base OU error
		/// </summary>
		InvalidBaseOU,

		/// <summary>
		/// AnActive Directory timeout error
		/// </summary>
		ADTimeout,

		/// <summary>
		/// Invalid operation error
		/// </summary>
		InvalidOperation,

		/// <summary>
		/// Invalid base OU specification error
		/// </summary>
		InvalidBaseOUStructure,

		/// <summary>
		/// Failed to publish service connection point
		/// </summary>
		FailedToPublishScp,

		/// <summary>
		/// Failed to remove service connection point
		/// </summary>
		FailedToRemoveScp,

		/// <summary>
		/// Failed to update the SCP
		/// </summary>
		FailedToUpdateScp,

		/// <summary>
		/// Failed to get attributes for the object
		/// </summary>
		FailedToGetAttributes,

		/// <summary>
		/// Failed to add the controller to the servers group
		/// </summary>
		FailedToAddControllerToServersGroup,

		/// <summary>
		/// Failed to find object by its object GUID
		/// </summary>
		FailedToFindObjectGuid,

		/// <summary>
		/// Failed to find object by its SID
		/// </summary>
		FailedToFindObjectSid,

		/// <summary>
		/// Failed to find object by its DN
		/// </summary>
		FailedToFindObjectDN,
	}

	/// <summary>
	/// Disposable, so whoever owns the farm must release it.
	/// </summary>
	public interface IADFarm : IDisposable
	{
		IList<ADControllerInfo> FindControllers();
	}
}
