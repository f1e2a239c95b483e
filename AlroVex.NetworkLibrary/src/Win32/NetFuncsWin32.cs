using System;

namespace AlroVex.NetworkLibrary.Win32
{
    #region ENUM

    /// <summary>
    /// ErrorCodes returned from the Win32 API functions
    /// </summary>
    public enum ErrorCodes
    {
        /// <summary>
        /// Values match the Win32 result codes; 259 signals that enumeration has run out of
        /// entries.
        /// </summary>
        NO_ERROR = 0,
        ERROR_NO_MORE_ITEMS = 259
    } ;
    
    /// <summary>
    /// Scope identifiers used when enumerating resources.
    /// </summary>
    public enum ResourceScope
    {
        /// <summary>
        /// The values are passed to Win32 as they stand, so they must not be renumbered.
        /// </summary>
        RESOURCE_CONNECTED = 0x00000001,
        RESOURCE_GLOBALNET = 0x00000002,
        RESOURCE_REMEMBERED = 0x00000003,
        RESOURCE_RECENT = 0x00000004,
        RESOURCE_CONTEXT = 0x00000005
    }

    /// <summary>
    /// Type identifiers when enumerating resources.
    /// </summary>
    public enum ResourceType
    {
        RESOURCETYPE_ANY = 0x00000000,
        RESOURCETYPE_DISK = 0x00000001,
        RESOURCETYPE_PRINT = 0x00000002,
        RESOURCETYPE_RESERVED = 0x00000008
    }

    /// <summary>
    /// Usage flags that are combined with the type of 
    /// resource to be enumerated.
    /// </summary>
    public enum ResourceUsage
    {
        RESOURCEUSAGE_CONNECTABLE = 0x00000001,
        RESOURCEUSAGE_CONTAINER = 0x00000002,
        RESOURCEUSAGE_NOLOCALDEVICE = 0x00000004,
        RESOURCEUSAGE_SIBLING = 0x00000008,
        RESOURCEUSAGE_ATTACHED = 0x00000010,
        /// <summary>
        /// ALL is CONNECTABLE, CONTAINER and ATTACHED combined: 0x01 | 0x02 | 0x10 = 0x13.
        /// </summary>
        RESOURCEUSAGE_ALL = 0x00000013
    }

    /// <summary>
    /// Describes how the resource should be displayed.
    /// </summary>
    public enum ResourceDisplayType
    {
        /// <summary>
        /// Display types are sequential codes, not flags, so they must not be combined.
        /// </summary>
        RESOURCEDISPLAYTYPE_GENERIC = 0x00000,
        RESOURCEDISPLAYTYPE_DOMAIN = 0x00001,
        RESOURCEDISPLAYTYPE_SERVER = 0x00002,
        RESOURCEDISPLAYTYPE_SHARE = 0x00003,
        RESOURCEDISPLAYTYPE_FILE = 0x00004,
        RESOURCEDISPLAYTYPE_GROUP = 0x00005,
        RESOURCEDISPLAYTYPE_NETWORK = 0x00006,
        RESOURCEDISPLAYTYPE_ROOT = 0x00007,
        RESOURCEDISPLAYTYPE_SHAREADMIN = 0x00008,
        RESOURCEDISPLAYTYPE_DIRECTORY = 0x00009,
        RESOURCEDISPLAYTYPE_TREE = 0x0000a,
        RESOURCEDISPLAYTYPE_NDSCONTAINER = 0x0000b
    }

    #endregion  

}
