namespace CmTray
{
    /// <summary>
    /// Status codes that the ContentMgr control returns from its calls.
    /// </summary>
    public static class CMErrorCode
    {
        public const int ERR_NOERROR = 0;
    }
}
