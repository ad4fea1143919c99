/*
 * Marks a managed events interface with the sink class that receives its COM events and the IID
 * of the source interface that sink is advised on; COMWrapper reads it when a handler is added.
 */
namespace ManagedOffice
{
	using System;

	[AttributeUsage(AttributeTargets.Interface)]
	public sealed class ComEventsAttribute : Attribute
	{
		public readonly Type SinkType;
		public readonly string InterfaceID;

		public ComEventsAttribute(Type sinkType, string iid)
		{
			SinkType = sinkType;
			InterfaceID = iid;
		}
	}
}
