// Stand-in for the runtime that runs the wrapper's hidden code (DispatchHost.qw/qx and Invoker.um/uo). It
// runs no hidden logic: um gives back a zero that its caller can unbox, and uo leaves the result slot empty.
using System.IO;

static class DispatchHost
{
	private static readonly Invoker m_Invoker = new Invoker();

	internal static Invoker qw()
	{
		return m_Invoker;
	}

	internal static Stream qx()
	{
		return Stream.Null;
	}
}

sealed class Invoker
{
	internal object um(Stream code, string name, object[] args)
	{
		return 0u;
	}

	internal void uo(Stream code, string name, object[] args)
	{
	}
}
