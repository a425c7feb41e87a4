using System;
using System.Collections.Generic;

namespace Obrotro.Cds.ADSupport
{
    /// <summary>
    /// Class that encapsulates all the information about the metrics of a controller
    /// </summary>
    [Serializable]
    public class ADControllerInfo
    {
        /// <summary>
        /// Empty constructor.
        /// </summary>
        public ADControllerInfo()  : this("", "", null) {}
        /// <summary>
        /// The default constructor passes null endpoint info, which this constructor skips, so the
        /// list starts empty.
        /// </summary>
        private String controllerName;
        private String controllerDNS;
        /// <summary>
        /// No constructor sets this field, so it stays null until it is assigned.
        /// </summary>
        private String controllerDN;
        /// <summary>
        /// Created here so the list is never null. There is no setter, so callers fill it through
        /// the getter.
        /// </summary>
        private List<RegistrarEndpointInfo> controllerRegistrarInfo = new List<RegistrarEndpointInfo>();

        /// <summary>
        /// Creates controller info.
        /// </summary>
        /// <param name="inControllerName">Controller name</param>
        /// <param name="inControllerDNS">Controller DNS host name</param>
        /// <param name="registrarInfo">Registrar end point info</param>
        public ADControllerInfo(String inControllerName, String inControllerDNS, IList<RegistrarEndpointInfo> registrarInfo)
        {
            controllerName = inControllerName;
            controllerDNS = inControllerDNS;
            if (registrarInfo != null)
            {
                this.controllerRegistrarInfo.AddRange(registrarInfo);
            }
        }

        public String ControllerName
        {
            get { return controllerName; }
            set { controllerName = value; }
        }

        public String ControllerDns
        {
            get { return controllerDNS; }
            set { controllerDNS = value; }
        }

        public String ControllerDN
        {
            get { return controllerDN; }
            set { controllerDN = value; }
        }

        public List<RegistrarEndpointInfo> ControllerRegistrarInfo
        {
            get
            {
                return this.controllerRegistrarInfo;
            }
        }
    }
}
