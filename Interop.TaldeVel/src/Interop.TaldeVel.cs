/*
 * Declares managed views of native COM interfaces so .NET code can call objects that live outside
 * the runtime: parameter access by integer id, file import and export by path, int and object
 * collections with editable variants, an id-keyed object map, inputs and a monitor output with
 * audio selection, a media-stream callback sink and an object check. None of these interfaces is
 * implemented here, and each call goes through the runtime's COM marshaling into the native
 * object. The Guids, the member order (which fixes the vtable slots) and the DispIds (used by
 * late-bound callers) are the contract with the native side. Reordering, removing or renumbering
 * members makes calls land in the wrong slot without any error at build time.
 */
#pragma warning disable CS8019
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.TaldeVel
{
	#region Interfaces
	#region IFilePorter Interface

	/// <summary>
	/// Dual interface for bringing a file in and writing one out by path. The path is marshaled as
	/// a BSTR, and because PreserveSig is not set, a failing HRESULT from the native side is thrown
	/// as an exception instead of being returned.
	/// </summary>
	[
	ComImport,
	Guid("09194F04-A252-4765-B71B-FB5A5A9C4177"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public interface IFilePorter
	{
		/// <summary>
		/// The vtable call ignores DispIds, but late-bound IDispatch callers use 10 and 11, so they
		/// must match the native type library.
		/// </summary>
		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Import([In, MarshalAs(UnmanagedType.BStr)] string strFile);
		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Export([In, MarshalAs(UnmanagedType.BStr)] string strFile);
	}
	#endregion // IFilePorter interface
	#region IGetSetParamDisp Interface

	/// <summary>
	/// Stores and reads typed values keyed by an integer Id, with one Set/Get pair for each of int,
	/// double, Guid, string and object. Each Get takes its value by ref with [In, Out], so the
	/// caller's current value is marshaled in and whatever the native side writes is copied back.
	/// </summary>
	[
	ComImport,
	Guid("43A3F45C-1930-43FA-8499-41620B75D8FF"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public interface IGetSetParamDisp
	{
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetLongParam([In] int Id, [In] int val);
		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetLongParam([In] int Id, [In, Out] ref int val);
		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetDoubleParam([In] int Id, [In] double val);
		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetDoubleParam([In] int Id, [In, Out] ref double val);
		/// <summary>
		/// The Guid goes by reference with only [In], so the native side receives a pointer to the
		/// caller's Guid, but no change to it is copied back.
		/// </summary>
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetGuidParam([In] int Id, [In] ref Guid val);
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetGuidParam([In] int Id, [In, Out] ref Guid val);
		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetStringParam([In] int Id, [In, MarshalAs(UnmanagedType.BStr)] string val);
		/// <summary>
		/// The caller's string is sent as a BSTR and the BSTR left in the slot becomes the returned
		/// managed string.
		/// </summary>
		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetStringParam([In] int Id, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string val);
		/// <summary>
		/// Objects cross as IDispatch pointers in both directions, so an object fetched with
		/// GetObjectParam arrives as a runtime-callable wrapper.
		/// </summary>
		[DispId(9)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetObjectParam([In] int Id, [In, MarshalAs(UnmanagedType.IDispatch)] object val);
		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetObjectParam([In] int Id, [In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object val);
	}
	#endregion // IGetSetParamDisp interface
	#region IIdCollection Interface

	/// <summary>
	/// Read-only collection of ints. The enumerator is exposed only as a raw IUnknown property
	/// under DispId 3, not as IEnumerable, so foreach cannot be used on this interface directly.
	/// Callers loop with Count and the indexer instead.
	/// </summary>
	[
	ComImport,
	Guid("155C3394-C48E-47B6-93B8-74B626ECB796"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public interface IIdCollection
	{
		[DispId(1)]
		int Count {[MethodImpl(MethodImplOptions.InternalCall)][DispId(1)] get; }
		[DispId(2)]
		int this[[In] int idx] {[MethodImpl(MethodImplOptions.InternalCall)][DispId(2)] get; }
		/// <summary>
		/// The returned object is whatever the native side supplies; the runtime does not wrap it
		/// as an IEnumerator.
		/// </summary>
		[DispId(3)]
		object _NewEnum {[MethodImpl(MethodImplOptions.InternalCall)][DispId(3)][return: MarshalAs(UnmanagedType.IUnknown)] get; }
	}
	#endregion // IIdCollection interface
	#region IInput Interface

	[
	ComImport,
	Guid("8DE8E26C-8BCE-490B-A533-9AD51D17A629"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public partial interface IInput
	{
		/// <summary>
		/// The BSTR returned by the native side is converted to a managed string on each read.
		/// </summary>
		[DispId(100)]
		string Name {[MethodImpl(MethodImplOptions.InternalCall)][DispId(100)][return: MarshalAs(UnmanagedType.BStr)] get; }
		[DispId(101)]
		IAudioSources AudioSources {[MethodImpl(MethodImplOptions.InternalCall)][DispId(101)][return: MarshalAs(UnmanagedType.Interface)] get; }
		[DispId(103)]
		IAudioSource CurrentAudioSource {[MethodImpl(MethodImplOptions.InternalCall)][DispId(103)][return: MarshalAs(UnmanagedType.Interface)] get; }
		/// <summary>
		/// A bool return in a COM interface is marshaled as VARIANT_BOOL by default. It carries the
		/// method's logical result, while an error HRESULT still throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(102)]
		bool SetAudioSource([In, MarshalAs(UnmanagedType.Interface)] IAudioSource pAudioSource);
	}
	#endregion // IInput interface
	#region IInputs Interface

	/// <summary>
	/// Collection of inputs that supports foreach. DispId 0 makes the indexer the default member
	/// for late-bound callers, and DispId -4 marks GetEnumerator as the standard enumeration
	/// member.
	/// </summary>
	[
	ComImport,
	Guid("61C2FA66-7A17-441F-91F2-76D7E7D24398"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public interface IInputs : System.Collections.IEnumerable
	{
		[DispId(1)]
		int Count {[MethodImpl(MethodImplOptions.InternalCall)][DispId(1)] get; }
		/// <summary>
		/// UnmanagedType.Struct on an object parameter sends the index as a VARIANT, so which index
		/// types are accepted is decided by the native side.
		/// </summary>
		[DispId(0)]
		IInput this[[In, MarshalAs(UnmanagedType.Struct)] object Index] {[MethodImpl(MethodImplOptions.InternalCall)][DispId(0)][return: MarshalAs(UnmanagedType.Interface)] get; }
		/// <summary>
		/// The custom marshaler wraps the native IEnumVARIANT as an IEnumerator, so each MoveNext
		/// fetches the next item from the native enumerator.
		/// </summary>
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		new System.Collections.IEnumerator GetEnumerator();
	}
	#endregion // IInputs interface
	#region IIntObjMap Interface

	/// <summary>
	/// Read-only map from an int Id to an IDispatch object. The indexer takes an Id, not a
	/// position, and enumeration goes through the same custom-marshaled enumerator as the other
	/// IEnumerable interfaces here.
	/// </summary>
	[
	ComImport,
	Guid("478E1AD9-2045-41CE-8CA1-A0FD644E45A9"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public interface IIntObjMap : System.Collections.IEnumerable
	{
		[DispId(1)]
		int Count {[MethodImpl(MethodImplOptions.InternalCall)][DispId(1)] get; }
		[DispId(0)]
		object this[[In] int Id] {[MethodImpl(MethodImplOptions.InternalCall)][DispId(0)][return: MarshalAs(UnmanagedType.IDispatch)] get; }
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		new System.Collections.IEnumerator GetEnumerator();
	}
	#endregion // IIntObjMap interface
	#region IIntObjMapEdit Interface

	/// <summary>
	/// Editable form of IIntObjMap. ComImport interfaces do not carry base members into the derived
	/// vtable, so Count, the indexer and GetEnumerator are redeclared with new, in the base order,
	/// before Add, Remove and RemoveAll. Dropping or reordering them shifts the editing methods
	/// into the wrong slots.
	/// </summary>
	[
	ComImport,
	Guid("6F82B62E-54D7-44C1-B49C-9285ECF02854"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public interface IIntObjMapEdit : IIntObjMap
	{
		[DispId(1)]
		new int Count {[MethodImpl(MethodImplOptions.InternalCall)][DispId(1)] get; }
		[DispId(0)]
		new object this[[In] int Id] {[MethodImpl(MethodImplOptions.InternalCall)][DispId(0)][return: MarshalAs(UnmanagedType.IDispatch)] get; }
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		new System.Collections.IEnumerator GetEnumerator();
		/// <summary>
		/// Stores pVal under Id. Any handling of an Id already present is up to the native object.
		/// </summary>
		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Add([In] int Id, [In, MarshalAs(UnmanagedType.IDispatch)] object pVal);
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Remove([In] int Id);
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoveAll();
	}
	#endregion // IIntObjMapEdit interface
	#region IIntVector Interface

	/// <summary>
	/// Read-only sequence of ints addressed by position idx, enumerable with foreach through the
	/// custom marshaler.
	/// </summary>
	[
	ComImport,
	Guid("035B2B52-FD06-449C-B587-0C5BF6845E3D"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public interface IIntVector : System.Collections.IEnumerable
	{
		[DispId(1)]
		int Count {[MethodImpl(MethodImplOptions.InternalCall)][DispId(1)] get; }
		[DispId(0)]
		int this[[In] int idx] {[MethodImpl(MethodImplOptions.InternalCall)][DispId(0)] get; }
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		new System.Collections.IEnumerator GetEnumerator();
	}
	#endregion // IIntVector interface
	#region IIntVectorEdit Interface

	/// <summary>
	/// Editable form of IIntVector, with the base members redeclared first for the same vtable
	/// reason as IIntObjMapEdit.
	/// </summary>
	[
	ComImport,
	Guid("D89BBD18-AFC1-42A3-AC9E-B927C0AA8236"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public interface IIntVectorEdit : IIntVector
	{
		[DispId(1)]
		new int Count {[MethodImpl(MethodImplOptions.InternalCall)][DispId(1)] get; }
		[DispId(0)]
		new int this[[In] int idx] {[MethodImpl(MethodImplOptions.InternalCall)][DispId(0)] get; }
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		new System.Collections.IEnumerator GetEnumerator();
		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Add([In] int val);
		/// <summary>
		/// DispId 5 has no member on this interface. The numbers follow the native type library and
		/// are not slot positions.
		/// </summary>
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoveAll();
	}
	#endregion // IIntVectorEdit interface
	#region IMediaStreams3 Interface

	[
	ComImport,
	Guid("A2E11B67-0305-439E-BCBB-55EB439D3C9B"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public partial interface IMediaStreams3 : IObjCollection
	{
		/// <summary>
		/// The IObjCollection members are redeclared here in the same order so they keep their
		/// slots, and Create follows them in the next slot.
		/// </summary>
		[DispId(1)]
		new int Count {[MethodImpl(MethodImplOptions.InternalCall)][DispId(1)] get; }
		[DispId(2)]
		new object this[[In] int idx] {[MethodImpl(MethodImplOptions.InternalCall)][DispId(2)][return: MarshalAs(UnmanagedType.IDispatch)] get; }
		[DispId(3)]
		new object _NewEnum {[MethodImpl(MethodImplOptions.InternalCall)][DispId(3)][return: MarshalAs(UnmanagedType.IUnknown)] get; }
		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void FindItem([In] int Id, [In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object Item);
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void Add([In, MarshalAs(UnmanagedType.IDispatch)] object Item);
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void Remove([In] int Id);
		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void RemoveAll();
		/// <summary>
		/// Create takes a _MediaStreamType and returns the new object through the in/out Item
		/// reference. Nothing in this signature shows whether the new item is also added to the
		/// collection.
		/// </summary>
		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Create([In] _MediaStreamType type, [In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object Item);
	}
	#endregion // IMediaStreams3 interface
	#region IMediaStreamsEventSink Interface

	/// <summary>
	/// Callback-style interface derived only from IUnknown, so it has no DispIds and cannot be
	/// reached through IDispatch. Calls use the vtable alone, so a managed class implementing it
	/// must keep these three methods in this order.
	/// </summary>
	[
	ComImport,
	Guid("1BBEE043-8BA3-4D40-8415-BA08553F1EE5"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
	]
	public interface IMediaStreamsEventSink
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnMediaStreamAdded([In, MarshalAs(UnmanagedType.IDispatch)] object p);
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnMediaStreamRemoved([In, MarshalAs(UnmanagedType.IDispatch)] object p);
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnAllMediaStreamsRemoved();
	}
	#endregion // IMediaStreamsEventSink interface
	#region IMonitorOutput Interface

	[
	ComImport,
	Guid("94C22443-12FD-4CB9-88D8-FA27F1B99C9F"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public partial interface IMonitorOutput : IOutput
	{
		/// <summary>
		/// Redeclares Name with DispId 1000, hiding the inherited IOutput member, so the dual
		/// vtable includes it at this position.
		/// </summary>
		[DispId(1000)]
		new string Name {[MethodImpl(MethodImplOptions.InternalCall)][DispId(1000)][return: MarshalAs(UnmanagedType.BStr)] get; }
		[DispId(1001)]
		IAudioDestinations AudioDestinations {[MethodImpl(MethodImplOptions.InternalCall)][DispId(1001)][return: MarshalAs(UnmanagedType.Interface)] get; }
		[DispId(1003)]
		IAudioDestination CurrentAudioDestination {[MethodImpl(MethodImplOptions.InternalCall)][DispId(1003)][return: MarshalAs(UnmanagedType.Interface)] get; }
		/// <summary>
		/// As with SetAudioSource, the bool comes back as VARIANT_BOOL, and a failure HRESULT
		/// throws instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1002)]
		bool SetAudioDestination([In, MarshalAs(UnmanagedType.Interface)] IAudioDestination pAudioDestination);
	}
	#endregion // IMonitorOutput interface
	#region IObjCollection Interface

	/// <summary>
	/// Object collection with two addressing schemes: the indexer reads by position idx, while
	/// FindItem and Remove work by an integer Id. Its enumerator is a raw IUnknown property, like
	/// IIdCollection's, so foreach does not apply.
	/// </summary>
	[
	ComImport,
	Guid("D2495B18-7E2D-406B-A035-B1EA77303472"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public interface IObjCollection
	{
		[DispId(1)]
		int Count {[MethodImpl(MethodImplOptions.InternalCall)][DispId(1)] get; }
		[DispId(2)]
		object this[[In] int idx] {[MethodImpl(MethodImplOptions.InternalCall)][DispId(2)][return: MarshalAs(UnmanagedType.IDispatch)] get; }
		[DispId(3)]
		object _NewEnum {[MethodImpl(MethodImplOptions.InternalCall)][DispId(3)][return: MarshalAs(UnmanagedType.IUnknown)] get; }
		/// <summary>
		/// Item is passed in and out as IDispatch. What it holds after a lookup that matches
		/// nothing is set by the native side, so check it before use.
		/// </summary>
		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void FindItem([In] int Id, [In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object Item);
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Add([In, MarshalAs(UnmanagedType.IDispatch)] object Item);
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Remove([In] int Id);
		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoveAll();
	}
	#endregion // IObjCollection interface
	#region IObjVector Interface

	/// <summary>
	/// Read-only sequence of IDispatch objects addressed by position, enumerable through the custom
	/// marshaler.
	/// </summary>
	[
	ComImport,
	Guid("8C9CA6A2-41B1-4896-9784-40F06E40E5E5"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public interface IObjVector : System.Collections.IEnumerable
	{
		[DispId(1)]
		int Count {[MethodImpl(MethodImplOptions.InternalCall)][DispId(1)] get; }
		[DispId(0)]
		object this[[In] int idx] {[MethodImpl(MethodImplOptions.InternalCall)][DispId(0)][return: MarshalAs(UnmanagedType.IDispatch)] get; }
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		new System.Collections.IEnumerator GetEnumerator();
	}
	#endregion // IObjVector interface
	#region IObjVectorEdit Interface

	/// <summary>
	/// Editable form of IObjVector, with the base members redeclared first so Add and RemoveAll
	/// keep their native slots. As in IIntVectorEdit, DispId 5 is skipped.
	/// </summary>
	[
	ComImport,
	Guid("710818C1-8C1D-4618-AE38-F0A1122FBA6C"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public interface IObjVectorEdit : IObjVector
	{
		[DispId(1)]
		new int Count {[MethodImpl(MethodImplOptions.InternalCall)][DispId(1)] get; }
		[DispId(0)]
		new object this[[In] int idx] {[MethodImpl(MethodImplOptions.InternalCall)][DispId(0)][return: MarshalAs(UnmanagedType.IDispatch)] get; }
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		new System.Collections.IEnumerator GetEnumerator();
		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Add([In, MarshalAs(UnmanagedType.IDispatch)] object pVal);
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoveAll();
	}
	#endregion // IObjVectorEdit interface
	#region IObjectFilter Interface

	/// <summary>
	/// Single-method dual interface that hands one IDispatch object to the native side for
	/// checking. CheckObject returns nothing, so its outcome reaches the caller only as normal
	/// completion or as an exception from a failing HRESULT.
	/// </summary>
	[
	ComImport,
	Guid("ED959F76-1A7F-46A4-A0AD-CF0737189C77"),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable),
	]
	public interface IObjectFilter
	{
		[DispId(50)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void CheckObject([In, MarshalAs(UnmanagedType.IDispatch)] object pObj);
	}
	#endregion // IObjectFilter interface
	#endregion // Interfaces
}
