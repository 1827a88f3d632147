// Stands in for the post-effect part of the host SDK's native export table: zero, false or an empty id, no state.
using System;

internal static partial class UnsafeNativeMethods
{
  // plain post effects
  internal static void IRhRdkPostEffectPlugIn_AddUISections(IntPtr pPostEffect, IntPtr pUI) { }
  internal static bool IRhRdkPostEffectPlugIn_CanDisplayHelp(IntPtr pPostEffect) { return false; }
  internal static bool IRhRdkPostEffectPlugIn_DisplayHelp(IntPtr pPostEffect) { return false; }
  /// <summary>
  /// Execute reports false for every call and never touches the pipeline or the left, top, width
  /// and height rectangle, so a caller treats each run as failed; the real export hands the call to
  /// the native post effect.
  /// </summary>
  internal static bool IRhRdkPostEffectPlugIn_Execute(IntPtr pPostEffect, IntPtr pPipeline, int left, int top, int width, int height) { return false; }
  internal static int IRhRdkPostEffectPlugIn_GetExecuteWhileRenderingOption(IntPtr pPostEffect) { return 0; }
  /// <summary>
  /// GetParameter leaves pVariant unset and returns false for any name, and SetParameter stores
  /// nothing, so a value written through one is never read back by the other.
  /// </summary>
  internal static bool IRhRdkPostEffectPlugIn_GetParameter(IntPtr pPostEffect, IntPtr pConstName, IntPtr pVariant) { return false; }
  internal static bool IRhRdkPostEffectPlugIn_SetParameter(IntPtr pPostEffect, IntPtr pConstName, IntPtr pVariant) { return false; }
  internal static void IRhRdkPostEffectPlugIn_LocalName(IntPtr pPostEffect, IntPtr pString) { }
  /// <summary>
  /// ReadState and WriteState leave pState untouched and return false, so no post-effect state is
  /// saved or restored here.
  /// </summary>
  internal static bool IRhRdkPostEffectPlugIn_ReadState(IntPtr pPostEffect, IntPtr pState) { return false; }
  internal static void IRhRdkPostEffectPlugIn_ResetToFactoryDefaults(IntPtr pPostEffect) { }
  internal static uint IRhRdkPostEffectPlugIn_UsageFlags(IntPtr pPostEffect) { return 0; }
  /// <summary>
  /// Gives a fixed Guid.Empty for every effect, so ids read through this table cannot tell two
  /// effects apart, where the real export returns the native effect's own id.
  /// </summary>
  internal static Guid IRhRdkPostEffectPlugIn_UUID(IntPtr pPostEffect) { return Guid.Empty; }
  internal static bool IRhRdkPostEffectPlugIn_WriteState(IntPtr pPostEffect, IntPtr pState) { return false; }
  /// <summary>
  /// The document-default read and write ignore docSerialNumber and always report false.
  /// </summary>
  internal static bool IRhRdkPostEffectPlugIn_ReadFromDocumentDefaults(IntPtr pPostEffect, uint docSerialNumber) { return false; }
  internal static bool IRhRdkPostEffectPlugIn_WriteToDocumentDefaults(IntPtr pPostEffect, uint docSerialNumber) { return false; }

  // early post effects
  internal static void IRhRdkEarlyPostEffectPlugIn_AddUISections(IntPtr pPostEffect, IntPtr pUI) { }
  internal static bool IRhRdkEarlyPostEffectPlugIn_CanDisplayHelp(IntPtr pPostEffect) { return false; }
  internal static bool IRhRdkEarlyPostEffectPlugIn_DisplayHelp(IntPtr pPostEffect) { return false; }
  internal static bool IRhRdkEarlyPostEffectPlugIn_Execute(IntPtr pPostEffect, IntPtr pPipeline, int left, int top, int width, int height) { return false; }
  internal static int IRhRdkEarlyPostEffectPlugIn_GetExecuteWhileRenderingOption(IntPtr pPostEffect) { return 0; }
  internal static bool IRhRdkEarlyPostEffectPlugIn_GetParameter(IntPtr pPostEffect, IntPtr pConstName, IntPtr pVariant) { return false; }
  internal static bool IRhRdkEarlyPostEffectPlugIn_SetParameter(IntPtr pPostEffect, IntPtr pConstName, IntPtr pVariant) { return false; }
  internal static void IRhRdkEarlyPostEffectPlugIn_LocalName(IntPtr pPostEffect, IntPtr pString) { }
  internal static bool IRhRdkEarlyPostEffectPlugIn_ReadState(IntPtr pPostEffect, IntPtr pState) { return false; }
  internal static void IRhRdkEarlyPostEffectPlugIn_ResetToFactoryDefaults(IntPtr pPostEffect) { }
  internal static uint IRhRdkEarlyPostEffectPlugIn_UsageFlags(IntPtr pPostEffect) { return 0; }
  internal static Guid IRhRdkEarlyPostEffectPlugIn_UUID(IntPtr pPostEffect) { return Guid.Empty; }
  internal static bool IRhRdkEarlyPostEffectPlugIn_WriteState(IntPtr pPostEffect, IntPtr pState) { return false; }
  internal static bool IRhRdkEarlyPostEffectPlugIn_ReadFromDocumentDefaults(IntPtr pPostEffect, uint docSerialNumber) { return false; }
  internal static bool IRhRdkEarlyPostEffectPlugIn_WriteToDocumentDefaults(IntPtr pPostEffect, uint docSerialNumber) { return false; }
  /// <summary>
  /// CanExecute is false for every pipeline, so an early effect is never offered a run here.
  /// </summary>
  internal static bool IRhRdkEarlyPostEffectPlugIn_CanExecute(IntPtr pPostEffect, IntPtr pPipeline) { return false; }
  /// <summary>
  /// CRC is a fixed 0 whatever the effect's settings, so two different settings states give the
  /// same value.
  /// </summary>
  internal static uint IRhRdkEarlyPostEffectPlugIn_CRC(IntPtr pPostEffect) { return 0; }
  internal static int IRhRdkEarlyPostEffectPlugIn_ExecuteWhileRenderingDelayMS(IntPtr pPostEffect) { return 0; }
  /// <summary>
  /// RequiredChannels leaves pChannels as the caller passed it, with no channel added.
  /// </summary>
  internal static void IRhRdkEarlyPostEffectPlugIn_RequiredChannels(IntPtr pPostEffect, IntPtr pChannels) { }
  internal static bool IRhRdkEarlyPostEffectPlugIn_SupportsHDRData(IntPtr pPostEffect) { return false; }
  internal static bool IRhRdkEarlyPostEffectPlugIn_Fixed(IntPtr pPostEffect) { return false; }

  // late post effects
  internal static void IRhRdkLatePostEffectPlugIn_AddUISections(IntPtr pPostEffect, IntPtr pUI) { }
  internal static bool IRhRdkLatePostEffectPlugIn_CanDisplayHelp(IntPtr pPostEffect) { return false; }
  internal static bool IRhRdkLatePostEffectPlugIn_DisplayHelp(IntPtr pPostEffect) { return false; }
  internal static bool IRhRdkLatePostEffectPlugIn_Execute(IntPtr pPostEffect, IntPtr pPipeline, int left, int top, int width, int height) { return false; }
  internal static int IRhRdkLatePostEffectPlugIn_GetExecuteWhileRenderingOption(IntPtr pPostEffect) { return 0; }
  internal static bool IRhRdkLatePostEffectPlugIn_GetParameter(IntPtr pPostEffect, IntPtr pConstName, IntPtr pVariant) { return false; }
  internal static bool IRhRdkLatePostEffectPlugIn_SetParameter(IntPtr pPostEffect, IntPtr pConstName, IntPtr pVariant) { return false; }
  internal static void IRhRdkLatePostEffectPlugIn_LocalName(IntPtr pPostEffect, IntPtr pString) { }
  internal static bool IRhRdkLatePostEffectPlugIn_ReadState(IntPtr pPostEffect, IntPtr pState) { return false; }
  internal static void IRhRdkLatePostEffectPlugIn_ResetToFactoryDefaults(IntPtr pPostEffect) { }
  internal static uint IRhRdkLatePostEffectPlugIn_UsageFlags(IntPtr pPostEffect) { return 0; }
  internal static Guid IRhRdkLatePostEffectPlugIn_UUID(IntPtr pPostEffect) { return Guid.Empty; }
  internal static bool IRhRdkLatePostEffectPlugIn_WriteState(IntPtr pPostEffect, IntPtr pState) { return false; }
  internal static bool IRhRdkLatePostEffectPlugIn_ReadFromDocumentDefaults(IntPtr pPostEffect, uint docSerialNumber) { return false; }
  internal static bool IRhRdkLatePostEffectPlugIn_WriteToDocumentDefaults(IntPtr pPostEffect, uint docSerialNumber) { return false; }
  /// <summary>
  /// The late and tone-mapping blocks answer as the early block does: false, 0, Guid.Empty or
  /// nothing written.
  /// </summary>
  internal static bool IRhRdkLatePostEffectPlugIn_CanExecute(IntPtr pPostEffect, IntPtr pPipeline) { return false; }
  internal static uint IRhRdkLatePostEffectPlugIn_CRC(IntPtr pPostEffect) { return 0; }
  internal static int IRhRdkLatePostEffectPlugIn_ExecuteWhileRenderingDelayMS(IntPtr pPostEffect) { return 0; }
  internal static void IRhRdkLatePostEffectPlugIn_RequiredChannels(IntPtr pPostEffect, IntPtr pChannels) { }
  internal static bool IRhRdkLatePostEffectPlugIn_SupportsHDRData(IntPtr pPostEffect) { return false; }
  internal static bool IRhRdkLatePostEffectPlugIn_Fixed(IntPtr pPostEffect) { return false; }

  // tone-mapping post effects
  internal static void IRhRdkToneMappingPostEffectPlugIn_AddUISections(IntPtr pPostEffect, IntPtr pUI) { }
  internal static bool IRhRdkToneMappingPostEffectPlugIn_CanDisplayHelp(IntPtr pPostEffect) { return false; }
  internal static bool IRhRdkToneMappingPostEffectPlugIn_DisplayHelp(IntPtr pPostEffect) { return false; }
  internal static bool IRhRdkToneMappingPostEffectPlugIn_Execute(IntPtr pPostEffect, IntPtr pPipeline, int left, int top, int width, int height) { return false; }
  internal static int IRhRdkToneMappingPostEffectPlugIn_GetExecuteWhileRenderingOption(IntPtr pPostEffect) { return 0; }
  internal static bool IRhRdkToneMappingPostEffectPlugIn_GetParameter(IntPtr pPostEffect, IntPtr pConstName, IntPtr pVariant) { return false; }
  internal static bool IRhRdkToneMappingPostEffectPlugIn_SetParameter(IntPtr pPostEffect, IntPtr pConstName, IntPtr pVariant) { return false; }
  internal static void IRhRdkToneMappingPostEffectPlugIn_LocalName(IntPtr pPostEffect, IntPtr pString) { }
  internal static bool IRhRdkToneMappingPostEffectPlugIn_ReadState(IntPtr pPostEffect, IntPtr pState) { return false; }
  internal static void IRhRdkToneMappingPostEffectPlugIn_ResetToFactoryDefaults(IntPtr pPostEffect) { }
  internal static uint IRhRdkToneMappingPostEffectPlugIn_UsageFlags(IntPtr pPostEffect) { return 0; }
  internal static Guid IRhRdkToneMappingPostEffectPlugIn_UUID(IntPtr pPostEffect) { return Guid.Empty; }
  internal static bool IRhRdkToneMappingPostEffectPlugIn_WriteState(IntPtr pPostEffect, IntPtr pState) { return false; }
  internal static bool IRhRdkToneMappingPostEffectPlugIn_ReadFromDocumentDefaults(IntPtr pPostEffect, uint docSerialNumber) { return false; }
  internal static bool IRhRdkToneMappingPostEffectPlugIn_WriteToDocumentDefaults(IntPtr pPostEffect, uint docSerialNumber) { return false; }
  internal static bool IRhRdkToneMappingPostEffectPlugIn_CanExecute(IntPtr pPostEffect, IntPtr pPipeline) { return false; }
  internal static uint IRhRdkToneMappingPostEffectPlugIn_CRC(IntPtr pPostEffect) { return 0; }
  internal static int IRhRdkToneMappingPostEffectPlugIn_ExecuteWhileRenderingDelayMS(IntPtr pPostEffect) { return 0; }
  internal static void IRhRdkToneMappingPostEffectPlugIn_RequiredChannels(IntPtr pPostEffect, IntPtr pChannels) { }
  internal static bool IRhRdkToneMappingPostEffectPlugIn_SupportsHDRData(IntPtr pPostEffect) { return false; }
}
