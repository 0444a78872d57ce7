/*
 * Serializable RSS enums; each begins with Empty and NotSupported before the concrete protocols or
 * versions.
 */
using System;

namespace Rss
{
    [Serializable]
    public enum RssCloudProtocol
    {
        Empty,
        NotSupported,
        XmlRpc,
        Soap,
        HttpPost
    }

    [Serializable]
    public enum RssVersion
    {
        Empty,
        NotSupported,
        RSS090,
        RSS091,
        RSS092,
        RSS10,
        RSS20
    }
}
