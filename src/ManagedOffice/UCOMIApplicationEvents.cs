/*
 * Dispatch interface with the same Guid as ApplicationEvents, whose ItemSend, NewMail and Quit
 * members are matched to incoming calls by their DispId values; ItemSend takes cancel by reference
 * so the value set returns to the caller.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ManagedOffice
{
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("0006304E-0000-0000-C000-000000000046")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	public interface UCOMIApplicationEvents
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(61442)]
		void ItemSend(object item, ref bool cancel);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(61443)]
		void NewMail();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(61447)]
		void Quit();
	}
}
