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
}
