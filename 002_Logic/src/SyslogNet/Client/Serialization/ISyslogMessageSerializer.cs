/*
 * Contract for writing one syslog message in serialized form into a stream.
 */
using System.IO;
namespace SyslogNet.Client.Serialization
{
    public interface ISyslogMessageSerializer
    {
        void Serialize(SyslogMessage message, Stream stream);
    }
}
