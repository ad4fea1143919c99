/*
 * Pairs a comma-separated address list with a password, which Settings matches against message
 * recipients.
 */
using System;

namespace WelneVik
{
    [Serializable]
    public class PasswordEntry
    {
        public string EmailAddress { get; set; }
        public string Password { get; set; }
    }
}
