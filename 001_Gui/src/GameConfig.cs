/*
 * Holds runtime settings for logging, guest login overrides, statistics and conversion reporting,
 * the binary protocol and the server node, all as plain settable values.
 */
using System.Collections.Generic;

public sealed class GameConfig
{
    public string Config { get; set; }

    public bool LogDebugEnabled { get; set; }

    public bool LogInfoEnabled { get; set; }

    public bool LogWarningEnabled { get; set; }

    public string GuestUsernameOverride { get; set; }

    public string GuestPasswordOverride { get; set; }

    public string StatisticsApplicationKey { get; set; }

    public string StatisticsApplicationSecret { get; set; }

    public int StatisticsQueueSize { get; set; }

    public int StatisticsFlushTimer { get; set; }

    public string StatisticsBannerServer { get; set; }

    public string StatisticsShareUrlFormat { get; set; }

    /// <summary>
    /// A public field rather than a property, starting as an empty list.
    /// </summary>
    public List<string> StatisticsServers = new List<string>();

    public string ConversionApplicationKey { get; set; }
    public string ConversionApplicationSecret { get; set; }
    public string ConversionServer { get; set; }

    bool _binaryProtocolEnabled = false;

    public bool BinaryProtocolEnabled
    {
        get { return _binaryProtocolEnabled; }
        // Setting the flag also writes it to SmartFoxClient.BinaryProtocolEnabled, so the client
        // library follows this value; the getter returns only the local copy.
        set { SmartFoxClientAPI.SmartFoxClient.BinaryProtocolEnabled = _binaryProtocolEnabled = value; }
    }

    int _serverNode = -1;
    public int serverNode
    {
        get { return _serverNode; }
        set { _serverNode = value; }
    }
 }
