/*
 * Defines the four MxLog severity levels, from Info up to Fatal.
 */
namespace CmTray
{
    internal enum MxLogLevel
    {
        Info,
        Warning, 
        Error, 
        Fatal, 
    };
}
