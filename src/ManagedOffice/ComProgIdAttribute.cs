/*
 * Names the ProgId COMWrapper.CreateInstance creates the object from for a managed interface.
 */
namespace ManagedOffice
{
	using System;

	[AttributeUsage(AttributeTargets.Interface)]
	public sealed class ComProgIdAttribute : Attribute
	{
		public readonly string Value;

		public ComProgIdAttribute(string progId)
		{
			Value = progId;
		}
	}
}
