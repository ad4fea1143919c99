/*
 * Two proxy choices, IE and Custom; IE is the default, value zero.
 */
namespace WelneVik
{
    public enum ProxyType
    {
        IE,
        Custom
    }
}
