// Stands in for the host SDK's native export table: the native core is not here, so every function returns zero, false, an empty id or IntPtr.Zero and keeps no state.
using System;
using Rhino.Geometry;
using Rhino.Render;

internal static partial class UnsafeNativeMethods
{
  internal enum RdkObjMgrPropertyInfoUiHint : uint
  {
    None = 0,
    ColorIsMaterial = 1
  }

  // user data
  internal static void ON_Object_CopyUserData(IntPtr pConstSource, IntPtr pDestination) { }
  /// <summary>
  /// Always false and moves nothing, and MoveUserDataTo below adds nothing back, so user data
  /// parked in a holder is lost rather than restored.
  /// </summary>
  internal static bool ON_UserDataHolder_MoveUserDataFrom(Guid id, IntPtr pConstObject) { return false; }
  internal static void ON_UserDataHolder_MoveUserDataTo(Guid id, IntPtr pConstObject, bool append) { }

  // point getter
  internal static void CRhinoGetPoint_SetResultPoint(IntPtr pGetPoint, Point3d point) { }
  internal static void CRhinoGetPoint_SetResult(IntPtr pGetPoint, uint result) { }

  // screen-space UI objects
  internal static uint CRhinoScreenSpaceUIObject_Enable(IntPtr drawCallback, IntPtr mouseCallback, uint serialNumber) { return 0; }
  internal static void CRhinoScreenSpaceUIObject_Disable(uint serialNumber) { }
  internal static void CRhinoScreenSpaceUIObject_Draw(uint serialNumber, IntPtr pPipeline) { }
  /// <summary>
  /// Leaves x and y exactly as the caller passed them in, since no location is kept.
  /// </summary>
  internal static void CRhinoScreenSpaceUIObject_GetLocation(uint serialNumber, ref int x, ref int y) { }
  internal static void CRhinoScreenSpaceUIObject_SetLocation(uint serialNumber, int x, int y) { }
  internal static void CRhinoScreenSpaceUIObject_SetSize(uint serialNumber, int width, int height) { }
  internal static void CRhinoScreenSpaceUIObject_SetSvg(uint serialNumber, string svg) { }
  internal static void CRhinoScreenSpaceUIObject_SetTrackingPoint(uint serialNumber, Point3d point) { }

  // aligner
  internal static bool RHC_AlignVerticesSupportsGeometry(IntPtr pConstGeometry) { return false; }
  internal static double RHC_AlignVerticesSuggestedDistance(IntPtr pConstGeometryArray) { return 0; }
  /// <summary>
  /// Returns IntPtr.Zero instead of a native array, so Append and Delete below get a zero pointer
  /// and do nothing.
  /// </summary>
  internal static IntPtr ON_GeometryArray_New(int count) { return IntPtr.Zero; }
  internal static void ON_GeometryArray_Append(IntPtr pGeometryArray, IntPtr pGeometry) { }
  internal static void ON_GeometryArray_Delete(IntPtr pGeometryArray) { }
  /// <summary>
  /// Returns 0 without reading lengths or addresses, so no vertex is moved.
  /// </summary>
  internal static int RHC_GeometryVerticesAlign(IntPtr pGeometryArray, double distance, int count, int[] lengths, IntPtr addresses, bool average, bool onlyNaked) { return 0; }

  // shared meshes
  internal static IntPtr Rdk_SharedMesh_SetMesh(IntPtr pConstMesh) { return IntPtr.Zero; }
  internal static IntPtr Rdk_SharedMesh_GetMesh(IntPtr pSharedMesh) { return IntPtr.Zero; }
  internal static IntPtr Rdk_SharedMesh_NewCacheHandle() { return IntPtr.Zero; }
  internal static IntPtr Rdk_IRenderMeshes_MergeMeshes(IntPtr pConstMeshArray) { return IntPtr.Zero; }
  internal static void Rdk_IRenderMeshes_DeleteSharedPointerToMesh(IntPtr pSharedMesh) { }
  internal static void Rdk_IRenderMeshes_DeleteSharedPointerToCacheHandle(IntPtr pCacheHandle) { }

  // render object manager
  internal static void CRhRdkObjectManagerEventListener_Register() { }
  internal static void CRhRdkObjectManagerEventListener_Unregister() { }
  internal static void CRhRdkObjectManagerEventListener_SetAddItemEventCallback(RdkObjectManagerListener.OBJMGR_ITEMADDED_CALLBACK callback) { }
  internal static void CRhRdkObjectManagerEventListener_SetDeleteItemEventCallback(RdkObjectManagerListener.OBJMGR_ITEMDELETED_CALLBACK callback) { }
  internal static void CRhRdkObjectManagerEventListener_SetChangeItemEventCallback(RdkObjectManagerListener.OBJMGR_ITEMCHANGED_CALLBACK callback) { }
  internal static void CRhRdkObjectManagerEventListener_SetChangeDataEventCallback(RdkObjectManagerListener.OBJMGR_DATACHANGED_CALLBACK callback) { }
  /// <summary>
  /// No native manager is created; with the counts below fixed at 0, a manager here lists no
  /// top-level items.
  /// </summary>
  internal static IntPtr RdkObjectManager_New() { return IntPtr.Zero; }
  internal static int RdkObjectManager_Count(IntPtr pManager) { return 0; }
  internal static int RdkObjectManager_TopLevelItems_Count(IntPtr pManager) { return 0; }
  internal static IntPtr RdkObjectManager_TopLevelItems_Get(IntPtr pManager, int index) { return IntPtr.Zero; }
  internal static IntPtr RdkObjectManager_GetDocument(IntPtr pManager, uint docSerialNumber) { return IntPtr.Zero; }
  internal static IntPtr RdkObjectManager_FindClient(IntPtr pManager, Guid id) { return IntPtr.Zero; }
  internal static IntPtr RdkObjectManager_NewClientIterator(IntPtr pManager) { return IntPtr.Zero; }
  internal static void RdkObjectManager_GetContextMenu(IntPtr pManager, uint docSerialNumber, IntPtr pCommands) { }
  internal static void RdkObjectManager_GetSearchPattern(IntPtr pManager, uint docSerialNumber, IntPtr pString) { }
  internal static void RdkObjectManager_SetSearchPattern(IntPtr pManager, uint docSerialNumber, string pattern) { }
  internal static bool RdkObjectManager_UseSearchPattern(IntPtr pManager, uint docSerialNumber) { return false; }
  /// <summary>
  /// Next gives IntPtr.Zero on its first call, so a loop over clients or child items ends at once.
  /// </summary>
  internal static IntPtr RdkObjectManagerClientIterator_Next(IntPtr pIterator) { return IntPtr.Zero; }
  internal static IntPtr RdkObjectManagerClient_FindItem(IntPtr pClient, uint docSerialNumber, IntPtr pConstId) { return IntPtr.Zero; }
  internal static IntPtr RdkObjectManagerClient_RootItem(IntPtr pClient, uint docSerialNumber) { return IntPtr.Zero; }
  internal static void RdkObjectManagerClient_Name(IntPtr pClient, IntPtr pString) { }
  internal static Guid RdkObjectManagerClient_Id(IntPtr pClient) { return Guid.Empty; }
  internal static void RdkObjectManagerClient_Show(IntPtr pClient, uint docSerialNumber, bool enable) { }
  internal static bool RdkObjectManagerClient_IsHidden(IntPtr pClient, uint docSerialNumber) { return false; }
  internal static void RdkObjectManagerClient_GetContextMenu(IntPtr pClient, uint docSerialNumber, IntPtr pCommands) { }
  internal static void RdkObjectManagerClient_FinalizeSelectionChangeOfItems(IntPtr pClient, uint docSerialNumber) { }
  internal static IntPtr RdkObjectManagerClient_GetIcon(IntPtr pClient, uint docSerialNumber, int width, int height) { return IntPtr.Zero; }
  internal static void CNetObjectManagerItem_Delete(IntPtr pItem) { }
  internal static IntPtr RdkObjectManagerItem_FromWrapper(IntPtr pWrapper) { return IntPtr.Zero; }
  internal static void RdkObjectManagerItem_Name(IntPtr pItem, IntPtr pString) { }
  internal static void RdkObjectManagerItem_SetName(IntPtr pItem, IntPtr pConstString) { }
  internal static bool RdkObjectManagerItem_IsSelectable(IntPtr pItem) { return false; }
  internal static bool RdkObjectManagerItem_IsSelected(IntPtr pItem) { return false; }
  internal static void RdkObjectManagerItem_Select(IntPtr pItem, bool select) { }
  internal static Guid RdkObjectManagerItem_ClientId(IntPtr pItem) { return Guid.Empty; }
  internal static void RdkObjectManagerItem_InstanceId(IntPtr pItem, IntPtr pString) { }
  internal static IntPtr RdkObjectManagerItem_GetIcon(IntPtr pItem, int width, int height) { return IntPtr.Zero; }
  internal static IntPtr RdkObjectManagerItem_NewChildIterator(IntPtr pItem) { return IntPtr.Zero; }
  internal static void RdkObjectManagerItem_DeleteChildIterator(IntPtr pIterator) { }
  internal static IntPtr RdkObjectManagerItemChildIterator_Next(IntPtr pIterator) { return IntPtr.Zero; }
  internal static int RdkObjectManagerItem_PropertyCount(IntPtr pItem) { return 0; }
  internal static Guid RdkObjectManagerItem_Property(IntPtr pItem, int index) { return Guid.Empty; }
  internal static bool RdkObjectManagerItem_SetPropertyValue(IntPtr pItem, Guid id, IntPtr pConstVariant) { return false; }
  internal static void RdkObjectManagerItem_PropertyValue(IntPtr pItem, Guid id, IntPtr pVariant) { }
  internal static IntPtr RdkObjectManagerItem_PropertyIcon(IntPtr pItem, Guid id, int width, int height) { return IntPtr.Zero; }
  internal static void RdkObjectManagerItem_PropertyInfo(IntPtr pItem, Guid id, IntPtr pPropertyInfo) { }
  internal static void RdkObjectManagerItem_GetContextMenu(IntPtr pItem, IntPtr pCommands) { }
  internal static IntPtr RdkObjectManagerItem_GetPreview(IntPtr pItem, int width, int height) { return IntPtr.Zero; }
  internal static IntPtr PropertyInfo_New() { return IntPtr.Zero; }
  internal static void PropertyInfo_Delete(IntPtr pInfo) { }
  internal static void PropertyInfo_Name(IntPtr pInfo, IntPtr pString) { }
  internal static void PropertyInfo_Description(IntPtr pInfo, IntPtr pString) { }
  internal static void PropertyInfo_Value(IntPtr pInfo, IntPtr pVariant) { }
  internal static bool PropertyInfo_Visible(IntPtr pInfo) { return false; }
  /// <summary>
  /// Always None, so no property is ever marked as a material colour.
  /// </summary>
  internal static RdkObjMgrPropertyInfoUiHint PropertyInfo_UiHint(IntPtr pInfo) { return RdkObjMgrPropertyInfoUiHint.None; }
  internal static bool PropertyInfo_Disabled(IntPtr pInfo) { return false; }

  // breadcrumb window
  internal static void IRhinoUiWindow_Move(IntPtr pWindow, int left, int top, int right, int bottom, bool repaint, bool repaintNC) { }
  /// <summary>
  /// IsCreated and IsShown are false even after Show, since no window exists.
  /// </summary>
  internal static bool IRhinoUiWindow_IsCreated(IntPtr pWindow) { return false; }
  internal static bool IRhinoUiWindow_IsShown(IntPtr pWindow) { return false; }
  internal static void IRhinoUiWindow_Show(IntPtr pWindow, bool show) { }
  internal static bool IRhinoUiWindow_IsEnabled(IntPtr pWindow) { return false; }
  internal static void IRhinoUiWindow_Enable(IntPtr pWindow, bool enable) { }
  internal static void IRhinoUiWindow_Caption(IntPtr pWindow, IntPtr pString, bool english) { }
  internal static void IRhinoUiWindow_SetParent(IntPtr pWindow, IntPtr parent) { }
  internal static IntPtr IRhinoUiWindow_GetWindow(IntPtr pWindow) { return IntPtr.Zero; }
  internal static void IRhinoUiHolder_SetBackgroundColor(IntPtr pHolder, int argb) { }
  internal static int IRhinoUiHolder_GetMargin(IntPtr pHolder, int edge) { return 0; }
  internal static void IRhinoUiHolder_SetMargin(IntPtr pHolder, int edge, int margin) { }
}
