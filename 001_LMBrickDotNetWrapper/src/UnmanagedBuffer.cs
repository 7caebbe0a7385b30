using System;

/// <summary>
/// A wrapper class to manage native memory blocks. Uses RAII to safely free native memory.
/// </summary>
sealed class UnmanagedBuffer : IDisposable
{
	/// <summary>
	/// Native memory block.
	/// </summary>
	private IntPtr memory;

	/// <summary>
	/// Property defining how to free the memory. ConvertToGlobalHeapUni is released with FreeHGlobal(),
	/// ConvertToPStrUni with FreeCoTaskMem().
	/// </summary>
	private AllocKind allocKind;

	/// <summary>
	/// Constructor that takes a pointer to a block of native memory and an enum identifying how the memory was allocated.
	/// </summary>
	/// <param name="block">Pointer to block of allocated native memory.</param>
	/// <param name="kind">Enum defining how the memory was allocated.</param>
	internal UnmanagedBuffer(IntPtr block, AllocKind kind)
	{
		allocKind = kind;
		memory = block;
	}

	/// <summary>
	/// Finalizer for the class.
	/// </summary>
	~UnmanagedBuffer()
	{
		Release(false);
	}

	/// <summary>
	/// Frees the native memory if there is anything to free. The pointer
	/// will be set to IntPtr.Zero afterwards.
	/// </summary>
	private void Release(bool disposing)
	{
		if (memory != IntPtr.Zero)
		{
			if (allocKind == AllocKind.ConvertToGlobalHeapUni)
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(memory);
			}
			else if (allocKind == AllocKind.ConvertToPStrUni)
			{
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(memory);
			}
			memory = IntPtr.Zero;
		}

		// Prevent the garbage collector from calling our finalizer for an object that the user has disposed            
		if (disposing)
		{
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Disposes of class internal resources. Called by the user, SuppressFinalize() is used to prevent
	/// the finalizer from being called as well.
	/// </summary>
	public void Dispose()
	{
		Release(true);
	}

	/// <summary>
	/// A convenience operator that allows this class to be directly assigned to an IntPtr.
	/// </summary>
	public static implicit operator IntPtr(UnmanagedBuffer buffer)
	{
		return buffer.memory;
	}
}
