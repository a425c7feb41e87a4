namespace Obrotro.Console.Common
{
    /// <summary>
    /// ModelBase is a base class for ViewModels in the console.
    /// ModelBase derives from ObjectWithPropertyBag to provide the core facilities.
    /// </summary>
    public abstract class ModelBase : ObjectWithPropertyBag
    {
        /// <summary>
        /// Protected, so only derived view models can be constructed.
        /// </summary>
        protected ModelBase()
        {
        }
    }
}
