/*
 * Dispatch interface for button clicks, matched by DispId 1; CancelDefault is by reference, as in
 * ClickEventHandler.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ManagedOffice
{
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[Guid("000C0351-0000-0000-C000-000000000046")]
	public interface UCOMICommandBarButtonEvents
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		void Click(object Ctrl, ref bool CancelDefault);
	}
}
