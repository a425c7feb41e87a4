using System;

namespace Obrotro.Cds.ADSupport
{
    /// <summary>
    /// Registrar endpoint info.
    /// Default Constructor required for xml serialization
    /// </summary>
    [Serializable]
    public class RegistrarEndpointInfo
    {
        /// <summary>
        /// The default constructor sets all three to empty strings, never null. XmlSerializer uses
        /// that constructor before setting each public property.
        /// </summary>
        private String address;

        private String binding;

        private String contract;

        /// <summary>
        /// Default contructor
        /// </summary>
        public RegistrarEndpointInfo()
        {
            this.address = String.Empty;
            this.binding = String.Empty;
            this.contract = String.Empty;
        }

        /// <summary>
        /// Create registrar endpoint info.
        /// </summary>
        /// <param name="inAddress">Address</param>
        /// <param name="inBinding">Binding</param>
        /// <param name="inContract">Contract</param>
        public RegistrarEndpointInfo(String inAddress, String inBinding, String inContract)
        {
            // Values are stored as given, so this constructor can leave fields null.
            this.address = inAddress;
            this.binding = inBinding;
            this.contract = inContract;
        }

        /// <summary>
        /// Get or set the beginning of scp ldap path information.
        /// </summary>
        /// <value>Address</value>
        public String Address
        {
            get { return this.address; }
            set { this.address = value; }
        }

        /// <summary>
        /// Get or set the binding information of scp.
        /// </summary>
        /// <value>Binding.</value>
        public String Binding
        {
            get { return this.binding; }
            set { this.binding = value; }
        }

        /// <summary>
        /// Get or set the contract of scp.
        /// </summary>
        /// <value>Contract</value>
        public String Contract
        {
            get { return this.contract; }
            set { this.contract = value; }
        }
    }
}
