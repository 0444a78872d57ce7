/*
 * Client kinds with distinct hex values; not marked Flags, so combinations have no name.
 */
namespace Common.Network
{
    public enum ClientTypes { Unknown = 0x00000, FarUser = 0x0001, OverviewUser = 0x00004,  PortalUser = 0x00100, PDAClockUser=0x01010 }
}
