namespace ContentMgrLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Source dispinterface of the control. It declares no members, so the sink helpers implement
    /// none.
    /// </summary>
    [ComImport, Guid("CEEA81FF-C0D5-4951-82F6-870F1DF77B1A"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IContentMgrCtrlEvents
    {
    }

    /// <summary>
    /// Source dispinterface of the dispatch-only control, again with no members.
    /// </summary>
    [ComImport, Guid("E8502421-6BA1-40F4-96E6-A48B4FF53176"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DContentMgrEvents
    {
    }

    [ComEventInterface(typeof(_IContentMgrCtrlEvents), typeof(_IContentMgrCtrlEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface _IContentMgrCtrlEvents_Event
    {
    }

    [ComEventInterface(typeof(_DContentMgrEvents), typeof(_DContentMgrEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface _DContentMgrEvents_Event
    {
    }

    /// <summary>
    /// Coclass interface of the main control: what `new ContentMgrCtrl()` and GlobalManager.cmc
    /// are typed as.
    /// </summary>
    [ComImport, Guid("CD1B45A4-2DF6-40D4-9674-773B4A2A3A13"), CoClass(typeof(ContentMgrCtrlClass))]
    public interface ContentMgrCtrl : IContentMgrCtrl, _IContentMgrCtrlEvents_Event
    {
    }

    /// <summary>
    /// Coclass interface of the dispatch-only control.
    /// </summary>
    [ComImport, Guid("1FA7911B-FEAB-4944-8C73-9A17F79036CB"), CoClass(typeof(ContentMgrClass))]
    public interface ContentMgr : _DContentMgr, _DContentMgrEvents_Event
    {
    }
}
