/*
 * Forwards log messages over UDP to a syslog server as RFC 3164 messages, acting as one consumer
 * registered with Log. The constructors set up the sender, the serializer and a host tag. Message
 * maps the severity, prefixes the caller's type and method, and splits the text into pieces of at
 * most MAX_TEXT_LENGTH characters. For severe entries it also sends one Debug message per stack
 * frame. Any failure while sending clears the sender and serializer and removes this consumer from
 * Log, so nothing more is sent afterwards.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Reflection;

namespace Common.LogConsumers
{
    public class SyslogConsumer : Log.ILogConsumer
    {
        /// <summary>
        /// Longest text sent in one syslog message: longer message text is split into several
        /// messages, and each stack-trace line is cut to this length.
        /// </summary>
        const int MAX_TEXT_LENGTH = 200;
        SyslogNet.Client.Transport.ISyslogMessageSender sender;
        SyslogNet.Client.Serialization.ISyslogMessageSerializer serializer;
        /// <summary>
        /// Reads the server address and port from Config, using built-in defaults when they are not
        /// set.
        /// </summary>
        public SyslogConsumer()
            : this(Config.GetValue(ConfigParam.LOG_SYSLOG_IP, "192.168.10.30"), Config.GetValue(ConfigParam.LOG_SYSLOG_PORT, 514))
        {
        }
        string machineName = String.Empty;
        string appName = "mojostars";
        public SyslogConsumer(string ip, int port)
        {
            try
            {
                sender = new SyslogNet.Client.Transport.SyslogUdpSender(ip, port);
                serializer = new SyslogNet.Client.Serialization.SyslogRfc3164MessageSerializer();
                machineName = Environment.MachineName;

                if (machineName == "localhost" && Config.Platform.Android_Device)
                {
                    machineName = "android";
                }

                try
                {
                    // Appends a dash and the first IPv4 address found for this host to the tag. If
                    // the lookup fails, the error is ignored and the bare machine name is kept.
                    IPHostEntry hostEntry = Dns.GetHostEntry(Dns.GetHostName());
                    foreach (IPAddress addr in hostEntry.AddressList)
                    {
                        if (addr.AddressFamily == AddressFamily.InterNetwork)
                        {
                            machineName += "-" + addr.ToString();
                            break;
                        }
                    }
                }
                catch { }
            }
            catch (Exception e)
            {
                // A setup failure leaves sender null, so IsOptional reports true and Message sends
                // nothing.
                Log.wtf(e);
                sender = null;
                serializer = null;
                machineName = String.Empty;
            }
        }
        /// <summary>
        /// True once the sender has been cleared, either by a failed setup or by a send error.
        /// </summary>
        public bool IsOptional
        {
            get
            {
                return sender == null;
            }
        }
        public void Message(string text, Log.Severity _severity, StackTrace stack)
        {
            if (sender != null && serializer != null && !String.IsNullOrEmpty(text))
            {
                try
                {
                    // Notice is kept for any severity not listed below; DEBUG and INFO both map to
                    // Informational.
                    SyslogNet.Client.Severity severity = SyslogNet.Client.Severity.Notice;
                    switch (_severity)
                    {
                        case Log.Severity.DEBUG:
                            severity = SyslogNet.Client.Severity.Informational;
                            break;
                        case Log.Severity.INFO:
                            severity = SyslogNet.Client.Severity.Informational;
                            break;
                        case Log.Severity.WARNING:
                            severity = SyslogNet.Client.Severity.Warning;
                            break;
                        case Log.Severity.ERROR:
                            severity = SyslogNet.Client.Severity.Error;
                            break;
                    }

                    try
                    {
                        // Frame 0 gives the caller's type and method. If stack is null or the
                        // frame cannot be read, the exception is swallowed and the text is sent
                        // without the prefix.
                        MethodBase method = stack.GetFrame(0).GetMethod();
                        text = method.DeclaringType.Name + "." + method.Name + "(): " + text;
                    }
                    catch
                    {
                    }

                    // Sends consecutive slices of the text: a 450-character text goes out as
                    // messages of 200, 200 and 50 characters, each with its own timestamp.
                    for (int position = 0; position < text.Length; position += MAX_TEXT_LENGTH)
                    {
                        SyslogNet.Client.SyslogMessage m = new SyslogNet.Client.SyslogMessage(DateTimeOffset.Now, SyslogNet.Client.Facility.LocalUse0, severity, machineName, appName, text.Substring(position, Math.Min(MAX_TEXT_LENGTH, text.Length - position)));
                        sender.Send(m, serializer);
                    }

                    // Only levels more severe than Informational (Warning, Error or the Notice
                    // default) also send the trace, one Debug message per frame.
                    if (severity < SyslogNet.Client.Severity.Informational && stack != null)
                    {
                        for (int position = 0; position < stack.FrameCount; position++)
                        {
                            SyslogNet.Client.SyslogMessage m;
                            try
                            {
                                StackFrame frame = stack.GetFrame(position);
                                text = "TRACE(" + position + ")->" + frame.GetMethod().ToString() + " " + frame.GetFileName() + "#" + frame.GetFileLineNumber().ToString();
                                if (text.Length > MAX_TEXT_LENGTH)
                                    text = text.Substring(0, MAX_TEXT_LENGTH);

                                m = new SyslogNet.Client.SyslogMessage(DateTimeOffset.Now, SyslogNet.Client.Facility.LocalUse0, SyslogNet.Client.Severity.Debug, machineName, appName, text);
                            }
                            catch
                            {
                                // A frame that cannot be read is skipped, and the remaining frames
                                // are still sent.
                                continue;
                            }
                            sender.Send(m, serializer);
                        }
                    }
                }
                catch(Exception e)
                {
                    // Any send failure disables this consumer permanently: sender and serializer
                    // are cleared and it is removed from Log before the error is reported.
                    sender = null;
                    serializer = null;
                    Log.RemoveConsumer(this);
                    Log.wtf("EXCEPTION HAPPENED WHILE SEND MESSAGE, SYSLOG WILL BE DISABLED", e);
                }
            }
        }
    }
}
