/*
 * Contract for sending a syslog message, with the caller supplying the serializer that formats it.
 */
using SyslogNet.Client.Serialization;
namespace SyslogNet.Client.Transport
{
    public interface ISyslogMessageSender
    {
        void Send(SyslogMessage message, ISyslogMessageSerializer serializer);
    }
}
