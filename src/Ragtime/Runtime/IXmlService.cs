using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Ragtime.Runtime
{
    /// <summary>
    /// A class marked [XmlService(path)] implements this: it reads the POSTed XML from the request
    /// stream and writes its XML answer to the response stream.
    /// </summary>
    public interface IXmlService
    {
        Task ProcessRequest(Uri address, IPAddress? remoteIpAddress, Stream request, Stream response);
    }
}
