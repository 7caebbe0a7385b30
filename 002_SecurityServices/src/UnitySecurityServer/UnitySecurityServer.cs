#pragma warning disable 1591

namespace UnitySecurityServer
{
	/// <summary>
	/// ComImport with TypeIdentifier makes the runtime match this interface to any other
	/// declaration that carries the same GUID. The GUID therefore has to stay exactly as written,
	/// or the cast to the native object fails.
	/// </summary>
	[global::System.Runtime.InteropServices.ComImport]
	[global::System.Runtime.InteropServices.Guid("A5979A72-21C2-451B-9D74-1341E0DCE441")]
	[global::System.Runtime.InteropServices.TypeIdentifier]
	public interface ISecurityCertificate
	{
		/// <summary>
		/// Interfaces marked ComImport without an InterfaceType attribute are treated as dual.
		/// Early-bound calls therefore bind by the order in which members are declared, not by
		/// DispId, so reordering or inserting members here changes which native slot each call
		/// reaches.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(1)]
		int Id { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(1)] get; }

		[global::System.Runtime.InteropServices.DispId(2)]
		string Name
		{
			// InternalCall together with the interface's ComImport means the runtime routes the
			// getter to the COM object; there is no managed implementation to step into.
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(2)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			get;
		}

		[global::System.Runtime.InteropServices.DispId(3)]
		string DistinguishedName
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(3)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			get;
		}

		[global::System.Runtime.InteropServices.DispId(4)]
		string Description
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(4)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			get;
		}

		[global::System.Runtime.InteropServices.DispId(5)]
		string Thumbprint
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(5)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// The date comes back as text and is not parsed here, so any comparison or sorting on it
		/// is done by the caller on the string itself.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(6)]
		string ModificationDate
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(6)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// The certificate type is read back as the enum, while ISecurityCertificates.Add takes it
		/// as a plain int, so the two sides meet only through the enum's numeric value.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(7)]
		eSecurityServerCertificateType CertType { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(7)] get; }

		/// <summary>
		/// Takes a server address as a BSTR and returns an int status. The errors and warnings
		/// found are read afterwards through the count and index methods that follow.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(8)]
		int Validate([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string pSrvAddr);

		/// <summary>
		/// Returns how many error entries GetErrorByInd can be asked for.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(9)]
		int GetErrorCount();

		/// <summary>
		/// Returns one error entry through out parameters, a category and a message. The message
		/// BSTR is converted to a managed string and freed by the marshaler, so nothing has to be
		/// released by hand.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(10)]
		void GetErrorByInd([global::System.Runtime.InteropServices.In] int iInd, out eCertValidationErrorType enError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pMsg);

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(11)]
		int GetWarningCount();

		/// <summary>
		/// Like GetErrorByInd, but each warning also carries a policy type and an unsigned policy
		/// value alongside its category and message, all returned through out parameters.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(12)]
		void GetWarningByInd([global::System.Runtime.InteropServices.In] int iInd, out eCertValidationErrorType enError, out eCertValidationPolicyType puPolicy, out uint piPolicyVal, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pMsg);
	}

	/// <summary>
	/// DefaultMember("Item") tells late-bound callers such as VB or dynamic which member to use for
	/// indexed access.
	/// </summary>
	[global::System.Runtime.InteropServices.ComImport]
	[global::System.Reflection.DefaultMember("Item")]
	[global::System.Runtime.InteropServices.Guid("A73231A8-A3F5-4253-A35C-3FF61AEA6C6C")]
	[global::System.Runtime.InteropServices.TypeIdentifier]
	public interface ISecurityCertificates : global::System.Collections.IEnumerable
	{
		/// <summary>
		/// DispId -4 is the standard COM id for the enumerator member. The custom marshaler wraps
		/// the native enumerator so that foreach over the collection works in managed code; each
		/// element arrives as an object that has to be cast.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(-4)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		global::System.Collections.IEnumerator GetEnumerator();

		/// <summary>
		/// The result is a 16-bit integer rather than bool, so callers should test it against zero
		/// instead of against a particular true value.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(2)]
		short IsCertificateExist([global::System.Runtime.InteropServices.In] int Id);

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(3)]
		void Delete([global::System.Runtime.InteropServices.In] int Id);

		/// <summary>
		/// Creates a certificate entry from separate fields and returns the new certificate's
		/// interface. CertType is the numeric value of the certificate type, and every text field
		/// is sent as a BSTR.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(4)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		ISecurityCertificate Add([global::System.Runtime.InteropServices.In] int Id, [global::System.Runtime.InteropServices.In] int CertType, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string Name, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string DistinguishedName, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string Description, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string Thumbprint, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string ModificationDate);

		/// <summary>
		/// The raw data travels as a VARIANT passed by reference, so the native side can also write
		/// to it. Whatever the caller passes has to be a value the marshaler can convert to a
		/// VARIANT.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(11)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		ISecurityCertificate CreateCertificateByRawData([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)][global::System.Runtime.InteropServices.In] ref object pRawData);
	}

	[global::System.Runtime.InteropServices.ComImport]
	[global::System.Reflection.DefaultMember("Item")]
	[global::System.Runtime.InteropServices.Guid("AF03F71B-4A64-46BA-A041-AC6A5C4DAB1B")]
	[global::System.Runtime.InteropServices.TypeIdentifier]
	public interface ISecurityModel : global::System.Collections.IEnumerable
	{
		/// <summary>
		/// Adds an entry keyed by ufKey, with a name and three integer settings, and returns it as
		/// a COM interface pointer wrapped in a managed object.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(2)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		UserFunction Add([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string ufKey, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string ufName, [global::System.Runtime.InteropServices.In] int ufState, [global::System.Runtime.InteropServices.In] int ufAudit, [global::System.Runtime.InteropServices.In] int ufConfirm);

		/// <summary>
		/// The list comes back as a single VARIANT in an out parameter, so the caller receives a
		/// plain object and has to inspect or cast its contents.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(4)]
		void GetListUserFunction([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] out object pUfList);
	}

	/// <summary>
	/// Unlike the collections around it, this interface has no DefaultMember attribute, yet it
	/// declares an indexer with DispId 0, the standard id for a default value.
	/// </summary>
	[global::System.Runtime.InteropServices.ComImport]
	[global::System.Runtime.InteropServices.Guid("FC7A3065-5F40-4455-BA95-EF1119DD7E6C")]
	[global::System.Runtime.InteropServices.TypeIdentifier]
	public interface ISecurityProduct : global::System.Collections.IEnumerable
	{
		[global::System.Runtime.InteropServices.DispId(1)]
		string Name
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(1)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// LoginType is the only read-write property on a product. The setter takes the enum by
		/// value and sends it to the native object.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(2)]
		eSecurityServerLoginType LoginType
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(2)]
			get;
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(2)]
			[param: global::System.Runtime.InteropServices.In]
			set;
		}

		/// <summary>
		/// Returns the product's model interface, from which entries are added or listed through
		/// ISecurityModel.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(4)]
		ISecurityModel Model
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(4)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Adds a profile by name and returns its interface. Whether an existing name is rejected
		/// or replaced is decided by the native side, so IsProfileExist can be checked first.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(7)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		Profile Add([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string Name);

		/// <summary>
		/// Returns a 16-bit integer, so the result should be compared with zero rather than used as
		/// a C# bool.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(8)]
		short IsProfileExist([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string profileName);

		/// <summary>
		/// The profiles are returned as one VARIANT; the shape of the list depends on the native
		/// implementation, and the caller sees only an object.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(9)]
		void GetListProfiles([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] out object pProfilesList);

		[global::System.Runtime.InteropServices.DispId(11)]
		int Id { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(11)] get; }

		/// <summary>
		/// The indexer takes both a profile name and an Id. C# can use a two-argument indexer only
		/// because it is declared here, and late-bound callers reach it through DispId 0.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(0)]
		Profile this[[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string profileName, [global::System.Runtime.InteropServices.In] int Id]
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(0)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
			get;
		}
	}

	/// <summary>
	/// Exposes a profile's name and the per-entry settings it holds, which are addressed by the
	/// same ufKey string used in ISecurityModel.Add.
	/// </summary>
	[global::System.Runtime.InteropServices.ComImport]
	[global::System.Reflection.DefaultMember("Item")]
	[global::System.Runtime.InteropServices.Guid("CE34D235-160E-4D5C-B52E-A93E7BC65A02")]
	[global::System.Runtime.InteropServices.TypeIdentifier]
	public interface ISecurityProfile : global::System.Collections.IEnumerable
	{
		[global::System.Runtime.InteropServices.DispId(1)]
		string Name
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(1)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// Changes the three integer settings for the entry named by ufKey within this profile; all
		/// three are sent on every call.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(5)]
		void ChangeProperties([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string ufKey, [global::System.Runtime.InteropServices.In] int State, [global::System.Runtime.InteropServices.In] int Audit, [global::System.Runtime.InteropServices.In] int Confirm);

		/// <summary>
		/// The first argument is an int used as a flag selecting whether nested entries are
		/// included. The list comes back as a VARIANT in the out parameter.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(8)]
		void GetListUserFunction([global::System.Runtime.InteropServices.In] int bGetNestedUF, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] out object pUfList);
	}

	/// <summary>
	/// A policy collection: enumerate it through GetEnumerator, test for a key with
	/// IsSecurityPolicyExist, and change it with Delete and Add.
	/// </summary>
	[global::System.Runtime.InteropServices.ComImport]
	[global::System.Reflection.DefaultMember("Item")]
	[global::System.Runtime.InteropServices.Guid("D3E4FA3F-232C-49B8-B7DA-7C2C5FDB1E54")]
	[global::System.Runtime.InteropServices.TypeIdentifier]
	public interface ISecuritySecurityPolicies : global::System.Collections.IEnumerable
	{
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(-4)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		global::System.Collections.IEnumerator GetEnumerator();

		/// <summary>
		/// Count is read-only; its value is whatever the native collection reports at the moment of
		/// the call.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(1)]
		int Count { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(1)] get; }

		/// <summary>
		/// Looks policies up by an integer Key and returns a 16-bit result, so test it against
		/// zero.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(2)]
		short IsSecurityPolicyExist([global::System.Runtime.InteropServices.In] int Key);

		/// <summary>
		/// The parameter is named Id, while the existence check and Add use Key; both are passed as
		/// plain ints.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(3)]
		void Delete([global::System.Runtime.InteropServices.In] int Id);

		/// <summary>
		/// Creates a policy from a key, a category id and two strings, and returns the interface of
		/// the new policy. Value and Description can later be changed through that interface's
		/// setters.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(4)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		ISecuritySecurityPolicy Add([global::System.Runtime.InteropServices.In] int Key, [global::System.Runtime.InteropServices.In] int categorieId, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string Value, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string Description);
	}

	[global::System.Runtime.InteropServices.ComImport]
	[global::System.Runtime.InteropServices.Guid("2290E2C8-3212-400C-A2FF-4D1F4F7915A9")]
	[global::System.Runtime.InteropServices.TypeIdentifier]
	public interface ISecuritySecurityPolicy
	{
		/// <summary>
		/// Key and CatId are read-only after creation; only Value and Description have setters.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(1)]
		int Key { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(1)] get; }

		[global::System.Runtime.InteropServices.DispId(2)]
		int CatId { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(2)] get; }

		[global::System.Runtime.InteropServices.DispId(3)]
		string Value
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(3)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			get;
			// The setter marshals the managed string into a BSTR for the native object. The [In]
			// attribute means nothing is copied back into the caller's string.
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(3)]
			[param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			[param: global::System.Runtime.InteropServices.In]
			set;
		}

		[global::System.Runtime.InteropServices.DispId(4)]
		string Description
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(4)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			get;
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(4)]
			[param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			[param: global::System.Runtime.InteropServices.In]
			set;
		}
	}

	/// <summary>
	/// The root interface: Login returns the object that leads to the rest of the model, and the
	/// security mode is read and written through the two methods that follow it.
	/// </summary>
	[global::System.Runtime.InteropServices.ComImport]
	[global::System.Runtime.InteropServices.Guid("1B01824D-5DA5-4001-9132-5602DEC81942")]
	[global::System.Runtime.InteropServices.TypeIdentifier]
	public interface ISecurityServer
	{
		/// <summary>
		/// Login and password are sent as BSTRs together with an open-mode enum, and the result is
		/// returned as an interface pointer wrapped in a managed object. Failures arrive as a COM
		/// error HRESULT, which the runtime raises as an exception.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(1)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		Security Login([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string Login, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string Password, [global::System.Runtime.InteropServices.In] eSecurityServerOpenMode mode);

		/// <summary>
		/// Get and set for the security mode are separate methods rather than one property, so
		/// callers call them directly.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(5)]
		eSecurityServerSecurityMode GetSecurityMode();

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(6)]
		void SetSecurityMode([global::System.Runtime.InteropServices.In] eSecurityServerSecurityMode mode);
	}

	/// <summary>
	/// Represents one user: password checks and changes, the user's product and profile
	/// assignments, and the highest open mode the user may use.
	/// </summary>
	[global::System.Runtime.InteropServices.ComImport]
	[global::System.Runtime.InteropServices.Guid("123EA5E3-5DA0-4A21-87EA-B85650070507")]
	[global::System.Runtime.InteropServices.TypeIdentifier]
	public interface ISecurityUser
	{
		[global::System.Runtime.InteropServices.DispId(1)]
		string Name
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(1)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// Both passwords are sent as BSTRs. A rejected change shows up as an exception raised from
		/// the returned HRESULT, since the method returns void.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(3)]
		void ChangePassword([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string oldPassword, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string newPassword);

		/// <summary>
		/// Assigns a profile to the user, identifying both the product and the profile by name and
		/// by numeric id in a single call.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(4)]
		void AddProfile([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string productName, [global::System.Runtime.InteropServices.In] int productID, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string profileName, [global::System.Runtime.InteropServices.In] int profileID);

		/// <summary>
		/// Returns two separate VARIANTs, one for products and one for profiles, each as an object
		/// the caller has to cast.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(6)]
		void GetListProductProfile([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] out object pProduct, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] out object pProfile);

		[global::System.Runtime.InteropServices.DispId(8)]
		int Id { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(8)] get; }

		/// <summary>
		/// Returns the name of the user's profile for the given product name as a managed string
		/// converted from a BSTR.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(9)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
		string GetProfileName([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string productName);

		/// <summary>
		/// Returns nothing, so a password that does not match can only be reported by an exception
		/// from a failing HRESULT.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispId(13)]
		void VerifyPassword([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)][global::System.Runtime.InteropServices.In] string Password);

		/// <summary>
		/// MaxSecurityMode has the same eSecurityServerOpenMode type that ISecurityServer.Login
		/// takes as its mode argument, and it can be both read and written.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(14)]
		eSecurityServerOpenMode MaxSecurityMode
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(14)]
			get;
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[global::System.Runtime.InteropServices.DispId(14)]
			[param: global::System.Runtime.InteropServices.In]
			set;
		}
	}
}
