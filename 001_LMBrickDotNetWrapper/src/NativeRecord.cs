using System;

/// <summary>
/// A native parameter block that holds a copy of the passed in structure in unmanaged memory.
/// </summary>
internal struct NativeRecord : IDisposable
{
    /// <summary>
    /// The size of this structure in bytes.
    /// </summary>
    public uint size;

    public IntPtr reservedPointerA;

    public IntPtr reservedPointerB;

    public ProtectionFlags flags;

    public HandleMode mode;

    public OwnershipKind ownership;

    /// <summary>
    /// A pointer to the native copy of the passed in structure.
    /// </summary>
    public IntPtr valuePointer;

    public FormatKind format;

    public IntPtr extraPointer;

    private IntPtr unusedPointer;

    public AccessMask access;

    public OptionFlags options;

    /// <summary>
    /// Constructor, takes already initialized options.
    /// </summary>
    public NativeRecord(ManagedStructure structure)
    {
        size = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeRecord));

        // Allocate native memory for a copy of the passed in structure.
        valuePointer = System.Runtime.InteropServices.Marshal.AllocHGlobal(
            System.Runtime.InteropServices.Marshal.SizeOf(typeof(ManagedStructure)));

        // Write the passed options into the allocated memory.
        System.Runtime.InteropServices.Marshal.StructureToPtr(structure, valuePointer, false);

        ownership = OwnershipKind.QLM_WIDE;

        // Use default values for the rest of the options.
        reservedPointerA = IntPtr.Zero;
        reservedPointerB = IntPtr.Zero;
        flags = ProtectionFlags.QLM_LICENSE_LOCATION_DEFAULT;
        mode = HandleMode.QLM_V3;
        format = FormatKind.QLM_NO_OPTION_DLG;
        extraPointer = IntPtr.Zero;
        unusedPointer = IntPtr.Zero;
        access = AccessMask.QLM_PARAM_AUTO;
        options = OptionFlags.QLM_RESULTS_DEFAULT;
    }

    /// <summary>
    /// Frees the memory that was allocated to hold the passed in options.
    /// </summary>
    public void Dispose()
    {
        // The passed in structure itself is not disposed; a copy is read back from native memory,
        // disposed, and then the marshaled structure is destroyed.
        if (ownership == OwnershipKind.QLM_WIDE)
        {
            ManagedStructure copy;
            copy = new ManagedStructure();
            copy = (ManagedStructure)System.Runtime.InteropServices.Marshal.PtrToStructure(valuePointer, typeof(ManagedStructure));
            // Call dispose to clean up the extra string memory.
            copy.Dispose();
            // Now free the memory held by the marshaled structure.
            System.Runtime.InteropServices.Marshal.DestroyStructure(valuePointer, typeof(ManagedStructure));
        }
        // We then still need to free the memory that held the structure.
        System.Runtime.InteropServices.Marshal.FreeHGlobal(valuePointer);
    }
}
