/*
 * Wraps the native licensing library PrivilegesWin32.dll as a managed FeaturePrivileges object.
 * Most public members forward directly to one exported function. Results that come back as native
 * pointers (strings and detail tables) are copied into managed strings or dictionaries, then
 * handed back to the library's matching free function. The constructor registers a cdecl callback
 * with the library, so native privilege changes surface as PrivilegesChangedEvent, and the
 * finalizer unregisters that same delegate. Activation state, the user-deactivation flag and the
 * skip lists are read and written through the native calls; this class keeps no copy of them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

internal class PrivilegesLicense : FeaturePrivileges
{
   /// <summary>
   /// Cdecl here makes the function pointer produced for this delegate use the same calling
   /// convention as the native hook functions that will invoke it.
   /// </summary>
   [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
   delegate void PrivilegesChangedCallback(bool result);
   /// <summary>
   /// Keeping the delegate in a field keeps it reachable for as long as this object lives, so the
   /// function pointer given to native code stays valid. The same instance must also be passed to
   /// the unhook call, which is why it is stored once rather than recreated.
   /// </summary>
   readonly PrivilegesChangedCallback _eventHandler;

   /// <summary>
   /// Backing store for PrivilegesChangedEvent; it is written only through the compare-exchange
   /// loops in the event accessors and read once per callback in OnPrivilegesChanged.
   /// </summary>
   EventHandler<BooleanResultEventArgs> PrivilegesChanged;

   /// <summary>
   /// LPStr passes the guid as a null-terminated ANSI string for the duration of the call.
   /// </summary>
   [DllImport("PrivilegesWin32.dll", EntryPoint = "CreateCliLicense", CallingConvention = CallingConvention.Cdecl)]
   public static extern void CreateCliLicense([MarshalAs(UnmanagedType.LPStr)] string guid);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "CreateWorkflowLicense", CallingConvention = CallingConvention.Cdecl)]
   public static extern void CreateWorkflowLicense();

   [DllImport("PrivilegesWin32.dll", EntryPoint = "CreateEngineeringLicense", CallingConvention = CallingConvention.Cdecl)]
   public static extern void CreateEngineeringLicense([MarshalAs(UnmanagedType.LPStr)] string guid);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "CreateDevelopmentLicense", CallingConvention = CallingConvention.Cdecl)]
   public static extern void CreateDevelopmentLicense([MarshalAs(UnmanagedType.LPStr)] string guid);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "DisposeLicense", CallingConvention = CallingConvention.Cdecl)]
   public static extern void DisposeLicense();

   [DllImport("PrivilegesWin32.dll", EntryPoint = "DebugAddOperationOnFeatureWin32", CallingConvention = CallingConvention.Cdecl)]
   public static extern void DebugAddOperationOnFeatureWin32(FeatureOperation operation, PrivilegeFeature feature);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "DebugAddOperationOnPluginWin32", CallingConvention = CallingConvention.Cdecl)]
   public static extern void DebugAddOperationOnPluginWin32(PluginOperation operation, LicensePlugin plugin);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "DebugActivateWin32", CallingConvention = CallingConvention.Cdecl)]
   public static extern void DebugActivateWin32();

   [DllImport("PrivilegesWin32.dll", EntryPoint = "HookToPrivilegesChangedEventWin32", CallingConvention = CallingConvention.Cdecl)]
   static extern void HookToPrivilegesChangedEventWin32(PrivilegesChangedCallback func);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "UnHookToPrivilegesChangedEventWin32", CallingConvention = CallingConvention.Cdecl)]
   static extern void UnHookToPrivilegesChangedEventWin32([MarshalAs(UnmanagedType.FunctionPtr)] PrivilegesChangedCallback func);

   /// <summary>
   /// I1 reads the native return value as a single byte; without it the marshaler would expect a
   /// four-byte Win32 BOOL.
   /// </summary>
   [DllImport("PrivilegesWin32.dll", EntryPoint = "GetIsActivatedWin32", CallingConvention = CallingConvention.Cdecl)]
   [return: MarshalAs(UnmanagedType.I1)]
   private static extern bool GetIsActivatedWin32();

   [DllImport("PrivilegesWin32.dll", EntryPoint = "GetIsDeactivatedByUserWin32", CallingConvention = CallingConvention.Cdecl)]
   [return: MarshalAs(UnmanagedType.I1)]
   private static extern bool GetIsDeactivatedByUserWin32();

   [DllImport("PrivilegesWin32.dll", EntryPoint = "SetIsDeactivatedByUserWin32", CallingConvention = CallingConvention.Cdecl)]
   private static extern void SetIsDeactivatedByUserWin32(bool value);

   /// <summary>
   /// Each enum value is sent as a 32-bit unsigned element, and because native code receives only a
   /// pointer to the first element, the element count travels as a separate argument.
   /// </summary>
   [DllImport("PrivilegesWin32.dll", EntryPoint = "SetDisplayableLicenseDetailsFeaturesToSkipWin32", CallingConvention = CallingConvention.Cdecl)]
   private static extern void SetDisplayableLicenseDetailsFeaturesToSkipWin32([MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U4), In] PrivilegeFeature[] features, int numberOfFeaturesToSkip);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "SetDisplayableLicenseDetailsPluginsToSkipWin32", CallingConvention = CallingConvention.Cdecl)]
   private static extern void SetDisplayableLicenseDetailsPluginsToSkipWin32([MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U4), In] LicensePlugin[] plugins, int numberOfPluginsToSkip);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "ForceUpdateWin32", CallingConvention = CallingConvention.Cdecl)]
   private static extern void ForceUpdateWin32();

   [DllImport("PrivilegesWin32.dll", EntryPoint = "DeActivateWin32", CallingConvention = CallingConvention.Cdecl)]
   private static extern bool DeActivateWin32();

   [DllImport("PrivilegesWin32.dll", EntryPoint = "UpdateProxySettings32", CallingConvention = CallingConvention.Cdecl)]
   private static extern ProxyResult UpdateProxySettings32([MarshalAs(UnmanagedType.LPStr)] string address);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "GetIsLicenseGenuineWin32", CallingConvention = CallingConvention.Cdecl)]
   private static extern LicenseGenuineResult GetIsLicenseGenuineWin32(bool forceCheck);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "OperationAllowedOnFeatureWin32", CallingConvention = CallingConvention.Cdecl)]
   [return: MarshalAs(UnmanagedType.I1)]
   private static extern bool OperationAllowedOnFeatureWin32(PrivilegeFeature feature, FeatureOperation operation);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "OperationAllowedOnPluginWin32", CallingConvention = CallingConvention.Cdecl)]
   [return: MarshalAs(UnmanagedType.I1)]
   private static extern bool OperationAllowedOnPluginWin32(LicensePlugin plugin, PluginOperation operation);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "ShowAllowedOnFeatureWin32", CallingConvention = CallingConvention.Cdecl)]
   [return: MarshalAs(UnmanagedType.I1)]
   private static extern bool ShowAllowedOnFeatureWin32(PrivilegeFeature feature);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "ShowAllowedOnPluginWin32", CallingConvention = CallingConvention.Cdecl)]
   [return: MarshalAs(UnmanagedType.I1)]
   private static extern bool ShowAllowedOnPluginWin32(LicensePlugin plugin);

   /// <summary>
   /// Returns a pointer to a native details header that stays owned by the library until
   /// FreeDisplayableDetailsWin32 is called; ReadDisplayableDetails does that release.
   /// </summary>
   [DllImport("PrivilegesWin32.dll", EntryPoint = "GetDisplayablePrivilegesWin32", CallingConvention = CallingConvention.Cdecl)]
   private static extern IntPtr GetDisplayablePrivilegesWin32();

   [DllImport("PrivilegesWin32.dll", EntryPoint = "GetDisplayablePluginPrivilegesWin32", CallingConvention = CallingConvention.Cdecl)]
   private static extern IntPtr GetDisplayablePluginPrivilegesWin32();

   [DllImport("PrivilegesWin32.dll", EntryPoint = "GetDisplayableLicenseDetailsWin32", CallingConvention = CallingConvention.Cdecl)]
   private static extern IntPtr GetDisplayableLicenseDetailsWin32();

   /// <summary>
   /// Returns a pointer to an ANSI string that must be released with
   /// FreeDisplayableBackdoorCodeWin32 once it has been copied.
   /// </summary>
   [DllImport("PrivilegesWin32.dll", EntryPoint = "GetDisplayableBackdoorCodeWin32", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
   private static extern IntPtr GetDisplayableBackdoorCodeWin32();

   [DllImport("PrivilegesWin32.dll", EntryPoint = "GetDisplayablePluginBackdoorCodeWin32", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
   private static extern IntPtr GetDisplayablePluginBackdoorCodeWin32();

   [DllImport("PrivilegesWin32.dll", EntryPoint = "GetOrderNumberWin32", CallingConvention = CallingConvention.Cdecl)]
   private static extern IntPtr GetOrderNumberWin32();

   [DllImport("PrivilegesWin32.dll", EntryPoint = "FreeDisplayableDetailsWin32", CallingConvention = CallingConvention.Cdecl)]
   private static extern void FreeDisplayableDetailsWin32(IntPtr properties);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "FreeDisplayableBackdoorCodeWin32", CallingConvention = CallingConvention.Cdecl)]
   private static extern void FreeDisplayableBackdoorCodeWin32(IntPtr backdoorCode);

   [DllImport("PrivilegesWin32.dll", EntryPoint = "FreeOrderNumberWin32", CallingConvention = CallingConvention.Cdecl)]
   private static extern void FreeOrderNumberWin32(IntPtr orderNumber);

   /// <summary>
   /// Hooking happens during construction, so native change notifications can reach this instance
   /// from the moment it exists.
   /// </summary>
   internal PrivilegesLicense()
   {
      _eventHandler = OnPrivilegesChanged;
      HookToPrivilegesChangedEventWin32(_eventHandler);
   }

   /// <summary>
   /// Runs only when the garbage collector finalizes the object, since the class exposes no
   /// explicit dispose path; it unregisters the exact delegate instance hooked in the constructor.
   /// </summary>
   ~PrivilegesLicense()
   {
      UnHookToPrivilegesChangedEventWin32(_eventHandler);
   }

   public event EventHandler<BooleanResultEventArgs> PrivilegesChangedEvent
   {
      // Lock-free add: read the current list, build a combined list, and publish it only if the
      // field still holds what was read. For example, if two threads add at once, one
      // CompareExchange wins, the other sees a different returned value, and it retries against
      // the new list so neither handler is lost.
      add
      {
         EventHandler<BooleanResultEventArgs> eventHandler = PrivilegesChanged;
         EventHandler<BooleanResultEventArgs> eventHandler2;
         do
         {
            eventHandler2 = eventHandler;
            EventHandler<BooleanResultEventArgs> value2 = (EventHandler<BooleanResultEventArgs>)Delegate.Combine(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange(ref PrivilegesChanged, value2, eventHandler2);
         }
         while (eventHandler != eventHandler2);
      }
      // Same retry loop as add. Delegate.Remove returns the list unchanged when the handler is
      // absent, and returns null when the last handler is removed.
      remove
      {
         EventHandler<BooleanResultEventArgs> eventHandler = PrivilegesChanged;
         EventHandler<BooleanResultEventArgs> eventHandler2;
         do
         {
            eventHandler2 = eventHandler;
            EventHandler<BooleanResultEventArgs> value2 = (EventHandler<BooleanResultEventArgs>)Delegate.Remove(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange(ref PrivilegesChanged, value2, eventHandler2);
         }
         while (eventHandler != eventHandler2);
      }
   }

   /// <summary>
   /// Queried from the native library on every read; the value is not cached.
   /// </summary>
   public bool IsActivated
   {
      get
      {
         return GetIsActivatedWin32();
      }
   }

   public bool IsDeactivatedByUser
   {
      get
      {
         return GetIsDeactivatedByUserWin32();
      }
      set
      {
         SetIsDeactivatedByUserWin32(value);
      }
   }

   /// <summary>
   /// The list is copied into an array for marshaling. A null list throws before any native call,
   /// and an empty list sends a count of zero.
   /// </summary>
   public void SetDisplayableLicenseFeaturesToSkip(List<PrivilegeFeature> featuresToSkip)
   {
      PrivilegeFeature[] b = featuresToSkip.ToArray();
      SetDisplayableLicenseDetailsFeaturesToSkipWin32(b, featuresToSkip.Count);
   }

   public void SetDisplayableLicensePluginsToSkip(List<LicensePlugin> pluginsToSkip)
   {
      LicensePlugin[] b = pluginsToSkip.ToArray();
      SetDisplayableLicenseDetailsPluginsToSkipWin32(b, pluginsToSkip.Count);
   }

   public void ForceUpdate()
   {
      ForceUpdateWin32();
   }

   /// <summary>
   /// The boolean comes straight from the native call, with no state change on the managed side.
   /// </summary>
   public bool Deactivate()
   {
      return DeActivateWin32();
   }

   public ProxyResult UpdateProxySettings(string address)
   {
      return UpdateProxySettings32(address);
   }

   public LicenseGenuineResult GetIsLicenseGenuine(bool forceCheck)
   {
      return GetIsLicenseGenuineWin32(forceCheck);
   }

   public bool IsOperationAllowedOnFeature(PrivilegeFeature feature, FeatureOperation operation)
   {
      return OperationAllowedOnFeatureWin32(feature, operation);
   }

   public bool IsOperationAllowedOnPlugin(LicensePlugin plugin, PluginOperation operation)
   {
      return OperationAllowedOnPluginWin32(plugin, operation);
   }

   public bool IsShowAllowedOnFeature(PrivilegeFeature feature)
   {
      return ShowAllowedOnFeatureWin32(feature);
   }

   public bool IsShowAllowedOnPlugin(LicensePlugin plugin)
   {
      return ShowAllowedOnPluginWin32(plugin);
   }

   /// <summary>
   /// All three displayable getters share ReadDisplayableDetails, which both converts and frees the
   /// native table.
   /// </summary>
   public Dictionary<string, string> GetDisplayablePrivileges()
   {
      IntPtr pointer = GetDisplayablePrivilegesWin32();
      return ReadDisplayableDetails(pointer);
   }

   public Dictionary<string, string> GetDisplayablePluginPrivileges()
   {
      IntPtr pointer = GetDisplayablePluginPrivilegesWin32();
      return ReadDisplayableDetails(pointer);
   }

   public Dictionary<string, string> GetDisplayableLicenseDetails()
   {
      IntPtr pointer = GetDisplayableLicenseDetailsWin32();
      return ReadDisplayableDetails(pointer);
   }

   /// <summary>
   /// Marshal.PtrToStringAnsi returns null for a zero pointer, which is reported as a
   /// ContextMarshalException. The finally block releases the pointer after the copy on both the
   /// success and the throwing path.
   /// </summary>
   public string GetDisplayableBackdoorCode()
   {
      string str = null;
      IntPtr ptr = GetDisplayableBackdoorCodeWin32();
      try
      {
         str = Marshal.PtrToStringAnsi(ptr);
         if (str == null)
         {
            throw new ContextMarshalException(StringLookup.alp(21232));
         }
         return str;
      }
      finally
      {
         FreeDisplayableBackdoorCodeWin32(ptr);
      }
   }

   /// <summary>
   /// Released through the same free function as the feature code above.
   /// </summary>
   public string GetDisplayablePluginBackdoorCode()
   {
      string str = null;
      IntPtr ptr = GetDisplayablePluginBackdoorCodeWin32();
      try
      {
         str = Marshal.PtrToStringAnsi(ptr);
         if (str == null)
         {
            throw new ContextMarshalException(StringLookup.alp(21028));
         }
         return str;
      }
      finally
      {
         FreeDisplayableBackdoorCodeWin32(ptr);
      }
   }

   /// <summary>
   /// Same copy-then-free pattern, but with the free function specific to order numbers.
   /// </summary>
   public string GetOrderNumber()
   {
      string str = null;
      IntPtr ptr = GetOrderNumberWin32();
      try
      {
         str = Marshal.PtrToStringAnsi(ptr);
         if (str == null)
         {
            throw new ContextMarshalException(StringLookup.alp(21069));
         }
         return str;
      }
      finally
      {
         FreeOrderNumberWin32(ptr);
      }
   }

   /// <summary>
   /// Reads a native header holding an entry count and a pointer to a contiguous block of entries,
   /// copies each name/details pair into a dictionary, and then frees the whole table with one
   /// call.
   /// </summary>
   Dictionary<string, string> ReadDisplayableDetails(IntPtr pointer)
   {
      object obj = Marshal.PtrToStructure(pointer, typeof(NativeDetailsHeader));
      // This loop body runs at most once: it either breaks on a successfully read header, or frees
      // the table and throws.
      while (true)
      {
         if (obj != null)
         {
            break;
         }
         FreeDisplayableDetailsWin32(pointer);
         throw new ContextMarshalException(StringLookup.alp(21102));
      }
      NativeDetailsHeader header = (NativeDetailsHeader)obj;
      Dictionary<string, string> dictionary = new Dictionary<string, string>();
      int numberOfDetails = header.NumberOfDetails;
      IntPtr details = header.Details;
      // The counter's start value and its step per entry both come from ResourceAccess. Reading
      // continues while the counter stays below the header's NumberOfDetails.
      int num = ResourceAccess.IntAt(0);
      while (num < numberOfDetails)
      {
         object obj2 = Marshal.PtrToStructure(details, typeof(NativeDetailEntry));
         if (obj2 == null)
         {
            FreeDisplayableDetailsWin32(pointer);
            throw new ContextMarshalException(StringLookup.alp(20889));
         }
         NativeDetailEntry entry = (NativeDetailEntry)obj2;
         // Dictionary.Add throws ArgumentException when two entries share the same Name, and
         // ArgumentNullException when Name is null.
         dictionary.Add(entry.Name, entry.Details);
         // Moves to the next entry by the marshaled size of one NativeDetailEntry. The arithmetic
         // is done through ToInt64, so the address calculation does not overflow on 64-bit
         // processes.
         details = (IntPtr)(details.ToInt64() + Marshal.SizeOf(typeof(NativeDetailEntry)));
         num += ResourceAccess.IntAt(4);
      }
      // The native table is released only after every entry has been read from it.
      FreeDisplayableDetailsWin32(pointer);
      return dictionary;
   }

   /// <summary>
   /// Invoked by the native library through the delegate hooked in the constructor, and forwards
   /// the flag to the managed subscribers.
   /// </summary>
   void OnPrivilegesChanged(bool result)
   {
      // Copying the field to a local first means a concurrent remove that sets it to null between
      // the check and the call cannot cause a NullReferenceException.
      EventHandler<BooleanResultEventArgs> privilegesChanged = PrivilegesChanged;
      if (privilegesChanged == null)
      {
         return;
      }
      privilegesChanged(this, new BooleanResultEventArgs(result));
   }
}
