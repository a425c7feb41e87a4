using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.ServiceProcess;

namespace Obrotro.Cds.ADSupport
{
}
