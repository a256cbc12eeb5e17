/*
 * Declares managed bindings for two COM classes, one marked as an ActiveX control and one not, so
 * .NET code can create them by class ID and call their members through the runtime's COM interop
 * layer. Every member is extern with InternalCall, so the runtime forwards each call to the COM
 * object instead of running managed code. Calls on IContentMgrCtrl go through its vtable in
 * declaration order, while _DContentMgr is dispatch-only and is resolved by DispId. Each of the
 * two sealed sink helpers implements an event interface and carries a cookie field that outside
 * code can read and write.
 */
namespace ContentMgrLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System;

    /// <summary>
    /// ClassInterfaceType.None stops the runtime from exposing an automatic class interface, so COM
    /// sees this object only through the event interface it implements; FHidden keeps it out of
    /// type-library browsers.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _IContentMgrCtrlEvents_SinkHelper : _IContentMgrCtrlEvents
    {
        /// <summary>
        /// Public so code outside the class can store a value here and read it back; nothing in
        /// this class changes it after construction.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Internal, so only code in this assembly can create a sink, and the cookie always starts
        /// at zero.
        /// </summary>
        internal _IContentMgrCtrlEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
        }
    }

    /// <summary>
    /// Same shape as the sink above, but it implements the dispatch event interface that
    /// ContentMgrClass names as its source.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _DContentMgrEvents_SinkHelper : _DContentMgrEvents
    {
        public int m_dwCookie;

        internal _DContentMgrEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
        }
    }

    /// <summary>
    /// Creating this class with new asks COM for the object registered under this class ID.
    /// ComSourceInterfaces takes event interface names separated by null characters and ended by a
    /// double null; here it names exactly one. FControl marks the class as an ActiveX control.
    /// </summary>
    [ComImport, Guid("103428CE-F35B-49C4-8011-4AC48EAE8097"), TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl), ComSourceInterfaces("ContentMgrLib._DContentMgrEvents\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class ContentMgrClass : _DContentMgr, ContentMgr, _DContentMgrEvents_Event
    {
        /// <summary>
        /// -552 is the stock OLE dispatch ID for an about box. Because PreserveSig is combined with
        /// a void return, a failing HRESULT is dropped instead of being raised as an exception.
        /// </summary>
        [DispId(-552), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AboutBox();
    }

    /// <summary>
    /// Not marked as a control, unlike ContentMgrClass. Each DispId here must equal the one on the
    /// matching IContentMgrCtrl member, since both describe the same native method.
    /// </summary>
    [ComImport, Guid("427E0ED6-638A-45C3-A424-5FED97010180"), TypeLibType(TypeLibTypeFlags.FCanCreate), ComSourceInterfaces("ContentMgrLib._IContentMgrCtrlEvents\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class ContentMgrCtrlClass : IContentMgrCtrl, ContentMgrCtrl, _IContentMgrCtrlEvents_Event
    {
        /// <summary>
        /// Like every member below that lacks PreserveSig, a failing HRESULT surfaces as a
        /// COMException, and the int returned is the method's out-retval value, not the HRESULT.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int Initialize([In] ref int hWnd);

        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Uninit();

        /// <summary>
        /// Strings cross the boundary as BSTRs, and in COM interop the bool is marshaled as a
        /// VARIANT_BOOL by default.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int ChoiceDev([In, MarshalAs(UnmanagedType.BStr)] string bstrSerial, [In] bool pVal);

        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetPowerStatus(out int nPower);

        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int Register([In, MarshalAs(UnmanagedType.BStr)] string bstrEMail, [In, MarshalAs(UnmanagedType.BStr)] string bstrPassword);

        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int SetLang([In, MarshalAs(UnmanagedType.BStr)] string bstrLang);

        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetFirmwareVer(out double dVer);

        /// <summary>
        /// The out VARIANT is unwrapped to whatever managed value it carries, so callers must check
        /// the type and cast the object; the same holds for every vArray output below.
        /// </summary>
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetUpdateContentInfo([MarshalAs(UnmanagedType.Struct)] out object vArray);

        /// <summary>
        /// The marshaler converts the returned BSTR to a managed string and frees the native copy.
        /// </summary>
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetMapPath([MarshalAs(UnmanagedType.BStr)] out string bstrMapPath);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
        public virtual extern int SaveBackup([In, MarshalAs(UnmanagedType.BStr)] string bstrFileName);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        public virtual extern int RestoreBackup([In, MarshalAs(UnmanagedType.BStr)] string bstrFileName);

        [DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int AuthorizeFeature([In, MarshalAs(UnmanagedType.BStr)] string bstrUnlock);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        public virtual extern int GetUpdateCGInfo([MarshalAs(UnmanagedType.Struct)] out object vArray);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(14)]
        public virtual extern int GetUpdatePNDInfo([In, MarshalAs(UnmanagedType.BStr)] string bstrSerial, [MarshalAs(UnmanagedType.Struct)] out object vArray);

        [DispId(15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int ActiveDownload([In, MarshalAs(UnmanagedType.BStr)] string bstrSerial);

        /// <summary>
        /// 0x10 is 16, continuing after 15; 0x11 to 0x13 are 17 to 19, so the DispIds run from 1 to
        /// 20 without gaps. The port is passed as a string, not a number.
        /// </summary>
        [DispId(0x10), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int SetHTTPProxy([In] bool bUseProxy, [In, MarshalAs(UnmanagedType.BStr)] string bstrServer, [In, MarshalAs(UnmanagedType.BStr)] string bstrPort, [In, MarshalAs(UnmanagedType.BStr)] string bstrUser, [In, MarshalAs(UnmanagedType.BStr)] string bstrPassword);

        [DispId(0x11), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int CancelUpdates();

        [DispId(0x12), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int Logout();

        [DispId(0x13), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetUnlocksInfo([MarshalAs(UnmanagedType.Struct)] out object vArray);

        [DispId(20), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetUpdateOpenContentInfo([In, MarshalAs(UnmanagedType.BStr)] string bstrSerial, [MarshalAs(UnmanagedType.Struct)] out object vArray);
    }

    /// <summary>
    /// No InterfaceType attribute is given, so the runtime treats this interface as dual and calls
    /// through the vtable. Slot order follows declaration order, so members must not be reordered,
    /// inserted or removed, or calls would reach the wrong native method.
    /// </summary>
    [ComImport, Guid("CD1B45A4-2DF6-40D4-9674-773B4A2A3A13"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IContentMgrCtrl
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        int Initialize([In] ref int hWnd);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void Uninit();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        int ChoiceDev([In, MarshalAs(UnmanagedType.BStr)] string bstrSerial, [In] bool pVal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        int GetPowerStatus(out int nPower);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
        int Register([In, MarshalAs(UnmanagedType.BStr)] string bstrEMail, [In, MarshalAs(UnmanagedType.BStr)] string bstrPassword);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        int SetLang([In, MarshalAs(UnmanagedType.BStr)] string bstrLang);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        int GetFirmwareVer(out double dVer);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
        int GetUpdateContentInfo([MarshalAs(UnmanagedType.Struct)] out object vArray);
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall)]
        int GetMapPath([MarshalAs(UnmanagedType.BStr)] out string bstrMapPath);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
        int SaveBackup([In, MarshalAs(UnmanagedType.BStr)] string bstrFileName);
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        int RestoreBackup([In, MarshalAs(UnmanagedType.BStr)] string bstrFileName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        int AuthorizeFeature([In, MarshalAs(UnmanagedType.BStr)] string bstrUnlock);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        int GetUpdateCGInfo([MarshalAs(UnmanagedType.Struct)] out object vArray);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(14)]
        int GetUpdatePNDInfo([In, MarshalAs(UnmanagedType.BStr)] string bstrSerial, [MarshalAs(UnmanagedType.Struct)] out object vArray);
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall)]
        int ActiveDownload([In, MarshalAs(UnmanagedType.BStr)] string bstrSerial);
        [DispId(0x10), MethodImpl(MethodImplOptions.InternalCall)]
        int SetHTTPProxy([In] bool bUseProxy, [In, MarshalAs(UnmanagedType.BStr)] string bstrServer, [In, MarshalAs(UnmanagedType.BStr)] string bstrPort, [In, MarshalAs(UnmanagedType.BStr)] string bstrUser, [In, MarshalAs(UnmanagedType.BStr)] string bstrPassword);
        [DispId(0x11), MethodImpl(MethodImplOptions.InternalCall)]
        int CancelUpdates();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)]
        int Logout();
        [DispId(0x13), MethodImpl(MethodImplOptions.InternalCall)]
        int GetUnlocksInfo([MarshalAs(UnmanagedType.Struct)] out object vArray);
        [DispId(20), MethodImpl(MethodImplOptions.InternalCall)]
        int GetUpdateOpenContentInfo([In, MarshalAs(UnmanagedType.BStr)] string bstrSerial, [MarshalAs(UnmanagedType.Struct)] out object vArray);
    }

    /// <summary>
    /// Dispatch-only: every call goes through IDispatch::Invoke using the DispId, so member order
    /// does not matter, but each DispId must match the one the COM object defines.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("1FA7911B-FEAB-4944-8C73-9A17F79036CB")]
    public interface _DContentMgr
    {
        [DispId(-552), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void AboutBox();
    }
}
