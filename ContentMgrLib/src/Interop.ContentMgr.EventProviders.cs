/*
 * Two sealed COM event providers, one for each event interface, each attach to a COM object's
 * connection point. The constructor keeps the object as a connection point container. Init must
 * run after it, because Init asks that container for the connection point matching a 16-byte
 * interface GUID and starts an empty sink list. The two classes differ only in the interface and
 * the GUID they use.
 */
namespace ContentMgrLib {
    /// <summary>
    ///EventProvider implementation for ContentMgrLib._IContentMgrCtrlEvents
    ///</summary>
    internal sealed partial class _IContentMgrCtrlEvents_EventProvider : global::ContentMgrLib._IContentMgrCtrlEvents_Event, global::System.IDisposable {
        
        /// <summary>
        /// Set only by the constructor; Init reads it, so Init fails if this is null.
        /// </summary>
        private global::System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Replaced with a new empty list on every Init call, so a repeated Init drops any entries
        /// held before.
        /// </summary>
        private global::System.Collections.ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// Stays null until Init runs.
        /// </summary>
        private global::System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        private void Init() {
            global::System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = default(global::System.Runtime.InteropServices.ComTypes.IConnectionPoint);
            global::System.Guid g;
            // The array must hold exactly 16 bytes, or the Guid constructor throws
            // ArgumentException.
            byte[] g_bytes = new byte[] {
                    ((byte)(255)),
                    ((byte)(129)),
                    ((byte)(234)),
                    ((byte)(206)),
                    ((byte)(213)),
                    ((byte)(192)),
                    ((byte)(81)),
                    ((byte)(73)),
                    ((byte)(130)),
                    ((byte)(246)),
                    ((byte)(135)),
                    ((byte)(15)),
                    ((byte)(29)),
                    ((byte)(247)),
                    ((byte)(123)),
                    ((byte)(26))};
            g = new global::System.Guid(g_bytes);
            // The out value replaces the field wholesale, so a second Init overwrites the earlier
            // connection point.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref g, out tempConnectionPoint);
            this.m_ConnectionPoint = ((global::System.Runtime.InteropServices.ComTypes.IConnectionPoint)(tempConnectionPoint));
            this.m_aEventSinkHelpers = new global::System.Collections.ArrayList();
        }
        
        /// <summary>
        /// The cast throws InvalidCastException at construction when the object does not implement
        /// IConnectionPointContainer. No connection point is looked up here.
        /// </summary>
        public _IContentMgrCtrlEvents_EventProvider(object container) {
            this.m_ConnectionPointContainer = ((global::System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        public void Dispose() {
            // Invokes Finalize on this instance through reflection, then tells the GC to skip
            // finalization so it does not run again later.
            typeof(object).GetMethod("Finalize", global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance).Invoke(this, null);
            global::System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    ///EventProvider implementation for ContentMgrLib._DContentMgrEvents
    ///</summary>
    internal sealed partial class _DContentMgrEvents_EventProvider : global::ContentMgrLib._DContentMgrEvents_Event, global::System.IDisposable {
        
        private global::System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        private global::System.Collections.ArrayList m_aEventSinkHelpers;
        
        private global::System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Same steps as the first provider's Init, but it looks up the connection point with this
        /// class's own GUID.
        /// </summary>
        private void Init() {
            global::System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = default(global::System.Runtime.InteropServices.ComTypes.IConnectionPoint);
            global::System.Guid g;
            byte[] g_bytes = new byte[] {
                    ((byte)(33)),
                    ((byte)(36)),
                    ((byte)(80)),
                    ((byte)(232)),
                    ((byte)(161)),
                    ((byte)(107)),
                    ((byte)(244)),
                    ((byte)(64)),
                    ((byte)(150)),
                    ((byte)(230)),
                    ((byte)(164)),
                    ((byte)(139)),
                    ((byte)(79)),
                    ((byte)(245)),
                    ((byte)(49)),
                    ((byte)(118))};
            g = new global::System.Guid(g_bytes);
            this.m_ConnectionPointContainer.FindConnectionPoint(ref g, out tempConnectionPoint);
            this.m_ConnectionPoint = ((global::System.Runtime.InteropServices.ComTypes.IConnectionPoint)(tempConnectionPoint));
            this.m_aEventSinkHelpers = new global::System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Only stores the container; as in the first provider, Init must follow before the
        /// connection point exists.
        /// </summary>
        public _DContentMgrEvents_EventProvider(object container) {
            this.m_ConnectionPointContainer = ((global::System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        /// <summary>
        /// Same pattern as the first provider: Finalize runs through reflection, and then
        /// finalization is suppressed.
        /// </summary>
        public void Dispose() {
            typeof(object).GetMethod("Finalize", global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance).Invoke(this, null);
            global::System.GC.SuppressFinalize(this);
        }
    }
}
