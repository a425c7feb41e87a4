/*
 * Holds an Active Directory account's names and SID as string properties kept in its PropertyBag.
 * A setter raises PropertyChanged only when the value changes, and a property never set reads as
 * null.
 */
namespace Obrotro.Console.Common
{
    /// <summary>
    /// An Active Directory account (user or machine) by its names and SID.
    /// </summary>
    public class ADAccountModel : ModelBase
    {
        public string SamName
        {
            // The bag's key is the calling property's name, so renaming a property changes where
            // its value is stored.
            get { return PropertyBag.GetAuto<string>(); }
            set { PropertyBag.SetAuto(value); }
        }

        public string DisplayName
        {
            get { return PropertyBag.GetAuto<string>(); }
            set { PropertyBag.SetAuto(value); }
        }

        public string Sid
        {
            get { return PropertyBag.GetAuto<string>(); }
            set { PropertyBag.SetAuto(value); }
        }

        public string DnsName
        {
            get { return PropertyBag.GetAuto<string>(); }
            set { PropertyBag.SetAuto(value); }
        }
    }
}
