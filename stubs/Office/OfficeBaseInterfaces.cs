/*
 * Stand-in for office.dll (Microsoft Office core): the base interfaces that the command-bar views
 * derive from. The add-in calls none of their members.
 */
namespace Microsoft.Office.Core
{
    public interface _IMsoDispObj { }
    public interface _IMsoOleAccDispObj : _IMsoDispObj { }
    public interface IAccessible { }
}
