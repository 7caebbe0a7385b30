// Stand-in for the runtime that resolves the wrapper's hidden strings. It decodes nothing: for each id it
// hands back an opaque token made from that id, never the hidden text.
using System.Globalization;

static class StringResolver
{
	internal static string aii(int id)
	{
		return "S" + id.ToString("X8", CultureInfo.InvariantCulture);
	}

	internal static string GetString(int id)
	{
		return aii(id);
	}
}
